/*
 * A popup summarizing the time-limited decoration activity's default house: its name, description,
 * mood image and a countdown that ticks each frame. The controller and house data model are looked
 * up lazily and cached until the hide animation finishes, when ClearView drops them along with the
 * close-event listener. Content is filled and the listener registered only if the activity is in
 * the Started period when the show animation begins; otherwise the popup closes itself once that
 * animation ends. The go-to-house button enters the first unlock house and then closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class TimeLimitedDecorActivityHouseBriefUI : PopupPanel
{

    [SerializeField]
    private Text _textHouseName;

    [SerializeField]
    private TimeText _textActivityCountdown;

    [SerializeField]
    private Text _textActivityDesc;

    [SerializeField]
    private RawImage _imageHouse;

    private TimeLimitedDecorActivityController _controller;

    private TimeLimitedDecorActivityController controller
    {
        get
        {
            if (_controller == null)
            {
                // Cached after the first non-null lookup; while the lookup returns null it is
                // retried on every access.
                _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
            }
            return _controller;
        }
    }

    private TimeLimitedDecorHouseUserDataModel _houseDataModel;

    private TimeLimitedDecorHouseUserDataModel houseDataModel
    {
        get
        {
            if (_houseDataModel == null)
            {
                _houseDataModel = QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
            }
            return _houseDataModel;
        }
    }

    public static void OpenView()
    {
        var popupInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecorActivityHouseBriefUI));
        if (popupInfo != null)
        {
            PopupPanelManager.Current.ShowBox(popupInfo);
        }
    }

    public void CloseView()
    {
        // Skips a second hide request while the hide animation is already running.
        if (!IsHiding())
        {
            var popupInfo = PopupPanelManager.Current.CreateDefaultPopupPanelAnimInfo(typeof(TimeLimitedDecorActivityHouseBriefUI));
            if (popupInfo != null)
            {
                HidePopupPanel(popupInfo);
            }
        }
    }

    public void OnButtonGoToHouseClick()
    {
        // Entering needs at least one unlock house id in the config. The popup closes either way.
        if (controller.GetConfig().UnlockHouseIds != null && controller.GetConfig().UnlockHouseIds.Length > 0)
        {
            // The first argument tags the event: 0 is sent when the popup shows, 1 from this
            // button.
            Tracker.Instance.TrackMedonHouseBriefUI(1, controller.GetConfig().Id, controller.GetDefaultHouseInfo().config.houseId);
            TimeLimitedDecorHouseUserDataModel.EnterHouseScene(controller.GetConfig().UnlockHouseIds[0], EnterTLDActivityHouseSource.HouseBrief);
        }

        CloseView();
    }

    private void RefreshView()
    {
        if (controller != null)
        {
            var houseInfo = controller.GetDefaultHouseInfo();
            if (houseInfo != null)
            {
                _textHouseName.text = LangConfig.Current.GetLangByKey(houseInfo.config.houseNameKey);
                _textActivityDesc.text = LangConfig.Current.GetLangByKey(houseInfo.config.houseDescKey);
                _textActivityCountdown.SetTime(controller.GetUserModel().timeLeftForDisplay);
                var houseMoodImagePath = string.Format("Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/{0}.png", houseInfo.config.houseMoodImageName);
                var houseMoodImage = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Texture>(houseMoodImagePath);
                // On load failure the error is logged and the previous texture stays in place.
                if (houseMoodImage != null)
                {
                    _imageHouse.texture = houseMoodImage;
                }
                else
                {
                    MTDebug.LogError(string.Format("#限时装饰# 加载房间气氛图失败，图片路径:{0}", houseMoodImagePath));
                }
            }
        }
    }

    private void RegisterEvents()
    {
        // Removing the handler first keeps repeated shows from adding it twice.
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
        if (!IsShowingOrHiding() && houseDataModel != null)
        {
            // Called every frame. TimeText only rewrites its label when the rounded-up second
            // changes.
            _textActivityCountdown.SetTime(controller.GetUserModel().timeLeftForDisplay);
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        if (controller != null && controller.GetPeriod() == ActivityPeriod.Started)
        {
            Tracker.Instance.TrackMedonHouseBriefUI(0, controller.GetConfig().Id, controller.GetDefaultHouseInfo().config.houseId);
            RefreshView();
            RegisterEvents();
        }
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        // Covers the case where the activity was not running when the popup opened: it appears
        // unfilled and closes right after its show animation.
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
        // Releases the cached references and the close listener before the base hide handling
        // runs.
        ClearView();
        base.OnHideEffectDone();
    }

    public override bool CanEscape()
    {
        // Escape never dismisses this popup. It closes only through CloseView, for example from
        // the go-to-house button or the activity-closed event.
        return false;
    }

}
