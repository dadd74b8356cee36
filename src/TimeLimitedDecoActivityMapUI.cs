/*
 * Map screen of the activity's house scene. Awake registers listeners for level changes,
 * overlay-box changes and the activity-closed event, publishes the static instance and sets the
 * countdown, rule button and level-button decorations. The countdown and rule button appear only
 * when the current map matches the default house and the activity is open. Update then ticks the
 * countdown until it no longer applies and disables itself. Child UIElementEffect components
 * animate the screen in and out, including when an overlay box appears or disappears.
 */
using QuabeRex;
using UnityEngine;

public class TimeLimitedDecoActivityMapUI : MapUIBase
{
    [SerializeField]
    GameObject _objRuleButton;
    [SerializeField]
    GameObject _objActivityCountdownRoot;
    [SerializeField]
    TimeText _textActivityCountdown;
    [SerializeField]
    GameObject _buttonPlay;
    [SerializeField]
    GameObject _buttonPlayBonus;
    [SerializeField]
    GameObject _objNormalLvButtonDeco;
    [SerializeField]
    GameObject _objBonusLvButtonDeco;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it holds the most recently awakened map UI, or
    /// null.
    /// </summary>
    private static TimeLimitedDecoActivityMapUI _instance = null;
    public static TimeLimitedDecoActivityMapUI Instance
    {
        get
        {
            return _instance;
        }
    }
    private TimeLimitedDecorHouseUserDataModel _houseDataModel;
    private TimeLimitedDecorActivityController _controller;
    private TimeLimitedDecorActivityUserModel _userModel;
    /// <summary>
    /// The three lazy getters cache the first non-null result, and this class never resets them.
    /// </summary>
    private TimeLimitedDecorActivityUserModel userModel
    {
        get
        {
            if (_userModel == null)
            {
                _userModel = Singleton<ActivityManager>.Instance.GetUserModel<TimeLimitedDecorActivityUserModel>(ActivityType.TimeLimitedDecor);
            }
            return _userModel;
        }
    }
    private TimeLimitedDecorActivityController controller
    {
        get
        {
            if (_controller == null)
            {
                _controller = Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
            }
            return _controller;
        }
    }

    private TimeLimitedDecorHouseUserDataModel houseDataModel
    {
        get
        {
            if (_houseDataModel == null)
            {
                _houseDataModel = Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
            }
            return _houseDataModel;
        }
    }

    /// <summary>
    /// The overlay state seen last, compared against the current one to detect changes.
    /// </summary>
    private bool _hasBox;

    protected override void Awake()
    {
        base.Awake();
        // The overlay state is recorded before its listener is registered, so the first event
        // compares against the state at creation.
        _hasBox = UIBoxOverlay.HasBox();
        ModelBinder.BindProp(ModelPropKey.UserLevel.ToString(), OnLevelChanged);

        EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        // 监听活动关闭事件
        EventManager.RegisterEvent("TLDActivity.Closed", OnActivityClosed);
        _instance = this;
        // Enabling forces Update to run; Update disables the component itself once the countdown
        // no longer applies.
        enabled = true;
        Refresh();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        ModelBinder.UnbindProp(ModelPropKey.UserLevel.ToString(), OnLevelChanged);
        EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        EventManager.UnregisterEvent("TLDActivity.Closed", OnActivityClosed);
        _instance = null;
    }

    private void Refresh()
    {
        RefreshCountdownAndRuleButton();
        RefreshLvButtonDeco();
    }

    private void RefreshCountdownAndRuleButton()
    {
        // Hidden first, so a failed house or city match leaves the countdown off.
        _objActivityCountdownRoot.SetActive(false);
        string curCity = QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap.ToString();
        bool needShow = false;
        bool activityOpen = userModel != null && !userModel.isClosed;
        if (controller != null)
        {
            TimeLimitedDecorHouseInfo info = controller.GetDefaultHouseInfo();
            // The current map's enum name is compared with the house id, ignoring case.
            if (info != null && curCity.Equals(info.config.houseId, System.StringComparison.OrdinalIgnoreCase))
            {
                needShow = true;
            }
        }

        _objActivityCountdownRoot.SetActive(needShow && activityOpen);
        _objRuleButton.SetActive(needShow && activityOpen);
        // 刷新倒计时
        if (_objActivityCountdownRoot.activeSelf)
        {
            _textActivityCountdown.SetTime(userModel.timeLeftForDisplay);
        }
    }

    // 刷新3级按钮的装饰
    private void RefreshLvButtonDeco()
    {
        var activityOpen = userModel != null && !userModel.isClosed;
        _objNormalLvButtonDeco.SetActive(activityOpen);
        _objBonusLvButtonDeco.SetActive(activityOpen);
    }

    // 活动关闭
    private void OnActivityClosed()
    {
        _objRuleButton.SetActive(false);
        _objActivityCountdownRoot.SetActive(false);
        RefreshLvButtonDeco();
    }

    private void OnLevelChanged(object changeValue)
    {
        // The changed value is not used; the bonus flag alone decides which play button is shown.
        bool isBonus = BonusDataManager.Instance.isBonus;
        _buttonPlayBonus.SetActive(isBonus);
        _buttonPlay.SetActive(!isBonus);
    }

    public override void Show()
    {
        base.Show();
        PlayShowAnimation();
    }

    private void PlayShowAnimation()
    {
        UIElementEffect[] effects = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < effects.Length; i++) effects[i].ShowAnim();
    }

    public override void Hide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        float time = 0;
        // The base Hide is delayed by the longest child hide animation.
        time = PlayHideAnimation();
        base.Hide(time, status, cutscene, type);
    }

    public float PlayHideAnimation()
    {
        float time = 0f;
        UIElementEffect[] effects = GetComponentsInChildren<UIElementEffect>();
        // Worked example: durations of 0.3 and 0.5 give 0.5; with no effects the result stays 0.
        for (int i = 0; i < effects.Length; i++) time = Mathf.Max(effects[i].HideAnim(), time);

        return time;
    }

    public bool IsHideAnimation()
    {
        UIElementEffect[] effects = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < effects.Length; i++) if (effects[i].IsHideAction) return true;

        return false;
    }

    public bool IsShowAnimation()
    {
        UIElementEffect[] effects = GetComponentsInChildren<UIElementEffect>();
        for (int i = 0; i < effects.Length; i++) if (effects[i].IsShowAction) return true;

        return false;
    }

    public override void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        base.OnHopEnvStatusChanged(status);
    }

    public void OnUIBoxOverlayInfoChangedEvent()
    {
        // Acts only when the view is active and the overlay state has changed. A box appearing
        // plays the hide animations unless they are already running, and a box disappearing calls
        // Show unless the show animations are already running.
        if (IsActive() && _hasBox != UIBoxOverlay.HasBox())
        {
            _hasBox = UIBoxOverlay.HasBox();
            if (_hasBox)
            {
                if (!IsHideAnimation())
                {
                    // Only the child animations run here; Hide itself is not called.
                    PlayHideAnimation();
                }
            }
            else
            {
                if (!IsShowAnimation())
                {
                    Show();
                }
            }
        }
    }

    private void Update()
    {
        if (userModel != null && !userModel.isClosed && _objActivityCountdownRoot.activeSelf)
        {
            _textActivityCountdown.SetTime(userModel.timeLeftForDisplay);
        }
        else
        {
            // Once disabled, Update stays off; in this class only Awake turns it back on.
            enabled = false;
        }
    }
    public void OnSettingBtnClicked()
    {
        SoundManager.Instance.MapLevelButtonOn();
        PopupPanelManager.Current.ShowSettingBox();
    }

    public void OnHomeBtnClocked()
    {
        // 退出房间场景
        TimeLimitedDecorHouseUserDataModel.ExitHouseScene();
    }

    /// <summary>
    /// On Play Btn Clicked
    /// </summary>
    public void OnPlayBtnClicked()
    {
        Singleton<TutorManager>.Instance.TutoDone();
        SoundManager.Instance.MapLevelButtonOn();
        PopupPanelManager.Current.ShowStartBox(
            MapUINormal.GetPlayLevelID(), 
            PopupPanelWayType.Normal, 
            ShowStartBoxReason.fromTimeLimitedDecorActivity);
          
        // Animates the map elements out while the start box is open.
        PlayHideAnimation();
    }

   

    public void OnEditorClick()
    {
        SoundManager.Instance.MapLevelButtonOn();
        // Clicking switches the hop environment status to Editer.
        HopEnvController.Current.Status = HopEnvStatus.Editer;
    }
    /// <summary>
    /// 活动规则
    /// </summary>
    public void OnButtonRuleClick()
    {
        SoundManager.Instance.MapLevelButtonOn();
        TimeLimitedDecorActivityRuleUI.OpenView();
    }
}
