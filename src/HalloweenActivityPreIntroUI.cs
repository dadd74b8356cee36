/*
 * Caches the event's user model when shown. Each frame it reads preStartTimeLeft as whole seconds,
 * closes when the model is missing or the time is zero or less, and otherwise rewrites the label
 * only when the second value changes. The back key and ClosePanel share one hide path that does
 * nothing once hiding.
 */
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Announces the Halloween event before it starts, with the time left until it opens.
/// </summary>
public class HalloweenActivityPreIntroUI : PopupPanel
{
    public Text timeLabel;

    private ActivityUserModel _userModel;
    /// <summary>
    /// An int, so the label updates at most once per whole second.
    /// </summary>
    private int _lastTimeLeft = -1;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _userModel = Singleton<ActivityManager>.Instance.GetUserModel(ActivityType.Halloween_Event_A);
    }

    private void Update()
    {
        if (_userModel == null)
        {
            ClosePanel();
            return;
        }
        int timeLeft = (int)_userModel.preStartTimeLeft;
        // Checked before the change test, so the popup closes even when the value has not changed.
        if (timeLeft <= 0)
        {
            ClosePanel();
            return;
        }
        if (timeLeft != _lastTimeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime(timeLeft);
            _lastTimeLeft = timeLeft;
        }
    }

    public void ClosePanel()
    {
        if (IsHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideHalloweenActivityPreIntroUI(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        ClosePanel();
        return true;
    }
}
