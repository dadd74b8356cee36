/*
 * Tracks whether the winter sale gift offer is live, and caches the pay item, controller and user
 * model taken from the activity manager. Init must run first: it fills the cache, sets the open
 * flag and subscribes to the activity pre-start, activity close and purchase result events.
 * CheckToOpen refreshes the flag at the out check point and may auto-show the main sale panel
 * once. A change of the open flag, a pre-start, a close or a matching successful purchase raises
 * EVENT_STATE_CHANGED, which the map entry button listens for.
 */
using System;
using QuabeRex;

public class PromotionWinter : IPromotion {

    /// <summary>
    /// Raised with no payload whenever the offer's visible state may have changed; listeners
    /// re-read IsPreOpen, IsOpen and CanShow.
    /// </summary>
    public const string EVENT_STATE_CHANGED = "PromotionWinter.StateChanged";
    public const string IAP_KEY_GIFT = "com.matchington.mansion.winter499";

    /// <summary>
    /// Created lazily on the first read of Instance; the private constructor leaves that getter as
    /// the only way to build one.
    /// </summary>
    private static PromotionWinter _instance = null;
    private WinterSaleActivityController _controller;
    private WinterSaleActivityUserModel _userModel;
    /// <summary>
    /// Cached pay item, non-null only while the period is Started and giftPurchaseState is 0, so
    /// null here means nothing is on sale.
    /// </summary>
    private DiamondPayItem _gift;
    private bool _isOpen;
    
    public static PromotionWinter Instance {
        get {
            if(_instance == null) {
                _instance = new PromotionWinter();
            }
            return _instance;
        }
    }

    public Type MapButtonType {
        get { return typeof(WinterSaleActivityEntry); }
    }

    public Type GiftBoxType {
        get { return typeof(WinterSaleActivityMainUI); }
    }

    public bool IsPreOpen {
        get {
            if (QuabeRex.Singleton<ActivityManager>.Instance != null) {
                ActivityPeriod period = QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Feature_Winter_Sale);
                if (period == ActivityPeriod.PreStarted) {
                    return true;
                }
            }
            return false;
        }
    }

    public bool IsOpen {
        // The stored flag is not enough on its own: a positive time left is also needed, so the
        // offer reads closed once the timer or the cache lapses, even before a close event resets
        // the flag.
        get { return _isOpen && GetCurrentGiftLeftTime() > 0; }
        private set {
            // Raises the event only on a real change, so repeated calls from CheckToOpen with the
            // same result stay silent.
            if(_isOpen != value) {
                _isOpen = value;
                EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
            }
        }
    }

    public int OpenLevel {
        get {
            int level = 0;
            // Yields 0 when no config exists for the activity.
            ActivityConfig config = QuabeRex.Singleton<ActivityManager>.Instance.GetConfig(ActivityType.Feature_Winter_Sale);
            if (config != null) {
                level = config.Level;
            }
            return level;
        }
    }

    public bool CanShow {
        // Needs ready resources plus either phase; for example, ready resources and period
        // PreStarted give true even though IsOpen is false.
        get { return AssetsReady && (IsPreOpen || IsOpen); }
    }

    public DiamondPayItem Gift {
        get {
            // Looked up from the current config on every call, apart from the cached _gift, so it
            // does not follow the purchase or close state that the cached field does.
            return DiamondPayConfig.Current.GetPayItem(PromotionWinter.IAP_KEY_GIFT);
        }
    }

    private bool AssetsReady {
        get {
            return QuabeRex.Singleton<ActivityManager>.Instance != null &&
                QuabeRex.Singleton<ActivityManager>.Instance.GetIsResReady(ActivityType.Feature_Winter_Sale);
        }
    }

    private PromotionWinter() {
    	
    }

    public void Init() {
        // The cache must be filled before the flag, since GetCurrentGiftLeftTime returns -1 while
        // _gift is null.
        UpdateGift();

        IsOpen = GetCurrentGiftLeftTime() > 0;

        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_PRE_START", OnActivityPreOpen);
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
        EventManager.RegisterEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent, OnPurchaseResult);
    }

    public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint) {
        // Only the out check point is handled; every other point reports closed with no
        // auto-popup.
        if (checkPoint != PromotionCheckPoint.PointOut) {
            return new PromotionCheckResult(false, false);
        }

        // Retries the cache fill, for example when Init ran before the activity controller
        // existed.
        if (_gift == null) {
            UpdateGift();
        }

        IsOpen = GetCurrentGiftLeftTime() > 0;

        bool autoPopup = CheckToAutoPopup(checkPoint);

        return new PromotionCheckResult(IsOpen, autoPopup);
    }

    /// <summary>
    /// Returns -1 outside the pre-open phase, which the entry button treats as time up.
    /// </summary>
    public int GetPreOpenLeftTime() {
        if (IsPreOpen) {
            return (int)QuabeRex.Singleton<ActivityManager>.Instance.GetTimeLeftForDisplay(ActivityType.Feature_Winter_Sale);
        }
        return -1;
    }

    public int GetCurrentGiftLeftTime() {
        // All four must be present and the period Started, otherwise -1. Because _gift is cleared
        // after purchase, a bought offer reads -1 and so closed.
        if (QuabeRex.Singleton<ActivityManager>.Instance != null && _controller != null && _userModel != null && _gift != null) {
            ActivityPeriod period = QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Feature_Winter_Sale);
            if (period == ActivityPeriod.Started) {
                return (int)QuabeRex.Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.Feature_Winter_Sale);
            }
        }
        return -1;
    }

    public WinterSaleActivityController GetController() {
        return _controller;
    }

    public WinterSaleActivityUserModel GetModel() {
        return _userModel;
    }

    public DiamondPayItem GetInnerPay() {
        return _gift;
    }

    private void UpdateGift() {
        // Cleared first so that every early return leaves no gift on sale.
        _gift = null;

        if (QuabeRex.Singleton<ActivityManager>.Instance == null) {
            return;
        }
        _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<WinterSaleActivityController>(ActivityType.Feature_Winter_Sale, false);
        if(_controller == null) {
            return;
        }
        // The user model is fetched once and kept across calls, while the controller is fetched
        // again on each call.
        if(_userModel == null) {
            _userModel = _controller.GetUserModel<WinterSaleActivityUserModel>();
        }
        ActivityPeriod period = _controller.GetPeriod();
        // giftPurchaseState 0 means not yet bought; OnPurchaseResult sets it to 1, which stops the
        // item from being cached again.
        if(period == ActivityPeriod.Started && _userModel.giftPurchaseState == 0) {
            _gift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);
        }
    }

    private bool CheckToAutoPopup(PromotionCheckPoint checkPoint) {
        // Never pops up during pre-open; CanShow then also requires ready resources and an open
        // offer.
        if (!IsPreOpen && CanShow) {
				// The show call comes last in the condition, so the panel is only requested when
				// the scene and the controller's auto-show flag allow it, and the flag is cleared
				// only if the panel actually showed.
				if(checkPoint == PromotionCheckPoint.PointOut && GameManager.Instance.IsActiveMainMapScene() 
	            && _controller._isNeedAutoShowActivityMainUI && PopupPanelManager.Current.ShowWinterSaleMainUI(Gift, "AutoPop",true)) {
                    // Stores the user's last refresh time as the moment of this auto-show.
                    _userModel.lastAutoShowMainUITime = _userModel.lastRefreshTime;
                    _controller._isNeedAutoShowActivityMainUI = false;
                    return true;
                }
        }
        return false;
    }

    private void OnActivityPreOpen(ActivityType type) {
        if (type == ActivityType.Feature_Winter_Sale) {
            EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
        }
    }

    private void OnActivityClosed(ActivityType type) {
        if (type == ActivityType.Feature_Winter_Sale) {
            // The cache is cleared before the flag so that IsOpen cannot read a stale pay item.
            _gift = null;
            IsOpen = false;
            // Raised even when the setter above already raised it, so listeners can get two
            // notifications for one close.
            EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
        }
    }

    private void OnPurchaseResult(PurchaseResult result) {
        // The key is compared against the config item; a failed result (non-zero code) or a
        // purchase of any other item is ignored.
        if(Gift == null) {
            return;
        }

        if(result.code != 0) {
            return;
        }

        string iapKey = result.iapKey;
        if(iapKey != Gift.iapId) {
            return;
        }

        // The user model is marked bought only when the cached item matches.
        if(_gift!= null && iapKey == _gift.iapId) {
            if(_userModel != null) {
                _userModel.giftPurchaseState = 1;
            }
            _gift = null;
        }

        // Also runs when _gift was already null, for example on a purchase after the activity
        // closed.
        if(_gift == null) {
            IsOpen = false;
        }

        EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
    }
}
