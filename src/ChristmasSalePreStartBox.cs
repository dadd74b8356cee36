/*
 * Popup panel shown ahead of the Christmas sale. It fills its tip text with the sale's configured
 * level and counts down the gift time left. It hides itself through PopupPanelManager when that
 * time runs out, on escape, or when play is clicked, and it sends one tracking event on show and
 * another on play.
 */
using QuabeRex;
using UnityEngine;

/// <summary>
/// 圣诞大促预热首页弹窗
/// </summary>
public class ChristmasSalePreStartBox : PopupPanel
{
    public UITextLanguage _tipContent;
    public UnityEngine.UI.Text _leftTimeText;
    private float _leftTime;

    public override bool CanEscape()
    {
        if (!base.CanEscape()) {
            return false;
        }
        PopupPanelManager.Current.HideChristmasSalePreStartUI(this);
        return true;
    }

    void Update()
    {
        // _leftTime works as a one-second throttle using unscaled time. Once it drops to zero, the
        // remaining gift time is read again and the label is redrawn, so the text updates about
        // once a second instead of every frame.
        if (_leftTime <= 0.0f) {
            int leftTime = PromotionChristmas.Instance.GetGiftLeftTime();
            if (leftTime <= 0) {
                PopupPanelManager.Current.HideChristmasSalePreStartUI(this );
                return;
            }
            _leftTime = 1;
            _leftTimeText.text = UserInfo.FormatUnlimitedTime(leftTime);
        } else {
            _leftTime -= Time.unscaledDeltaTime;
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        if (_tipContent != null) {
            var controller =  QuabeRex.Singleton<ActivityManager>.Instance.GetController<ChristmasSaleActivityController>(ActivityType.Feature_Christmas_Sale, false);
            if (controller != null) {
                _tipContent.arg = controller.GetConfig().Level.ToString();
            }
        }
        Tracker.Instance.TrackChristmasSalPreOpen("1");
    }

    public void OnClickPlay()
    {
        PopupPanelManager.Current.HideChristmasSalePreStartUI(this);
        Tracker.Instance.TrackChristmasSalPreOpen("2");
    }
}
