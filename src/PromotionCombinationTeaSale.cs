/*
 * Works like the other combination sale promotions for the tea sale, except that CheckToOpen does
 * its work at every check point but LevelWin. UpdateGift looks up the controller and model and
 * fills _gift only when the period is Started and giftPurchaseState is 0, and time left, IsOpen
 * and CanShow follow from that cache. The automatic popup still fires only at HomeRefresh on the
 * main map with the controller's flag raised. Init must run first; its handlers for pre-start,
 * close and purchase result raise EVENT_STATE_CHANGED.
 */
using System;

/// <summary>
/// Single shared instance linking the Combination_Tea_Sale activity to the promotion system. The
/// pay item is cached in _gift only while the activity has Started and the tea bundle is unbought.
/// Its OpenLevel is in PromotionCombinationTeaSale.OpenLevel.cs.
/// </summary>
public partial class PromotionCombinationTeaSale : IPromotion
{
    /// <summary>
    /// Fires on an IsOpen change, on pre-start, on close, and after every matching successful
    /// purchase.
    /// </summary>
    public const string EVENT_STATE_CHANGED = "PromotionCombinationTeaSale.StateChanged";

    private static PromotionCombinationTeaSale _instance = null;

    private CombinationTeaSaleActivityController _controller;
    private CombinationTeaSaleActivityUserModel _userModel;

    /// <summary>
    /// Filled by UpdateGift while the sale is Started and unbought; emptied on purchase or close.
    /// </summary>
    private DiamondPayItem _gift;
    
    /// <summary>
    /// Backing flag; the IsOpen getter also needs positive time left.
    /// </summary>
    private bool _isOpen = false;

    /// <summary>
    /// Empty until UpdateGift has set the controller.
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

    private PromotionCombinationTeaSale()
    {
        
    }

    public static PromotionCombinationTeaSale Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PromotionCombinationTeaSale();
            }
            return _instance;
        }
    }

    public Type MapButtonType
    {
       get { return typeof(CombinationTeaSaleEntry); }
    }

    public Type GiftBoxType
    {
       get { return typeof(CombinationTeaSaleActivityMainUI); }
    }

    public bool IsPreOpen
    {
        get
        {
            if (QuabeRex.Singleton<ActivityManager>.Instance != null)
            {
                ActivityPeriod activityPeriod = QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Combination_Tea_Sale);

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
            // Reads false once _gift is cleared, because time left falls to -1.
            return _isOpen && GetCurrentGiftLeftTime() > 0;
        }
        private set
        {
            // EVENT_STATE_CHANGED fires only when the value actually changes.
            if (_isOpen != value)
            {
                _isOpen = value;

                QuabeRex.EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
            }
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
            // Queried from DiamondPayConfig on each read, not tied to the period or purchase
            // state.
            return DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);
        }
    }

    private bool AssetsReady
    {
        get
        {
            return QuabeRex.Singleton<ActivityManager>.Instance != null
                && QuabeRex.Singleton<ActivityManager>.Instance.GetIsResReady(ActivityType.Combination_Tea_Sale);
        }
    }

    public void Init()
    {
        // Run before IsOpen is computed, since there is no time left without a cached gift.
        UpdateGift();

        IsOpen = GetCurrentGiftLeftTime() > 0;

        QuabeRex.EventManager.RegisterEvent<ActivityType>(ActivityManager.EVT_ACTIVITY_PRE_START, OnActivityPreOpen);
        QuabeRex.EventManager.RegisterEvent<ActivityType>(ActivityManager.EVT_ACTIVITY_CLOSE, OnActivityClosed);
        QuabeRex.EventManager.RegisterEvent<QuabeRex.PurchaseResult>(QuabeRex.MTPurchaseBillingHelper.PurchaseResultEvent, OnPurchaseResult);
    }

    /// <summary>
    /// 检测今日是否有符合条件的促销项，及是否需要弹出。
    /// </summary>
    public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
    {
        switch (checkPoint)
        {
            // LevelWin always reports closed with no popup; every other check point takes the
            // default branch.
            case PromotionCheckPoint.LevelWin:
            {
                return new PromotionCheckResult(false, false);
            }
            default:
            {
                // UpdateGift reruns only when the cache is empty, so a purchase or close causes a
                // fresh lookup next time.
                if (_gift == null)
                {
                    UpdateGift();
                }

                IsOpen = GetCurrentGiftLeftTime() > 0;
                // Any check point reaches here, but CheckToAutoPopup itself only fires at
                // HomeRefresh.
                bool isAutoPopup = CheckToAutoPopup(checkPoint);

                return new PromotionCheckResult(IsOpen, isAutoPopup);
            }
        }
    }

    public int GetPreOpenLeftTime()
    {
        // Returns -1 unless the period is PreStarted.
        if (IsPreOpen && QuabeRex.Singleton<ActivityManager>.Instance != null)
        {
            return (int)QuabeRex.Singleton<ActivityManager>.Instance.GetTimeLeftForDisplay(ActivityType.Combination_Tea_Sale);
        }

        return -1;
    }

    public int GetCurrentGiftLeftTime()
    {
        // -1 unless everything is loaded, a gift is cached and the period is Started; otherwise
        // the manager's time left as an int.
        if (QuabeRex.Singleton<ActivityManager>.Instance != null
         && _controller != null
         && _userModel != null
         && _gift != null)
        {
            ActivityPeriod activityPeriod = QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Combination_Tea_Sale);

            if (activityPeriod == ActivityPeriod.Started)
            {
                return (int)QuabeRex.Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.Combination_Tea_Sale);
            }
        }

        return -1;
    }

    public CombinationTeaSaleActivityController GetController()
    {
        return _controller;
    }

    public CombinationTeaSaleActivityUserModel GetModel()
    {
        return _userModel;
    }

    public DiamondPayItem GetInnerPay()
    {
        return _gift;
    }

    private void UpdateGift ()
    {
        // Emptied first so the early returns leave no stale gift.
        this._gift = null;

        if (QuabeRex.Singleton<ActivityManager>.Instance == null)
        {
            return;
        }

        _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<CombinationTeaSaleActivityController>(ActivityType.Combination_Tea_Sale);

        if (_controller == null)
        {
            return;
        }

        // The model from the first lookup is kept.
        if (_userModel == null)
        {
            _userModel = _controller.GetUserModel<CombinationTeaSaleActivityUserModel>();
        }

        ActivityPeriod activityPeriod = _controller.GetPeriod();

        // Once giftPurchaseState is 1 the gift is never cached again, so IsOpen stays false.
        if (activityPeriod == ActivityPeriod.Started && _userModel.giftPurchaseState == 0)
        {
            this._gift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);
        }
    }

    private bool CheckToAutoPopup(PromotionCheckPoint checkPoint)
    {
        // With IsPreOpen false, CanShow requires IsOpen, which requires _controller, so the last
        // test reads a non-null _controller.
        if (!IsPreOpen
         && this.CanShow
         && checkPoint == PromotionCheckPoint.HomeRefresh
         && QuabeRex.Singleton<GameManager>.Instance.IsActiveMainMapScene()
         && _controller._isNeedAutoShowActivityMainUI)
        {
            // The flag and time are touched only if the panel manager reports the panel shown.
            if (PopupPanelManager.Current.ShowCombination_Tea_SaleMainUI(this.Gift, "AutoPop", true))
            {
                // The controller's next IsCrossDay test then compares against the time of this
                // popup.
                _userModel.lastAutoShowMainUITime = _userModel.lastRefreshTime;
                _controller._isNeedAutoShowActivityMainUI = false;
                return true; 
            }
        }

        return false;
    }

    private void OnActivityPreOpen(ActivityType type)
    {
        if (type == ActivityType.Combination_Tea_Sale)
        {
            QuabeRex.EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
        }
    }

    private void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.Combination_Tea_Sale)
        {
            // With _gift null, time left is -1, so IsOpen is false even before its setter runs.
            this._gift = null;
            IsOpen = false;

            QuabeRex.EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
        }
    }

    private void OnPurchaseResult(QuabeRex.PurchaseResult result)
    {
        // Uses the fresh lookup rather than the cache.
        if (Gift == null)
        {
            return;
        }

        // Any code other than RESULT_BILLING_OK returns with no change.
        if (result.code != QuabeRex.PurchaseResult.RESULT_BILLING_OK)
        {
            return;
        }

        string key = result.iapKey;

        if (key != Gift.iapId)
        {
            return;
        }

        // A cached gift is marked bought and tracked; with no cache, a matching result still
        // closes the offer.
        if (_gift != null && key == _gift.iapId)
        {
            if (_userModel != null)
            {
                _userModel.giftPurchaseState = 1;
            }
            
            Tracker.Instance.TrackGotGiftBox(_gift.iapKey, _gift.iapId, QuabeRex.Singleton<ActivityManager>.Instance.GetConfigID(ActivityType.Combination_Tea_Sale));

            _gift = null;
        }

        if (this._gift == null)
        {
            IsOpen = false;
        }

        // Example: with a cached gift and IsOpen true, a billing-OK result for its iapId stores
        // state 1, clears _gift, flips IsOpen (first event) and raises the event again here.
        QuabeRex.EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
    }
}
