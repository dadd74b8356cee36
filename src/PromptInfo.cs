/*
 * A single global toast prompt. Awake registers the instance in UIManager's cache and hides it,
 * and Current fetches that cached instance. ShowPrompt shows text at a given height and schedules
 * PromptFinished to hide it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class PromptInfo : MonoBehaviour, UICacheInfo
{
    public Text proText;

    public UIElementEffect effect;

    private bool _prompting;

    UIHolderType UICacheInfo.HolderType()
    {
        return UIHolderType.Info;
    }

    bool UICacheInfo.GlobalCache()
    {
        return true;
    }

    GameObject UICacheInfo.CacheGameObject()
    {
        return gameObject;
    }

    public static PromptInfo Current
    {
        get
        {
            return QuabeRex.Singleton<UIManager>.Instance.GetCacheGameObject<PromptInfo>();
        }
    }

    void Awake()
    {
        // If the cache refuses registration, the object is left as it is and is not hidden.
        if (!QuabeRex.Singleton<UIManager>.Instance.AddCacheGameObject<PromptInfo>(this))
        {
            return;
        }
        SetPrompting(false);
    }

    private void SetPrompting(bool pro)
    {
        _prompting = pro;
        gameObject.SetActive(_prompting);
    }

    public void ShowPrompt(string notice, float time = 1.5f, float yOffset = 0f)
    {
        if (_prompting)
        {
            // Drops the pending hide of the previous prompt so the new one gets its full duration.
            CancelInvoke();
        }

        SetPrompting(true);
        proText.text = notice;

        // Keeps x from the text's local position and puts y at yOffset.
        Vector3 position = proText.rectTransform.localPosition;
        position.y = yOffset;
        proText.rectTransform.anchoredPosition = position;

        effect.ShowAnim();
        // With a time of zero or less, no hide is scheduled and the prompt stays until
        // PromptFinished is called.
        if (time > 0)
        {
            // Invoked by method name, so renaming PromptFinished breaks this.
            Invoke("PromptFinished", time);
        }
    }

    public void PromptFinished()
    {
        SetPrompting(false);
    }
}
