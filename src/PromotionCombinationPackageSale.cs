/*
 * Lazily created singleton that links the Combination_Package_Sale activity to the promotion
 * system. UpdateGift fetches the controller and user model from ActivityManager and caches the pay
 * item in _gift only while the period is Started and giftPurchaseState is 0;
 * GetCurrentGiftLeftTime, and with it IsOpen and CanShow, depends on that cache. CheckToOpen at
 * HomeRefresh recomputes IsOpen and may auto-open the offer panel when the controller has raised
 * its flag. Init must run first to load this state and subscribe to pre-start, close and purchase
 * result events, each of which raises EVENT_STATE_CHANGED.
 */
using System;

public class PromotionCombinationPackageSale : IPromotion
{
    /// <summary>
    /// Raised by the IsOpen setter on change, on pre-start, on close, and after every matching
    /// successful purchase.
    /// </summary>
    public const string EVENT_STATE_CHANGED = "PromotionCombinationPackageSale.StateChanged";

    private static PromotionCombinationPackageSale _instance = null;

    private CombinationPackageSaleActivityController _controller;
    private CombinationPackageSaleActivityUserModel _userModel;

    /// <summary>
    /// Null until UpdateGift finds the activity Started and unbought; cleared again on purchase or
    /// close.
    /// </summary>
    private DiamondPayItem _gift;
    
    /// <summary>
    /// Raw flag behind IsOpen; the getter also requires time left.
    /// </summary>
    private bool _isOpen = false;

    /// <summary>
    /// Empty until UpdateGift has found the controller.
    /// </summary>
    public string IAP_KEY_GIFT
    {
        get
        {
            if (_controller != null)
            {
                return _controller.GetConfig().PromotionSaleIAPKey;
            }
            return string.Empty;
        }
    }

    private PromotionCombinationPackageSale()
    {
        
    }

    public static PromotionCombinationPackageSale Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PromotionCombinationPackageSale();
            }
            return _instance;
        }
    }

    public Type MapButtonType
    {
       get { return typeof(CombinationPackageSaleEntry); }
    }

    public Type GiftBoxType
    {
       get { return typeof(CombinationPackageSaleActivityMainUI); }
    }

    public bool IsPreOpen
    {
        get
        {
            if (QuabeRex.Singleton<ActivityManager>.Instance != null)
            {
                ActivityPeriod activityPeriod = QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Combination_Package_Sale);

                if (activityPeriod == ActivityPeriod.PreStarted)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public bool IsOpen
    {
        get
        {
            // Even with _isOpen set, this reads false once _gift is cleared, because time left is
            // then -1.
            return _isOpen && GetCurrentGiftLeftTime() > 0;
        }
        private set
        {
            // Raises EVENT_STATE_CHANGED only when the value flips.
            if (_isOpen != value)
            {
                _isOpen = value;

                QuabeRex.EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
            }
        }
    }

    public int OpenLevel
    {
        get
        {
            // 0 when no config exists.
            int result = 0;
            ActivityConfig config = QuabeRex.Singleton<ActivityManager>.Instance.GetConfig(ActivityType.Combination_Package_Sale);
            if (config != null)
            {
                result = config.Level;
            }
            return result;    
        }
    }

    public bool CanShow
    {
        get
        {
            return AssetsReady && (IsPreOpen || IsOpen);
        }
    }

    public DiamondPayItem Gift
    {
        get
        {
            // Looked up from DiamondPayConfig on every read, so unlike the _gift cache it does not
            // depend on the period or the purchase state.
            return DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);
        }
    }

    private bool AssetsReady
    {
        get
        {
            return QuabeRex.Singleton<ActivityManager>.Instance != null
                && QuabeRex.Singleton<ActivityManager>.Instance.GetIsResReady(ActivityType.Combination_Package_Sale);
        }
    }

    public void Init()
    {
        // UpdateGift runs before IsOpen is set, since time left is -1 while _gift is null.
        UpdateGift();

        IsOpen = GetCurrentGiftLeftTime() > 0;

        QuabeRex.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_PRE_START", OnActivityPreOpen);
        QuabeRex.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
        QuabeRex.EventManager.RegisterEvent<QuabeRex.PurchaseResult>(QuabeRex.MTPurchaseBillingHelper.PurchaseResultEvent, OnPurchaseResult);
    }

    /// <summary>
    /// 检测今日是否有符合条件的促销项，及是否需要弹出。
    /// </summary>
    public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
    {
        // Only HomeRefresh does any work; every other check point reports closed and no popup.
        switch (checkPoint)
        {
            case PromotionCheckPoint.HomeRefresh:
            {
                // UpdateGift is retried only while no gift is cached, so after a purchase or close
                // the period and purchase state are looked up again.
                if (_gift == null)
                {
                    UpdateGift();
                }

                IsOpen = GetCurrentGiftLeftTime() > 0;
                bool isAutoPopup = CheckToAutoPopup(checkPoint);

                return new PromotionCheckResult(IsOpen, isAutoPopup);
            }
            default:
            {
                return new PromotionCheckResult(false, false);
            }
        }
    }

    public int GetPreOpenLeftTime()
    {
        // -1 outside the PreStarted period.
        if (IsPreOpen && QuabeRex.Singleton<ActivityManager>.Instance != null)
        {
            return (int)QuabeRex.Singleton<ActivityManager>.Instance.GetTimeLeftForDisplay(ActivityType.Combination_Package_Sale);
        }

        return -1;
    }

    public int GetCurrentGiftLeftTime()
    {
        // -1 unless the manager, controller, model and cached gift all exist and the period is
        // Started; otherwise the manager's time left cast to int.
        if (QuabeRex.Singleton<ActivityManager>.Instance != null
         && _controller != null
         && _userModel != null
         && _gift != null)
        {
            ActivityPeriod activityPeriod = QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Combination_Package_Sale);

            if (activityPeriod == ActivityPeriod.Started)
            {
                return (int)QuabeRex.Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.Combination_Package_Sale);
            }
        }

        return -1;
    }

    public CombinationPackageSaleActivityController GetController()
    {
        return _controller;
    }

    public CombinationPackageSaleActivityUserModel GetModel()
    {
        return _userModel;
    }

    public DiamondPayItem GetInnerPay()
    {
        return _gift;
    }

    private void UpdateGift ()
    {
        // Cleared first so every early return leaves no cached gift.
        this._gift = null;

        if (QuabeRex.Singleton<ActivityManager>.Instance == null)
        {
            return;
        }

        _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<CombinationPackageSaleActivityController>(ActivityType.Combination_Package_Sale);

        if (_controller == null)
        {
            return;
        }

        // The model is fetched once and kept even when the controller is looked up again.
        if (_userModel == null)
        {
            _userModel = _controller.GetUserModel<CombinationPackageSaleActivityUserModel>();
        }

        ActivityPeriod activityPeriod = _controller.GetPeriod();

        // While giftPurchaseState is 1 the gift stays uncached, so IsOpen stays false for this
        // activity.
        if (activityPeriod == ActivityPeriod.Started && _userModel.giftPurchaseState == 0)
        {
            this._gift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);
        }
    }

    private bool CheckToAutoPopup(PromotionCheckPoint checkPoint)
    {
        // With IsPreOpen false, CanShow needs IsOpen, which needs a non-null _controller, so
        // _controller is set by the time the last test reads it.
        if (!IsPreOpen
         && this.CanShow
         && checkPoint == PromotionCheckPoint.HomeRefresh
         && QuabeRex.Singleton<GameManager>.Instance.IsActiveMainMapScene()
         && _controller._isNeedAutoShowActivityMainUI)
        {
            // The time and flag are updated only when the panel manager reports the panel shown.
            if (PopupPanelManager.Current.ShowCombination_Package_SaleMainUI(this.Gift, "AutoPop", true))
            {
                // Copying lastRefreshTime means the controller's next IsCrossDay test compares
                // against the time of this popup.
                _userModel.lastAutoShowMainUITime = _userModel.lastRefreshTime;
                _controller._isNeedAutoShowActivityMainUI = false;
                return true;
            }
        }

        return false;
    }

    private void OnActivityPreOpen(ActivityType type)
    {
        if (type == ActivityType.Combination_Package_Sale)
        {
            QuabeRex.EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
        }
    }

    private void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.Combination_Package_Sale)
        {
            // Clearing _gift first makes time left -1, so IsOpen reads false even before its
            // setter runs.
            this._gift = null;
            IsOpen = false;

            QuabeRex.EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
        }
    }

    private void OnPurchaseResult(QuabeRex.PurchaseResult result)
    {
        // Gift is looked up fresh, so this check does not depend on the cache.
        if (Gift == null)
        {
            return;
        }

        // Only code 0 goes on; any other code returns with no change.
        if (result.code != 0)
        {
            return;
        }

        string key = result.iapKey;

        if (key != Gift.iapId)
        {
            return;
        }

        // Only a cached gift is marked bought and tracked; a matching purchase with no cache still
        // closes the offer and raises the event.
        if (_gift != null && key == _gift.iapId)
        {
            if (_userModel != null)
            {
                _userModel.giftPurchaseState = 1;
            }
            
            Tracker.Instance.TrackGotGiftBox(_gift.iapKey, _gift.iapId, QuabeRex.Singleton<ActivityManager>.Instance.GetConfigID(ActivityType.Combination_Package_Sale));

            _gift = null;
        }

        if (this._gift == null)
        {
            IsOpen = false;
        }

        // Example: with _isOpen true and _gift cached, a code 0 result for the gift's iapId sets
        // state 1, clears _gift, flips IsOpen (one event), then raises the event again here.
        QuabeRex.EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
    }
}
