/*
 * Runs a four-tier sale promotion as a singleton created on first use. Init takes the activity
 * controller and user model from ActivityManager, caches the pay items still for sale and
 * subscribes to purchase-record, activity-close and purchase-result events. CheckToOpen, called at
 * a promotion check point, refreshes that cache and the open flag and may auto-show the sale
 * panel. The cached _firstGift.._fourthGift fields act as the "still for sale" set: UpdateGift
 * fills only tiers whose user-model state is 0, and OnPurchaseResult nulls each tier as it is
 * bought. Changes are broadcast through EVENT_STATE_CHANGED and EVENT_PURCHASE_STATE_CHANGED.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Purchase;
using QuabeRex.Utils;

public class PromotionThanksGiving : IPromotion, MTPurchaseManagerPurchaseListener
{
    /// <summary>
    /// ThanksGivingSaleActivityEntry listens for EVENT_STATE_CHANGED to show or hide its map
    /// button.
    /// </summary>
    public const string EVENT_STATE_CHANGED = "PromotionThanksGiving.StateChanged";
    public const string EVENT_PURCHASE_STATE_CHANGED = "PromotionThanksGiving.PurchaseStateChanged";

    /// <summary>
    /// Product keys of the four tiers, looked up in DiamondPayConfig. Their order matches the user
    /// model's first..fourth purchase states.
    /// </summary>
    public const string IAP_KEY_FIRST = "com.matchington.mansion.thanksgivingfree";
    public const string IAP_KEY_SECOND = "com.matchington.mansion.thanksgiving399";
    public const string IAP_KEY_THIRD = "com.matchington.mansion.thanksgiving999";
    public const string IAP_KEY_FOURTH = "com.matchington.mansion.thanksgivingfinal";

    private static PromotionThanksGiving _instance = null;

    public static PromotionThanksGiving Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PromotionThanksGiving();
            }

            return _instance;
        }
    }

    private PromotionThanksGiving()
    {
    }

    public System.Type MapButtonType
    {
        get { return typeof (ThanksGivingSaleActivityEntry); }
    }

    public Type GiftBoxType
    {
        get { return typeof (ThanksGivingSaleActivityMainUI); }
    }

    private ThanksGivingSaleActivityController _controller;
    private ThanksGivingSaleActivityUserModel _userModel;
    /// <summary>
    /// Cached pay items for tiers not yet bought, filled only in the Started period. Null means
    /// bought, not loaded or not running, and GetGiftLeftTime treats all four null as nothing left
    /// to sell.
    /// </summary>
    private DiamondPayItem _firstGift;
    private DiamondPayItem _secondGift;
    private DiamondPayItem _thirdGift;
    private DiamondPayItem _fourthGift;
    private bool _isOpen = false;

    /// <summary>
    /// A read also checks live time, so the property turns false when time runs out even without a
    /// setter call. The setter raises EVENT_STATE_CHANGED only when the stored flag really changes.
    /// </summary>
    public bool IsOpen
    {
        get { return _isOpen && GetGiftLeftTime() > 0; }
        private set
        {
            if (_isOpen != value)
            {
                _isOpen = value;
                EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
            }
        }
    }

    public bool CanShow
    {
        get
        {
            return AssetsReady && IsOpen;
        }
    }

    private List<DiamondPayItem> _allItemList = new List<DiamondPayItem>();

    /// <summary>
    /// These read the config item on every call whatever the purchase state, so unlike the cached
    /// fields they do not turn null when a tier is bought.
    /// </summary>
    public DiamondPayItem FirstGift
    {
        get { return DiamondPayConfig.Current.GetPayItem(IAP_KEY_FIRST); }
    }

    public DiamondPayItem SecondGift
    {
        get { return DiamondPayConfig.Current.GetPayItem(IAP_KEY_SECOND); }
    }

    public DiamondPayItem ThirdGift
    {
        get { return DiamondPayConfig.Current.GetPayItem(IAP_KEY_THIRD); }
    }

    public DiamondPayItem FourthGift
    {
        get { return DiamondPayConfig.Current.GetPayItem(IAP_KEY_FOURTH); }
    }

    private bool AssetsReady
    {
        get
        {
            return ActivityManager.Instance != null &&
                   ActivityManager.Instance.GetIsResReady(ActivityType.Feature_Thanksgiving_Sale);
        }
    }

    /// <summary>
    /// The order matters. CheckFirstState syncs the first tier's state from the purchase record
    /// before UpdateGift reads the states to pick which tiers to cache, and only then can IsOpen
    /// get a time left.
    /// </summary>
    public void Init()
    {
        
        CheckFirstState();
        UpdateGift();
        IsOpen = GetGiftLeftTime() > 0;
        QuabeRex.EventManager.RegisterEvent(PurchaseRecord.PurchaseRecordUpdateEvent,
            CheckFirstState);
        QuabeRex.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);

        EventManager.RegisterEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent,
            OnPurchaseResult);
    }

    public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
    {

        if (checkPoint != PromotionCheckPoint.MainMapShop)
            return new PromotionCheckResult(false, false);

        // Retries loading when nothing is cached, for instance when Init ran before the activity
        // controller existed.
        if (_firstGift == null && _secondGift == null && _thirdGift == null && _fourthGift == null)
        {
            UpdateGift();
        }

        IsOpen = GetGiftLeftTime() > 0;

        bool needAutoPopup = CheckToAutoPopup(checkPoint);
        return new PromotionCheckResult(IsOpen, needAutoPopup);
    }

    /// <summary>
    /// Returns the activity's time left cast to int. It returns -1 when the manager, controller or
    /// model is missing, when no tier is cached, or when the period is not Started, and callers
    /// treat any value of 0 or less as closed.
    /// </summary>
    public int GetGiftLeftTime()
    {
        if (ActivityManager.Instance == null || _controller == null || _userModel == null)
        {
            return -1;
        }

        if (_firstGift == null && _secondGift == null && _thirdGift == null && _fourthGift == null)
        {
            return -1;
        }

        if (_controller.GetPeriod() == ActivityPeriod.Started)
        {
            return (int) ActivityManager.Instance.GetTimeLeft(ActivityType.Feature_Thanksgiving_Sale);
        }

        return -1;
    }

    public ThanksGivingSaleActivityController GetController()
    {
        return _controller;
    }

    public ThanksGivingSaleActivityUserModel GetModel()
    {
        return _userModel;
    }

    /// <summary>
    /// These return null for tiers already bought, unlike FirstGift..FourthGift.
    /// </summary>
    public DiamondPayItem GetInnerFirstPay()
    {
        return _firstGift;
    }

    public DiamondPayItem GetInnerSecondPay()
    {
        return _secondGift;
    }

    public DiamondPayItem GetInnerThirdPay()
    {
        return _thirdGift;
    }

    public DiamondPayItem GetInnerFourthPay()
    {
        return _fourthGift;
    }
    
    public void OnPurchaseStarted(string key)
    {
    }

    public void OnPurchaseFinished(string key, MTPurchaseResult result)
    {
    }

    /// <summary>
    /// Gets the controller again, and the user model if none is held yet. It then sets
    /// firstGiftPurchaseState from the user's purchase record; the other three states change only
    /// through OnPurchaseResult. This also runs on each PurchaseRecordUpdateEvent.
    /// </summary>
    private void CheckFirstState()
    {
        if (ActivityManager.Instance == null)
            return;
        _controller =
            QuabeRex.Singleton<ActivityManager>.Instance.GetController<ThanksGivingSaleActivityController>(
                ActivityType.Feature_Thanksgiving_Sale, false);
        if (_controller == null)
            return;
        if (_userModel == null)
            _userModel = _controller.GetUserModel<ThanksGivingSaleActivityUserModel>();
        bool hasPurchasedFirstGift = 
            GameManager.Instance.User.HasPurchasedIAPKey(FirstGift.iapKey);
        if (hasPurchasedFirstGift)
        {
            _userModel.firstGiftPurchaseState = 1;
        }
        else
        {
            _userModel.firstGiftPurchaseState = 0;
        }
    }

    private void UpdateGift()
    {
        // Clearing first means a missing manager or controller, or a period other than Started,
        // leaves all four null, which reads as closed.
        _firstGift = null;
        _secondGift = null;
        _thirdGift = null;
        _fourthGift = null;
        if (ActivityManager.Instance == null)
            return;
        _controller = ActivityManager.Instance.GetController<ThanksGivingSaleActivityController>(ActivityType.Feature_Thanksgiving_Sale, false);
        if (_controller == null)
            return;
        if (_userModel == null)
            _userModel = _controller.GetUserModel<ThanksGivingSaleActivityUserModel>();
        
        ActivityPeriod period = _controller.GetPeriod();
        if (period == ActivityPeriod.Started)
        {
            // Example: states (1,0,0,0) cache the second, third and fourth items only.
            if (_userModel.firstGiftPurchaseState == 0)
            {
                _firstGift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_FIRST);
            }
            if (_userModel.secondGiftPurchaseState == 0)
            {
                _secondGift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_SECOND);
            }
            if (_userModel.thirdGiftPurchaseState == 0)
            {
                _thirdGift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_THIRD);
            }
            if (_userModel.fourthGiftPurchaseState == 0)
            {
                _fourthGift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_FOURTH);
            }
        }
    }

    /// <summary>
    /// Needs CanShow, the main map scene active and the controller's _isNeedAutoShowActivityMainUI
    /// flag.
    /// </summary>
    private bool CheckToAutoPopup(PromotionCheckPoint checkPoint)
    {
        if (CanShow && checkPoint == PromotionCheckPoint.MainMapShop &&
            QuabeRex.Singleton<GameManager>.Instance.IsActiveMainMapScene() && _controller._isNeedAutoShowActivityMainUI)
        {
            // The list holds the earlier tiers not yet bought plus the fourth tier, which is added
            // whatever its state. Example: states (1,1,0,0) give [third, fourth].
            _allItemList.Clear();
            if(_userModel.firstGiftPurchaseState == 0)
                _allItemList.Add(_firstGift);
            if(_userModel.secondGiftPurchaseState == 0)
                _allItemList.Add(_secondGift);
            if(_userModel.thirdGiftPurchaseState == 0)
                _allItemList.Add(_thirdGift);
            _allItemList.Add(_fourthGift);
            // The flag is cleared and the auto-show time recorded only when the panel manager
            // accepts the show, so a refused show is tried again at the next check.
            if (PopupPanelManager.Current.ShowThanksGivingSaleMainUI(_allItemList,0,true))
            {
                _userModel.lastAutoShowMainUITime = _userModel.lastRefreshTime;
                _controller._isNeedAutoShowActivityMainUI = false;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// When this sale's activity closes, listeners are told to re-check state. If the first three
    /// tiers are marked bought and the fourth is not, a purchase of the fourth tier's IAP item is
    /// requested with MTPurchaseResult.Succ and this object as listener.
    /// </summary>
    private void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.Feature_Thanksgiving_Sale)
        {
            QuabeRex.EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
            if (_userModel != null && _controller != null)
            {
                if (_userModel.firstGiftPurchaseState != 0 &&
                    _userModel.secondGiftPurchaseState != 0 &&
                    _userModel.thirdGiftPurchaseState != 0 &&
                    _userModel.fourthGiftPurchaseState == 0)
                {
                    IAPItem item = IAPConfig.Current.GetIAPItemByKey(FourthGift.iapKey);
                    MTPurchaseManager.Instance.PurchaseItem(item.iapID, PaySourceVia.ThanksGivingSaleBox.ToString(), this,
                        MTPurchaseResult.Succ);
                }
            }
        }
    }
    
    private void OnPurchaseResult(PurchaseResult result)
    {
        // Skips the result when any tier is missing from the config or the result code is
        // non-zero.
        if (FirstGift == null || SecondGift == null || ThirdGift == null || FourthGift == null)
            return;

        if (result.code != 0)
            return;

        string iapKey = result.iapKey;
        if (iapKey != FirstGift.iapId && iapKey != SecondGift.iapId &&
            iapKey != ThirdGift.iapId && iapKey != FourthGift.iapId)
            return;

        // giftIndex is 1..4 for the tier just bought. It stays 0 when the key matches a tier that
        // is no longer cached.
        int giftIndex = 0;
        if (_firstGift != null && iapKey == _firstGift.iapId)
        {
            giftIndex = 1;
            if (_userModel != null)
            {
                _userModel.firstGiftPurchaseState = 1;
            }

            _firstGift = null;
        }

        if (_secondGift != null && iapKey == _secondGift.iapId)
        {
            giftIndex = 2;
            if (_userModel != null)
            {
                _userModel.secondGiftPurchaseState = 1;
            }

            _secondGift = null;
        }

        if (_thirdGift != null && iapKey == _thirdGift.iapId)
        {
            giftIndex = 3;
            if (_userModel != null)
            {
                _userModel.thirdGiftPurchaseState = 1;
            }

            _thirdGift = null;
        }
        
        if (_fourthGift != null && iapKey == _fourthGift.iapId)
        {
            giftIndex = 4;
            if (_userModel != null)
            {
                _userModel.fourthGiftPurchaseState = 1;
            }
            _fourthGift = null;
        }

        // Counts every tier marked bought, earlier purchases included. Example: first and third
        // already bought, then the second arrives, giving giftIndex 2 and count 3.
        int purchasedGiftCount = 0;
        if (_userModel != null)
        {
            if (_userModel.firstGiftPurchaseState != 0)
            {
                purchasedGiftCount++;
            }
            if (_userModel.secondGiftPurchaseState != 0)
            {
                purchasedGiftCount++;
            }
            if (_userModel.thirdGiftPurchaseState != 0)
            {
                purchasedGiftCount++;
            }
            if (_userModel.fourthGiftPurchaseState != 0)
            {
                purchasedGiftCount++;
            }
        }

        // Track
        Tracker.Instance.Track("ThanksgivingGift", new[]
        {
            giftIndex.ToString(),
            purchasedGiftCount.ToString(),
            PromotionThanksGiving.Instance.GetGiftLeftTime().ToString()
        });

        // Closes only once every tier has left the cache. The setter raises EVENT_STATE_CHANGED if
        // the flag flips, and the line below raises it again in any case.
        if (_firstGift == null && _secondGift == null && _thirdGift == null && _fourthGift == null)
        {
            IsOpen = false;
        }

        EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
        EventManager.ExecuteEvent(EVENT_PURCHASE_STATE_CHANGED);
    }
}
