using QuabeRex.Actions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One goal slot (goal bar, level previews, extra-moves box): the goal's icon and how many are
/// still to clear, with a tick once it is met. Collected items fly to its icon
/// (plus collectFlyTargetOffset).
/// </summary>
public class Require : MonoBehaviour
{
    private const string COLLECT_SOUND = "target_collect";
    private const float COLLECT_SCALE = 1.2f;
    private const float COLLECT_TIME = 0.1f;

    public Image icon;
    public Text numText;
    public GameObject completeMark;
    public Vector3 collectFlyTargetOffset = Vector3.zero;

    private int _num;
    private bool _completed;

    public bool Completed
    {
        get { return _completed; }
    }

    public int num
    {
        get { return _num; }
        set
        {
            _num = value;
            if (numText != null)
            {
                numText.text = _num.ToString();
            }
        }
    }

    /// <summary>
    /// The icon is named after the goal's kind, skin, type and subType, e.g.
    /// "Target_Normal_Element_0".
    /// </summary>
    public void InitView(RequireType requireType, TargetModel target, LevelSkinType skinType)
    {
        _completed = target.isComplete;
        num = target.numLeft;
        if (icon != null)
        {
            icon.sprite = AssetUtility.CreateIconImage(string.Format("Target_{0}_{1}_{2}", skinType, target.type, target.subType));
        }
        if (completeMark != null)
        {
            completeMark.SetActive(_completed);
        }
        if (numText != null)
        {
            numText.gameObject.SetActive(!_completed);
        }
    }

    public Vector3 GetCollectFlyTargetOffset()
    {
        return collectFlyTargetOffset;
    }

    public void ShowCollectAnimAndPlaySound()
    {
        Transform target = icon != null ? icon.transform : transform;
        target.gameObject.StopAllActions();
        target.localScale = Vector3.one;
        target.gameObject.RunActions(new MTScaleTo(COLLECT_TIME, COLLECT_SCALE), new MTScaleTo(COLLECT_TIME, 1f));
        SoundManager.Instance.PlaySound(COLLECT_SOUND, 0f, 1f, false);
    }

    public void ShowParticleEffect(string path, float lifeTime)
    {
        EffectController.Current.ShowEffectAndDestroy(path, transform.position, 0f, lifeTime, 1f);
    }

    public void ShowCompleteAnim(TargetModel target)
    {
        _completed = true;
        if (numText != null)
        {
            numText.gameObject.SetActive(false);
        }
        if (completeMark != null)
        {
            completeMark.SetActive(true);
            completeMark.transform.localScale = Vector3.zero;
            completeMark.RunActions(new MTScaleTo(COLLECT_TIME * 2f, COLLECT_SCALE), new MTScaleTo(COLLECT_TIME, 1f));
        }
    }
}
