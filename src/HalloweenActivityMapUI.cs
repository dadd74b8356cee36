/*
 * Drives the event map HUD. Awake sizes one progress bar per stage from the config's level counts
 * and subscribes to box overlay changes. InitView then shows only the current stage's bar, and
 * OnLevelWin animates that bar to the new win count. When a box overlay appears, the HUD plays its
 * hide effects, and it shows again once the overlay is gone. Update refreshes the countdown. The
 * buttons open popups or raise the enter/leave map events, and Play checks the event period and
 * remaining energy first.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// HUD for the Halloween event map: the progress bar of the current stage, the level label,
/// the countdown and the buttons.
/// </summary>
public class HalloweenActivityMapUI : MapUIBase 
{
    /// <summary>
    /// Set at the end of Awake and cleared in OnDestroy.
    /// </summary>
    static HalloweenActivityMapUI _instance = null;
    public static HalloweenActivityMapUI Instance
    {
        get 
        {
            return _instance;
        }
    }

    [Tooltip("每个阶段一个进度条")]
    public MaskedProgressBar[] periodProgresses;

    public Transform progressIcon;

    public Text timeLabel;
    public Text levelLabel;

    public GameObject levelBtn;

    private HalloweenActivityUserModel _userModel;

    /// <summary>
    /// Last overlay state seen, compared in the change handler so that only a real change acts.
    /// </summary>
    private bool _hasBox = false;
    
    protected override void Awake()
    {
        base.Awake();

        _hasBox = UIBoxOverlay.HasBox();
        // Paired with the unregister in OnDestroy; dropping either side leaves a stale or missing
        // handler.
        EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        
        _userModel = Singleton<ActivityManager>.Instance.GetUserModel<HalloweenActivityUserModel>(ActivityType.Halloween_Event_A);
        for (int i = 0; i < periodProgresses.Length; i++)
        {
            // A stage with 12 levels gets MaxValue 12, so winCount can be passed to the bar
            // unchanged.
            periodProgresses[i].MaxValue = HalloweenActivityConfig.Current.GetLevels(i).Count;
        }
        _instance = this;
    }

    public override void Show()
    {
        base.Show();

        PlayShowAnimation();
    }

    public void InitView(int period, int winCount)
    {
        for (int i = 0; i < periodProgresses.Length; i++)
        {
            // Only the bar for the given stage stays active; an out-of-range period hides them
            // all.
            periodProgresses[i].gameObject.SetActive(i == period);
        }
        if (period >= 0 && period < periodProgresses.Length)
        {
            periodProgresses[period].SetValueImmedia(winCount);
        }

        // The label comes from the model, not the parameters: period 0 with winCount 3 shows
        // "1-4", the level about to be played.
        if(_userModel != null)
            levelLabel.text = (_userModel.period + 1) + "-" + (_userModel.winCount + 1);

        // The level button exists only while the event is in its Started period.
        levelBtn.SetActive(Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Halloween_Event_A) == ActivityPeriod.Started);
    }

    public void OnLevelWin()
    {
        if(_userModel != null)
        {
            if (_userModel.period >= 0 && _userModel.period < periodProgresses.Length)
            {
                // Expects the model's winCount to be updated already, and tweens rather than
                // jumping.
                periodProgresses[_userModel.period].SetValueTween(_userModel.winCount);
            }
        }
        
    }

    private void PlayShowAnimation()
    {
        UIElementEffect[] effects = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < effects.Length; i++)
            effects[i].ShowAnim();
    }

    public override void Hide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        float time = 0;
        // Hide waits for the longest child effect; with no effects the delay stays 0.
        float hide = PlayHideAnimation();
        time = Mathf.Max(time, hide);

        Hide(time, status, cutscene, type);
    }

    public float PlayHideAnimation()
    {
        float time = 0;
        UIElementEffect[] effects = GetComponentsInChildren<UIElementEffect>();
        // HideAnim returns each effect's duration, so the result is the maximum over all children.
        for (int i = 0; i < effects.Length; i++)
            time = Mathf.Max(effects[i].HideAnim(), time);

        return time;
    }

    public bool IsHideAnimation()
    {
        UIElementEffect[] effects = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < effects.Length; i++)
        {
            if (effects[i].IsHideAction)
                return true;
        }
        return false;
    }

    public bool IsShowAnimation()
    {
        UIElementEffect[] effects = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < effects.Length; i++)
        {
            if (effects[i].IsShowAction)
                return true;
        }
        return false;
    }

    public override void OnHopEnvStatusChanged(HopEnvStatus status)
    {   
        base.OnHopEnvStatusChanged(status);
    }
    
    public void OnUIBoxOverlayInfoChangedEvent()
    {
        // Ignored while the HUD is inactive or when the overlay state has not changed.
        if (IsActive() && _hasBox != UIBoxOverlay.HasBox())
        {
            _hasBox = UIBoxOverlay.HasBox();
            if (_hasBox)
            {
                // Skips restarting a hide that is already running; likewise Show is skipped while
                // show effects are playing.
                if (!IsHideAnimation())
                    PlayHideAnimation();
            }
            else
            {
                if (!IsShowAnimation())
                    Show();
            }

        }
    }

    /// <summary>
    /// -1 makes the first Update write the countdown.
    /// </summary>
    private double _lastTimeLeft = -1;
    private void Update()
    {
        if(_userModel != null)
        {
            if(_lastTimeLeft != _userModel.timeLeft)
            {
                // The cast truncates to whole seconds.
                timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
                _lastTimeLeft = _userModel.timeLeft;
            }
        }
    }

    public void OnIntroBtnClicked()
    {
        PopupPanelManager.Current.ShowHalloweenActivityIntroUI();
    }

    public void OnSettingBtnClicked()
    {
        SoundManager.Instance.MapLevelButtonOn();
        PopupPanelManager.Current.ShowSettingBox();
    }

    public void OnHomeBtnClocked()
    {
        EventManager.ExecuteEvent(HalloweenActivityController.LEAVE_ACTIVITY_MAP);
    }

    public void OnPlayBtnClicked()
    {
        // Does nothing when there is no model or the event is not in its Started period.
        if(_userModel != null && Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Halloween_Event_A) == ActivityPeriod.Started)
        {
            // With no energy left, the buy-energy popup opens instead of the level start box.
            if(_userModel.energyLeft == 0)
            {
                PopupPanelManager.Current.ShowHalloweenActivityBuyEnergyUI();
            }
            else
            {
                Singleton<TutorManager>.Instance.TutoDone();
                SoundManager.Instance.MapLevelButtonOn();
                // The level id is the next one of the HalloweenActivity level group.
                PopupPanelManager.Current.ShowStartBox(Singleton<ActivityManager>.Instance.GetNextLevelId(LevelGroupType.HalloweenActivity), PopupPanelWayType.Normal, ShowStartBoxReason.fromHalloweenActivity);
            }
        }
    }

    public void OnProgressBarClicked()
    {
        if(_userModel != null)
        {
            PopupPanelManager.Current.ShowHalloweenActivityStatusUI();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Matches the registration in Awake.
        EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        _instance = null;
    }
}
