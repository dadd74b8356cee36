using UnityEngine;

/// <summary>
/// Dark cover over the level shown while a prop is selected, until it is used or cancelled.
/// </summary>
public class GridMaskForUseProp : MonoBehaviour
{
    public GameObject mask;

    public void Show()
    {
        if (mask != null)
        {
            mask.SetActive(true);
        }
    }

    public void Hide()
    {
        if (mask != null)
        {
            mask.SetActive(false);
        }
    }
}
