/*
 * A rules popup for the activity whose only live content is the countdown, updated each frame from
 * the controller's user model. The countdown and the activity-closed listener are set up only if
 * the activity is Started when the show animation begins; otherwise the popup closes itself right
 * after showing. Cached references are dropped once it is fully hidden.
 */
using UnityEngine;

public class TimeLimitedDecorActivityRuleUI : PopupPanel
{

    [SerializeField]
    private TimeText _textActivityCountdown;

    private TimeLimitedDecorActivityController _controller;

    private TimeLimitedDecorActivityController controller
    {
        get
        {
            if (_controller == null)
            {
                _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
            }
            return _controller;
        }
    }

    private TimeLimitedDecorHouseUserDataModel _houseDataModel;

    public static void OpenView()
    {
        var popupInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecorActivityRuleUI));
        if (popupInfo != null)
        {
            PopupPanelManager.Current.ShowBox(popupInfo);
        }
    }

    public void CloseView()
    {
        // Ignores repeat close requests while the hide animation is running.
        if (!IsHiding())
        {
            var popupInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecorActivityRuleUI));
            if (popupInfo != null)
            {
                HidePopupPanel(popupInfo);
            }
        }
    }

    private void RefreshView()
    {
        if (controller != null)
        {
            _textActivityCountdown.SetTime(controller.GetUserModel().timeLeftForDisplay);
        }
    }

    private void RegisterEvents()
    {
        // Unregistering first prevents a duplicate handler when the popup is shown again.
        UnregisterEvents();
        QuabeRex.EventManager.RegisterEvent("TLDActivity.Closed", OnActivityClosed);
    }

    private void UnregisterEvents()
    {
        QuabeRex.EventManager.UnregisterEvent("TLDActivity.Closed", OnActivityClosed);
    }

    private void OnActivityClosed()
    {
        CloseView();
    }

    private void ClearView()
    {
        UnregisterEvents();
        _houseDataModel = null;
        _controller = null;
    }

    void Update()
    {
        // Runs while the controller is available and no show or hide animation is playing.
        if (!IsShowingOrHiding() && controller != null)
        {
            _textActivityCountdown.SetTime(controller.GetUserModel().timeLeftForDisplay);
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        if (controller != null && controller.GetPeriod() == ActivityPeriod.Started)
        {
            RefreshView();
            RegisterEvents();
        }
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        // Closes right after showing when the activity is not running.
        if (controller == null || controller.GetPeriod() != ActivityPeriod.Started)
        {
            CloseView();
        }
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
    }

    protected override void OnHideEffectDone()
    {
        ClearView();
        base.OnHideEffectDone();
    }

    public override bool CanEscape()
    {
        // Unlike the house brief popup, escape closes this one, unless the base class refuses.
        if (!base.CanEscape())
        {
            return false;
        }

        CloseView();
        return true;
    }

}
