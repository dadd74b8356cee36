/*
 * Singleton promotion adapter for the Valentine sale activity. It gives map buttons and popups the
 * pre-open and open state, time left and gift pay item, and reacts to activity and purchase
 * events. Init must run first: UpdateGift caches the activity controller, user model and
 * unpurchased gift, and event handlers are registered. Without those cached values
 * GetCurrentGiftLeftTime returns -1, so IsOpen stays false. CheckToOpen re-evaluates state on map
 * landing and may auto-show the sale panel. A successful gift purchase marks the sale bought,
 * completes the activity and starts a fresh five-day period on BirdLoginController's model.
 */
using System;
using QuabeRex;
using QuabeRex.Purchase;
using QuabeRex.Utils;
using UnityEngine;

public class PromotionValentine : IPromotion
{
    /// <summary>
    /// Raised on every real change of the open flag, on pre-start, on close and after each purchase
    /// result; ValentineSaleActivityEntry listens to refresh its button.
    /// </summary>
    public const string EVENT_STATE_CHANGED = "PromotionValentine.StateChanged";
    public const string IAP_KEY_GIFT = "com.matchington.mansion.valentinesday999";

    /// <summary>
    /// Created on first access of Instance.
    /// </summary>
    private static PromotionValentine _instance = null;
    private ValentineSaleActivityController _controller;
    private ValentineSaleActivityUserModel _userModel;
    private DiamondPayItem _gift;
    /// <summary>
    /// Once set, purchases seen while _gift is null are no longer tracked; purchases while _gift is
    /// set are tracked regardless.
    /// </summary>
    private bool trackFlag = false;
    /// <summary>
    /// Backing flag only; the public getter also needs positive time left, so IsOpen can read false
    /// while this is true.
    /// </summary>
    private bool _isOpen = false;

    private PromotionValentine() { }

    public static PromotionValentine Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PromotionValentine();
            }
            return _instance;
        }
    }

    public Type MapButtonType
    {
        get { return typeof(ValentineSaleActivityEntry); }
    }

    public Type GiftBoxType
    {
        get { return typeof(ValentineSaleActivityMainUI); }
    }

    public bool IsPreOpen
    {
        get
        {
            if (QuabeRex.Singleton<ActivityManager>.Instance != null)
            {
                ActivityPeriod period = QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.ValentineSale);
                if (period == ActivityPeriod.PreStarted)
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
            return _isOpen && GetCurrentGiftLeftTime() > 0;
        }
        // The event fires only on an actual change, so repeated assignments from CheckToOpen raise
        // nothing.
        private set
        {
            if (_isOpen != value)
            {
                _isOpen = value;
                EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
            }
        }
    }

    public int OpenLevel
    {
        get
        {
            int level = 0;
            // Returns 0 when the activity has no config.
            ActivityConfig config = Singleton<ActivityManager>.Instance.GetConfig(ActivityType.ValentineSale);
            if (config != null)
            {
                level = config.Level;
            }
            return level;
        }
    }

    public bool CanShow
    {
        // Pre-open shows without a cached gift; the open state needs the gift and controller
        // cached, through IsOpen.
        get { return AssetsReady && (IsPreOpen || IsOpen); }
    }

    /// <summary>
    /// Always looked up from config, even after purchase; _gift is the cached copy that exists only
    /// while the sale runs unpurchased.
    /// </summary>
    public DiamondPayItem Gift
    {
        get { return DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT); }
    }

    private bool AssetsReady
    {
        get { return Singleton<ActivityManager>.Instance != null && Singleton<ActivityManager>.Instance.GetIsResReady(ActivityType.ValentineSale);}
    }

    public void Init()
    {
        UpdateGift();
        IsOpen = GetCurrentGiftLeftTime() > 0;
        QuabeRex.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_PRE_START", OnActivityPreOpen);
        QuabeRex.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
        EventManager.RegisterEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent, OnPurchaseResult);
    }

    public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
    {
        if (checkPoint != PromotionCheckPoint.LandInMap)
        {
            return new PromotionCheckResult(false, false);
        }

        // Retries caching when Init found no controller or gift.
        if (_gift == null)
        {
            UpdateGift();
        }

        IsOpen = GetCurrentGiftLeftTime() > 0;
        // Runs after IsOpen is refreshed because CanShow, inside CheckToAutoPopup, reads it.
        bool autoPopupShown = CheckToAutoPopup(checkPoint);
        return new PromotionCheckResult(IsOpen, autoPopupShown);
    }

    public int GetPreOpenLeftTime()
    {
        if (IsPreOpen)
        {
            return (int)QuabeRex.Singleton<ActivityManager>.Instance.GetTimeLeftForDisplay(ActivityType.ValentineSale);
        }

        // -1 signals not in pre-open.
        return -1;
    }

    public int GetCurrentGiftLeftTime()
    {
        // All four values are required. After a purchase clears _gift this returns -1, which makes
        // IsOpen false and lets the entry button and sale panel close.
        if (Singleton<ActivityManager>.Instance != null && _controller != null && _userModel != null && _gift != null)
        {
            var period = Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.ValentineSale);
            if (period == ActivityPeriod.Started)
            {
                return (int)Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.ValentineSale);
            }
        }
        return -1;
    }

    public ValentineSaleActivityController GetController()
    {
        return _controller;
    }

    public ValentineSaleActivityUserModel GetModel()
    {
        return _userModel;
    }

    public DiamondPayItem GetInnerPay()
    {
        return _gift;
    }
    
    private void UpdateGift()
    {
        // Cleared first so every early return leaves no gift cached.
        _gift = null;

        if (Singleton<ActivityManager>.Instance == null)
        {
            return;
        }

        _controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<ValentineSaleActivityController>(ActivityType.ValentineSale, false);
        if (_controller == null)
        {
            return;
        }
        // The user model is fetched only once and then kept, even if the controller is fetched
        // again.
        if(_userModel == null)
        {
           _userModel = _controller.GetUserModel<ValentineSaleActivityUserModel>();
        }
        ActivityPeriod period = _controller.GetPeriod();
        // E.g. period Started with giftPurchaseState NOT_PURCHASED caches the gift; once
        // PURCHASED, _gift stays null.
        if (period == ActivityPeriod.Started && _userModel.giftPurchaseState == (int)ValentineSalePurchaseState.NOT_PURCHASED)
                _gift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);
        
    }

    private bool CheckToAutoPopup(PromotionCheckPoint checkPoint)
    {
        // Conditions short-circuit with the panel show last, so the panel is only attempted once
        // all checks pass; its return value says whether it was shown.
        if (!IsPreOpen && CanShow && checkPoint == PromotionCheckPoint.LandInMap && QuabeRex.Singleton<GameManager>.Instance.IsActiveMainMapScene() && _controller._isNeedAutoShowActivityMainUI
            && PopupPanelManager.Current.ShowValentineSaleMainUI(Gift, "AutoPop",true))
        {
            // Clearing the controller flag limits the auto-show to once until the controller sets
            // it again.
            _userModel.lastAutoShowMainUITime = _userModel.lastRefreshTime;
            _controller._isNeedAutoShowActivityMainUI = false;
            return true;
        }
        return false;
    }

    private void OnActivityPreOpen(ActivityType type)
    {
        if (type == ActivityType.ValentineSale)
        {
            EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
        }
    }

    private void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.ValentineSale)
        {
            _gift = null;
            IsOpen = false;
            EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
        }
    }

    private void OnPurchaseResult(PurchaseResult result)
    {
        // Ignores failed purchases and purchases of other products.
        if (Gift == null)
        {
            return;
        }

        if (result.code != (int)PurchaseResultCode.SUCCESS)
        {
            return;
        }

         string key = result.iapKey;
        if(key!=Gift.iapId)
        {
            return;
        }

        if (Gift != null&& key==Gift.iapId )
        {
            if (_userModel != null)
            {
                _userModel.giftPurchaseState = (int)ValentineSalePurchaseState.PURCHASED;
            }

            // Tracks the gift purchase when the gift is still cached, or once otherwise through
            // trackFlag.
            if (_gift != null)
            {
               Tracker.Instance.TrackGotGiftBox(Gift.iapKey, Gift.iapId,Singleton<ActivityManager>.Instance.GetConfigID(ActivityType.ValentineSale));
            }
            else if (!trackFlag)
            {
              Tracker.Instance.TrackGotGiftBox(Gift.iapKey, Gift.iapId,Singleton<ActivityManager>.Instance.GetConfigID(ActivityType.ValentineSale));
            }
            trackFlag = true;
            
            _gift = null;

            if (_controller != null)
            {
                _controller.SetComplete();
            }
            
            // The bird login model is reset and then restarted at day 1 from the current time.
            BirdLoginController.Instance.GetUserModel().Reset();
            long currentTime = TimeUtil.GetUTCTimestamp(true);
            BirdLoginController.Instance.GetUserModel().firstRecordTime = currentTime;
            BirdLoginController.Instance.GetUserModel().lastRefreshTime = currentTime;
            BirdLoginController.Instance.GetUserModel().openDayRefreshTime = currentTime;
            BirdLoginController.Instance.GetUserModel().openDay = 1;
            DateTime currentDate = TimeUtil.FromUTCTimestamp(currentTime).ToLocalTime();
            var endDate = currentDate.AddDays(5);
            // Duration is the gap between now and five local days later, in seconds: 432000 for
            // 86400-second days.
            BirdLoginController.Instance.GetUserModel().duration = (long) TimeUtil.GetUTCTimestamp(endDate) - (long) TimeUtil.GetUTCTimestamp(currentDate);
            BirdLoginController.Instance.GetUserModel().timeLeft = BirdLoginController.Instance.GetUserModel().duration;
            BirdLoginController.Instance.GetUserModel().purchaseGift = true;
            // Notify bird login listeners of the new day count and state.
            EventManager.ExecuteEvent("BirdLoginController.DayCountChanged");
            EventManager.ExecuteEvent("BirdLoginController.StateChanged");
        }

        // After a successful purchase _gift is null here, so the promotion closes.
        if (_gift == null)
        {
            IsOpen = false;
        }
        EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
    }
}
