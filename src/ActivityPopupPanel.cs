/*
 * Base popup for one activity. On show it looks up the activity's controller and user model by the
 * type the subclass returns. Each frame it refreshes the remaining-time label and then calls the
 * subclass's OnUpdate. If no user model was found, the panel closes itself instead of updating.
 * Escape closes it with the default animation.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public abstract class ActivityPopupPanel : PopupPanel
{
    // 剩余时间Text
    public Text timeLabel;
    protected ActivityController controller;
    protected ActivityUserModel userModel;

    // 获取活动类型
    protected abstract ActivityType GetActivityType();

    // override
    protected override void OnShowEffectStart()
    {
        controller = Singleton<ActivityManager>.Instance.GetController(GetActivityType(), false);
        userModel = Singleton<ActivityManager>.Instance.GetUserModel(GetActivityType());
        base.OnShowEffectStart();
    }

    protected virtual void ClosePanel()
    {
        PopupPanelAnimInfo animInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(GetType());
        HidePopupPanel(animInfo);
    }

    /// <summary>
    /// Last value shown in the label; -1 makes the first frame write the text unless the model also
    /// reports -1.
    /// </summary>
    private double _lastTimeLeft = -1f;

    protected abstract void OnUpdate();

    private void Update()
    {
        if (userModel == null)
        {
            if (!IsHiding())
            {
                ClosePanel();
            }
            return;
        }

        // The text is rebuilt only when the value changes, not every frame.
        if (timeLabel != null && _lastTimeLeft != userModel.timeLeftForDisplay)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int) userModel.timeLeftForDisplay);
            _lastTimeLeft = userModel.timeLeftForDisplay;
        }

        OnUpdate();
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape()) return false;

        ClosePanel();
        return true;
    }
}
