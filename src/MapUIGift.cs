using UnityEngine;

/// <summary>
/// The gift corner beside the map's task cards; it comes and goes with them, playing the show and
/// hide animations of its parts.
/// </summary>
public class MapUIGift : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
        UIElementEffect[] effects = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < effects.Length; i++)
        {
            effects[i].ShowAnim();
        }
    }

    public void Hide()
    {
        UIElementEffect[] effects = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < effects.Length; i++)
        {
            effects[i].HideAnim();
        }
    }
}
