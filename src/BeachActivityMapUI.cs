/*
 * Top-level HUD for the beach event map. Awake caches the event's user model, sizes the three
 * progress bars from the configured level counts of periods 0 to 2, and subscribes to the
 * box-overlay change event. InitView shows only the given period's bar and sets it without
 * animation, OnLevelWin tweens the current period's bar, and Update keeps the time label in step
 * with the model. Show and Hide drive every child UIElementEffect, with the hide waiting for the
 * longest child animation. The overlay handler reuses these to step aside while a box is up and to
 * return afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class BeachActivityMapUI : MapUIBase 
{
    static BeachActivityMapUI _instance = null;
    public static BeachActivityMapUI Instance
    {
        get 
        {
            return _instance;
        }
    }

    public MaskedProgressBar p1Progress = null;
    public MaskedProgressBar p2Progress = null;
    public MaskedProgressBar p3Progress = null;

    public Transform progressIcon;

    public Text timeLabel;
    public Text levelLabel;

    public GameObject levelBtn;

    private BeachActivityUserModel _userModel;

    /// <summary>
    /// Last seen overlay box state. The overlay handler acts only when the live state differs from
    /// it.
    /// </summary>
    private bool _hasBox = false;
    
    protected override void Awake()
    {
        base.Awake();

        _hasBox = UIBoxOverlay.HasBox();
        EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        
        _userModel = Singleton<ActivityManager>.Instance.GetUserModel<BeachActivityUserModel>(ActivityType.Summer_Event_A);
        p1Progress.MaxValue = BeachActivityConfig.Current.GetLevels(0).Count;
        p2Progress.MaxValue = BeachActivityConfig.Current.GetLevels(1).Count;
        p3Progress.MaxValue = BeachActivityConfig.Current.GetLevels(2).Count;
        _instance = this;
    }

    public override void Show()
    {
        base.Show();

        PlayShowAnimation();
    }

    public void InitView(int period, int winCount)
    {
        p1Progress.gameObject.SetActive(period == 0);
        p2Progress.gameObject.SetActive(period == 1);
        p3Progress.gameObject.SetActive(period == 2);

        if(period == 0)
        {
            p1Progress.SetValueImmedia(winCount);
        }
        else if(period == 1)
        {
            p2Progress.SetValueImmedia(winCount);
        }
        else if(period == 2)
        {
            p3Progress.SetValueImmedia(winCount);
        }

        // The label shows the model's period and win count, both one-based. For example, period 1
        // with 2 wins reads "2-3".
        if(_userModel != null)
            levelLabel.text = (_userModel.period + 1) + "-" + (_userModel.winCount + 1);

        // The level button stays active only while the event period is Started.
        levelBtn.SetActive(Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Summer_Event_A) == ActivityPeriod.Started);
    }

    public void OnLevelWin()
    {
        if(_userModel != null)
        {
	        // Only the bar matching the model's period moves, and a period outside 0 to 2 changes
	        // nothing.
	        if(_userModel.period == 0)
	        {
	            p1Progress.SetValueTween(_userModel.winCount);
	        }
	        else if(_userModel.period == 1)
	        {
	            p2Progress.SetValueTween(_userModel.winCount);
	        }
	        else if(_userModel.period == 2)
	        {
	            p3Progress.SetValueTween(_userModel.winCount);
	        }
        }
        
    }

    private void PlayShowAnimation()
    {
        UIElementEffect[] uSs = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < uSs.Length; i++)
            uSs[i].ShowAnim();
    }

    public override void Hide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        float time = 0;
        // The base Hide receives the longest child hide-animation time, which is 0 when there are
        // no effects.
        float hide = PlayHideAnimation();
        time = Mathf.Max(time, hide);

        Hide(time, status, cutscene, type);
    }

    public float PlayHideAnimation()
    {
        float time = 0;
        UIElementEffect[] uSs = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < uSs.Length; i++)
            time = Mathf.Max(uSs[i].HideAnim(), time);

        return time;
    }

    public bool IsHideAnimation()
    {
        UIElementEffect[] uSs = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < uSs.Length; i++)
        {
            if (uSs[i].IsHideAction)
                return true;
        }
        return false;
    }

    public bool IsShowAnimation()
    {
        UIElementEffect[] uSs = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < uSs.Length; i++)
        {
            if (uSs[i].IsShowAction)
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
        // Acts only while active and only on a real change. When a box appears, the hide
        // animations start unless some child is already hiding. When the box goes away, Show runs
        // and replays the show animations unless some child is already showing.
        if (IsActive() && _hasBox != UIBoxOverlay.HasBox())
        {
            _hasBox = UIBoxOverlay.HasBox();
            if (_hasBox)
            {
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

    private double _lastTimeLeft = -1;
    private void Update()
    {
        if(_userModel != null)
        {
            if(_lastTimeLeft != _userModel.timeLeft)
            {
                // The cast to int drops fractional seconds before formatting.
                timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
                _lastTimeLeft = _userModel.timeLeft;
            }
        }
    }

    public void OnIntroBtnClicked()
    {
        PopupPanelManager.Current.ShowBeachActivityIntroUI();
    }

    public void OnSettingBtnClicked()
    {
        SoundManager.Instance.MapLevelButtonOn();
        PopupPanelManager.Current.ShowSettingBox();
    }

    public void OnHomeBtnClocked()
    {
        EventManager.ExecuteEvent("LeaveBeachActivityMap");
    }

    public void OnPlayBtnClicked()
    {
        if(_userModel != null && Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Summer_Event_A) == ActivityPeriod.Started)
        {
            // Exactly zero energy opens the purchase popup instead of a level. Otherwise the
            // tutorial is marked done and the start box opens with the next beach level id.
            if(_userModel.energyLeft == 0)
            {
                PopupPanelManager.Current.ShowBeachActivityBuyEnergyUI();
            }
            else
            {
                Singleton<TutorManager>.Instance.TutoDone();
                SoundManager.Instance.MapLevelButtonOn();
                PopupPanelManager.Current.ShowStartBox(Singleton<ActivityManager>.Instance.GetNextLevelId(LevelGroupType.BeachActivity), PopupPanelWayType.Normal, ShowStartBoxReason.fromBeachActivity);
            }
        }
    }

    public void OnProgressBarClicked()
    {
        if(_userModel != null)
        {
            PopupPanelManager.Current.ShowBeachActivityStatusUI();
            // The tracked values are the current period and "0".
            Tracker.Instance.TrackBeachPartyInfo(_userModel.period.ToString(), "0");
        }
    }

    public void OnEnterBeachActivity()
    {
        
    }

    public void OnExitBeachActivity()
    {
        
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the handler registered in Awake and clears the static instance.
        EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        _instance = null;
    }
}
