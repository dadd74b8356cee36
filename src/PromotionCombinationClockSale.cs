/*
 * Lazily created singleton linking the clock combination sale activity to the promotion system.
 * UpdateGift takes the controller and user model from ActivityManager and caches the pay item only
 * while the activity has started and the gift is unbought. GetCurrentGiftLeftTime needs all of
 * these, so Init or CheckToOpen must run first. Changing IsOpen fires EVENT_STATE_CHANGED for the
 * map button, as do pre-start, close and purchase results. On the main map, CheckToOpen also
 * decides the daily auto popup using the controller's flag.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine.Purchasing;

/// <summary>
/// 组合促销-座钟
/// </summary>
public class PromotionCombinationClockSale : IPromotion
{
    private static PromotionCombinationClockSale _instance = null;

    public static PromotionCombinationClockSale Instance {
        get {
            if (null == _instance) {
                _instance = new PromotionCombinationClockSale();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Read from the controller's config; empty until UpdateGift has found the controller.
    /// </summary>
    public string IAP_KEY_GIFT {
        get {
            if (_controller != null) {
                return _controller.GetConfig().PromotionSaleIAPKey;
            } else {
                return string.Empty;
            }
        } 
    }

    public const string EVENT_STATE_CHANGED = "PromotionCombinationClockSale.StateChanged";

    private CombinationClockSaleActivityController _controller;
    private CombinationClockSaleActivityUserModel _userModel;

    /// <summary>
    /// The cached gift is set only while the gift can be bought and is cleared on close or
    /// purchase. Gift, by contrast, looks the item up by key every time.
    /// </summary>
    private DiamondPayItem _gift;
    private bool _isOpen;

    private PromotionCombinationClockSale()
    {
    }

    public System.Type MapButtonType {
        get {
            return typeof(CombinationClockSaleEntry);
        }
    }

    public System.Type GiftBoxType {
        get {
            return typeof(CombinationClockSaleActivityMainUI);
        }
    }

    public bool IsPreOpen {
        get {
            if (ActivityManager.Instance != null) {
                ActivityPeriod status = ActivityManager.Instance.GetActivityPeriod(ActivityType.Combination_Clock_Sale);
                if (status == ActivityPeriod.PreStarted) {
                    return true;
                }
            }
            return false;
        }
    }

    public bool IsOpen {
        // The getter also requires positive time left, so it turns false once time runs out even
        // if the stored flag is still true. The event fires only when the setter changes the
        // stored flag.
        get { return _isOpen && GetCurrentGiftLeftTime() > 0; }
        private set {
            if (_isOpen != value) {
                _isOpen = value;
                EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
            }
        }
    }

    public int OpenLevel {
        get {
            int level = 0;
            ActivityConfig config = ActivityManager.Instance.GetConfig(ActivityType.Combination_Clock_Sale);
            if (config != null) {
                level = config.Level;
            }
            return level;
        }
    }

    public bool CanShow {
        get {
            // True during pre-start even though IsOpen is false there, which lets the map button
            // count down to the start.
            return AssetsReady && (IsPreOpen || IsOpen);
        }
    }

    public DiamondPayItem Gift {
        get {
            return DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);
        }
    }

    private bool AssetsReady {
        get {
            return ActivityManager.Instance != null && ActivityManager.Instance.GetIsResReady(ActivityType.Combination_Clock_Sale);
        }
    }

    public void Init()
    {       
        UpdateGift();
        // UpdateGift runs first because GetCurrentGiftLeftTime returns -1 until the controller,
        // model and gift are set.
        IsOpen = GetCurrentGiftLeftTime() > 0;
        EventManager.RegisterEvent<ActivityType>(ActivityManager.EVT_ACTIVITY_PRE_START, OnActivityPreOpen);
        EventManager.RegisterEvent<ActivityType>(ActivityManager.EVT_ACTIVITY_CLOSE, OnActivityClosed);
        EventManager.RegisterEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent, OnPurchaseResult);
    }
    
    public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
    {
        if (checkPoint != PromotionCheckPoint.MainMap) {
            return new PromotionCheckResult(false, false);
        }
        // After a purchase this retry keeps the gift null, because UpdateGift skips caching once
        // giftPurchaseState is 1.
        if (_gift == null) {
            UpdateGift();
        }
        // 双重保险，可能需要解决分界点问题，比如00m00s 
        IsOpen = GetCurrentGiftLeftTime() > 0;
        // IsOpen is recomputed from the time left just above, so the result reflects whether time
        // remains at this check.
        bool autoPopupResult = CheckToAutoPopup(checkPoint);
        return new PromotionCheckResult(IsOpen, autoPopupResult);
    }

    /// <summary>
    /// 获取活动预开始剩余时间（秒）
    /// </summary>
    public int GetPreOpenLeftTime()
    {
        if (IsPreOpen) {
            // Time for display until the activity starts; -1 outside pre-start.
            return (int)ActivityManager.Instance.GetTimeLeftForDisplay(ActivityType.Combination_Clock_Sale);
        } else {
            return -1;
        }
    }

    /// <summary>
    /// 获取当前礼包剩余时间（秒）
    /// 在开始时间到礼包下架前，均可购买该礼包，没时间限制
    /// </summary>
    public int GetCurrentGiftLeftTime()
    {
        // Returns -1 if any dependency is missing or the period is not Started, which includes
        // pre-start; callers treat zero or less as over.
        if (ActivityManager.Instance != null && _controller != null && _userModel != null && _gift != null) {
            ActivityPeriod status = ActivityManager.Instance.GetActivityPeriod(ActivityType.Combination_Clock_Sale);
            if (status == ActivityPeriod.Started) {
                return (int)ActivityManager.Instance.GetTimeLeft(ActivityType.Combination_Clock_Sale);
            }
        }
        return -1;
    }

    /// <summary>
    /// 获取活动控制器
    /// </summary>
    public CombinationClockSaleActivityController GetController()
    {
        return this._controller;
    }

    public CombinationClockSaleActivityUserModel GetModel()
    {
        return this._userModel;
    }

   public DiamondPayItem GetInnerPay()
    {
        return _gift;
    }

    #region internal
    /// <summary>
    /// 检查gift保证autoPopup
    /// </summary>
    private void UpdateGift()
    {
        _gift = null;
        if( ActivityManager.Instance == null ) {
            return;
        }
        _controller = ActivityManager.Instance.GetController<CombinationClockSaleActivityController>(ActivityType.Combination_Clock_Sale);
        if (_controller == null) {
            return;
        }
        if (_userModel == null) {
            // The model is fetched only once and kept for later calls.
            _userModel = _controller.GetUserModel<CombinationClockSaleActivityUserModel>();
        }
        ActivityPeriod activityPeriod = _controller.GetPeriod();
        // The item is cached only while the activity has started and the gift has not been bought.
        if ( activityPeriod == ActivityPeriod.Started && _userModel.giftPurchaseState == 0) {
            _gift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);
        }
        
    }

    /// <summary>
    /// 检查是否要自动弹出礼包界面
    /// </summary>
    /// <param name="checkPoint"></param>
    /// <returns></returns>
    private bool CheckToAutoPopup(PromotionCheckPoint checkPoint)
    {
        // Pops up only after the start, while shown, on the active main map, with the controller's
        // flag raised, and only if the panel manager reports the panel shown. On success,
        // lastRefreshTime is copied into lastAutoShowMainUITime, so the controller's cross-day
        // test stays false until the next day.
        if (!IsPreOpen && CanShow) {
            if (checkPoint == PromotionCheckPoint.MainMap) {
                // 检查当前活动popup开关
                if (GameManager.Instance.IsActiveMainMapScene() 
                    &&  _controller._isNeedAutoShowActivityMainUI
                    && PopupPanelManager.Current.ShowCombination_Clock_SaleMainUI(Gift,"AutoPop", true)) {
                    _userModel.lastAutoShowMainUITime = _userModel.lastRefreshTime;
                    //保证Activity_Manager下的统一弹出只调用一次
                    _controller._isNeedAutoShowActivityMainUI = false;
                    return true;
                }
            }
        }
        return false;
    }

    private void OnActivityPreOpen(ActivityType type)
    {
        if (type == ActivityType.Combination_Clock_Sale) {
            EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
        }
    }

    private void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.Combination_Clock_Sale) {
            // The setter fires the event only on change; the explicit call below makes sure
            // listeners also hear about it when the flag was already false.
            _gift = null;
            IsOpen = false;
            EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
        }
    }

    private void OnPurchaseResult(PurchaseResult result)
    {
        // Only a successful result whose key matches the gift's iapId goes on; anything else is
        // ignored.
        if (Gift == null) {
            return;
        }
        if (result.code != (int)PurchaseResultCode.SUCCESS) {
            return;
        }
        string iapKey = result.iapKey;
        if (iapKey != Gift.iapId) {
            return;
        }
        // 记录后续弹出状态
        if (_gift != null && iapKey == _gift.iapId) {
            if(_userModel != null) {
                _userModel.giftPurchaseState = 1;
            }
            Tracker.Instance.TrackGotGiftBox(_gift.iapKey, _gift.iapId, QuabeRex.Singleton<ActivityManager>.Instance.GetConfigID(ActivityType.Combination_Clock_Sale));

            _gift = null;
        }
        // 清理按钮显示状态
        if (_gift == null) {
            // With no cached gift the stored flag is cleared, and the event below fires in every
            // case that gets this far.
            IsOpen = false;
        }
        EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
    }
    #endregion
}
