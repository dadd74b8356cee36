/*
 * A singleton promotion that connects the Christmas sale activity to the purchase flow for four
 * gift slots, each identified by a fixed IAP key. UpdateGift finds the activity controller and
 * model, copies each slot's purchase flag from the user's record, and caches a DiamondPayItem only
 * for slots still unbought while the activity is started; a null cached slot therefore means
 * bought or not offered. CheckToOpen, called at game start, recomputes IsOpen and may auto-pop the
 * sale panel. OnPurchaseResult marks the bought slot, writes the full bought list back to the
 * user, and closes the promotion once every cached slot is null.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Purchase;
using UnityEngine;

public class PromotionChristmas : IPromotion, MTPurchaseManagerPurchaseListener
{
    #region Constants
    public const string EVENT_STATE_CHANGED = "PromotionChristmas.StateChanged";
    public const string EVENT_PURCHASE_STATE_CHANGED = "PromotionChristmas.PurchaseStateChanged";
    public const string IAP_KEY_FIRST = "com.matchington.mansion.christmasfree";
    public const string IAP_KEY_SECOND = "com.matchington.mansion.christmas499";
    public const string IAP_KEY_THIRD = "com.matchington.mansion.christmas999";
    public const string IAP_KEY_FOURTH = "com.matchington.mansion.christmasfinal";
    #endregion

    #region Singleton
    private static PromotionChristmas _instance = null;

    private PromotionChristmas() { }

    /// <summary>
    /// Creates the single instance on first access; the private constructor leaves this as the only
    /// way to get one.
    /// </summary>
    public static PromotionChristmas Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PromotionChristmas();
            }
            return _instance;
        }
    }
    #endregion

    #region Helper
    /// <summary>
    /// Stays null until UpdateGift finds the activity; while it is null, most methods return early
    /// or report -1 or false.
    /// </summary>
    private ChristmasSaleActivityController _controller;
    private ChristmasSaleActivityUserModel _userModel;
    private DiamondPayItem _firstGift;
    private DiamondPayItem _secondGift;
    private DiamondPayItem _thirdGift;
    private DiamondPayItem _fourthGift;
    /// <summary>
    /// A reused buffer for the auto-popup list, cleared before each fill.
    /// </summary>
    private List<DiamondPayItem> _allItemList = new List<DiamondPayItem>();

    private bool _isOpen;
    #endregion

    #region IPromotion Method
    public Type MapButtonType
    {
        get { return typeof(ChristmasSaleActivityEntry); }
    }

    public Type GiftBoxType
    {
        get { return typeof(ChristmasSaleActivityMainUI); }
    }

    public bool IsOpen
    {
        // Being open needs both the stored flag and a positive time left, so this turns false when
        // time runs out without raising any event.
        get { return (_isOpen && GetGiftLeftTime() > 0); }
        private set
        {
            // The event fires only on a real change, so assigning the same value again stays
            // silent.
            if (_isOpen != value)
            {
                _isOpen = value;
                EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
            }
        }
    }

    public bool CanShow
    {
        get { return AssetsReady && IsOpen; }
    }

    /// <summary>
    /// These four properties read the pay config on every access whatever the purchase state,
    /// unlike the cached slots returned by the GetInner methods.
    /// </summary>
    public DiamondPayItem FirstGift { get { return DiamondPayConfig.Current.GetPayItem(IAP_KEY_FIRST); } }

    public DiamondPayItem SecondGift { get { return DiamondPayConfig.Current.GetPayItem(IAP_KEY_SECOND); } }

    public DiamondPayItem ThirdGift { get { return DiamondPayConfig.Current.GetPayItem(IAP_KEY_THIRD); } }

    public DiamondPayItem FourthGift { get { return DiamondPayConfig.Current.GetPayItem(IAP_KEY_FOURTH); } }

    private bool AssetsReady
    {
        get { return ActivityManager.Instance != null && ActivityManager.Instance.GetIsResReady(ActivityType.Feature_Christmas_Sale); }
    }

    /// <summary>
    /// If the activity manager has no controller yet, UpdateGift leaves everything null and IsOpen
    /// false until CheckToOpen tries again.
    /// </summary>
    public void Init()
    {
        UpdateGift();

        IsOpen = GetGiftLeftTime() > 0;

        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);

        EventManager.RegisterEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent, OnPurchaseResult);
    }

    /// <summary>
    /// Overwrites each model flag with 1 or 0 from the user's record under the config theme id,
    /// using slot names "1" to "4", so the model follows that record rather than local state.
    /// </summary>
    private void UpdateHasGotState()
    {
        if (_controller == null || _userModel == null)
        {
            return;
        }
        int themeId = _controller.GetConfig().Id;
        _userModel.firstGiftPurchaseState = GameManager.Instance.User.HasGotSale(themeId.ToString(), "1") ? 1 : 0;
        _userModel.secondGiftPurchaseState = GameManager.Instance.User.HasGotSale(themeId.ToString(), "2") ? 1 : 0;
        _userModel.thirdGiftPurchaseState = GameManager.Instance.User.HasGotSale(themeId.ToString(), "3") ? 1 : 0;
        _userModel.fourthGiftPurchaseState = GameManager.Instance.User.HasGotSale(themeId.ToString(), "4") ? 1 : 0;
    }


    public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
    {
        // Only the StartGame check point can open the sale or auto-pop it; every other point gets
        // a closed, not-forced result.
        if (checkPoint != PromotionCheckPoint.StartGame)
        {
            return new PromotionCheckResult(false, false);
        }

        // All four slots being null also covers an earlier UpdateGift that found no controller, so
        // the lookup is retried here.
        if (_firstGift == null && _secondGift == null && _thirdGift == null && _fourthGift == null)
        {
            UpdateGift();
        }

        IsOpen = GetGiftLeftTime() > 0;
        bool hasForceOpen = CheckToAutoPopup(checkPoint);

        return new PromotionCheckResult(IsOpen, hasForceOpen);
    }

    /// <summary>
    /// Returns the activity's display time left as an int, or -1 when the manager, controller or
    /// model is missing, when the sale is started but every slot is bought, or when the period is
    /// neither Started nor PreStarted.
    /// </summary>
    public int GetGiftLeftTime()
    {
        if (ActivityManager.Instance == null || _controller == null || _userModel == null)
        {
            return -1;
        }
        if (_controller.GetPeriod() == ActivityPeriod.Started && _firstGift == null && 
            _secondGift == null && _thirdGift == null && _fourthGift == null)
        {
            return -1;
        }
        if (_controller.GetPeriod() == ActivityPeriod.Started ||
            _controller.GetPeriod() == ActivityPeriod.PreStarted)
        {
            return (int)ActivityManager.Instance.GetTimeLeftForDisplay(ActivityType.Feature_Christmas_Sale);
        }
        return -1;
    }

    public bool IsPreStarted()
    {
        if (_controller == null )
        {
            return false;
        }

        return _controller.GetPeriod() == ActivityPeriod.PreStarted;
    }

    #endregion IPromotion Methods

    public ChristmasSaleActivityController GetController()
    {
        return _controller;
    }

    public ChristmasSaleActivityUserModel GetModel()
    {
        return _userModel;
    }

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
    #region PurchaseListener
    public void OnPurchaseStarted(string key)
    {
    }

    public void OnPurchaseFinished(string key, MTPurchaseResult result)
    {
    }
    #endregion
    private void UpdateGift()
    {
        _firstGift = null;
        _secondGift = null;
        _thirdGift = null;
        _fourthGift = null;
        if (ActivityManager.Instance == null)
        {
            return;
        }
        // The controller is fetched again on every call, but the model is taken only the first
        // time and kept after that.
        _controller = ActivityManager.Instance.GetController<ChristmasSaleActivityController>(ActivityType.Feature_Christmas_Sale, false);
        if (_controller == null)
        {
            return;
        }
        if (_userModel==null)
        {
            _userModel = _controller.GetUserModel<ChristmasSaleActivityUserModel>();
        }
        UpdateHasGotState();

        // Outside the Started period, all four slots stay null even when unbought.
        ActivityPeriod period = _controller.GetPeriod();
        if (period == ActivityPeriod.Started)
        {
            if (_userModel.firstGiftPurchaseState == 0)
            {
                _firstGift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_FIRST);
            }
            if (_userModel.secondGiftPurchaseState == 0)
            {
                _secondGift =  DiamondPayConfig.Current.GetPayItem(IAP_KEY_SECOND);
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

    private bool CheckToAutoPopup(PromotionCheckPoint checkPoint)
    {
        // All of these must hold, including the flag that ChristmasSaleActivityController.Refresh
        // raises on a new day.
        if (CanShow && checkPoint == PromotionCheckPoint.StartGame
            && GameManager.Instance.IsActiveMainMapScene()
            && _controller.GetPeriod() == ActivityPeriod.Started 
            && _controller._isNeedAutoShowActivityMainUI)
        {
            _allItemList.Clear();
            // Adds each of the first three slots that is still unbought, then the fourth slot.
            if (_userModel.firstGiftPurchaseState==0)
            {
                _allItemList.Add(_firstGift);
            }
            if (_userModel.secondGiftPurchaseState == 0)
            {
                _allItemList.Add(_secondGift);
            }
            if (_userModel.thirdGiftPurchaseState == 0)
            {
                _allItemList.Add(_thirdGift);
            }
                _allItemList.Add(_fourthGift);

            if (PopupPanelManager.Current.ShowChristmasSaleMainUI(_allItemList,0,true))
            {
                // Recording the refresh time as the last auto-show time and clearing the flag
                // keeps Refresh from raising it again until a refresh on a later day.
                _userModel.lastAutoShowMainUITime = _userModel.lastRefreshTime;

                _controller._isNeedAutoShowActivityMainUI = false;
                return true;
            }
        }

        return false;
    }

    private void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.Feature_Christmas_Sale)
        {
            EventManager.ExecuteEvent(EVENT_STATE_CHANGED);

            //补偿发放  强行弹出封包
            if (_userModel != null && _controller != null)
            {
                // Only when slots 1 to 3 are bought and slot 4 is not, the fourth item is
                // requested through PurchaseItem with MTPurchaseResult.Succ passed in and this
                // instance as listener.
                if (_userModel.firstGiftPurchaseState != 0 && _userModel.secondGiftPurchaseState != 0 && _userModel.thirdGiftPurchaseState != 0 && _userModel.fourthGiftPurchaseState == 0)
                {
                    IAPItem fourthIap = IAPConfig.Current.GetIAPItemByKey(PromotionChristmas.Instance.FourthGift.iapKey);
                    MTPurchaseManager.Instance.PurchaseItem(fourthIap.iapID, PaySourceVia.ChristmasSaleBox.ToString(), this, MTPurchaseResult.Succ);
                }
            }
        }
    }

    private void OnPurchaseResult(PurchaseResult result)
    {
        // Results with a nonzero code are ignored.
        if (result.code != 0)
        {
            return;
        }
        string iapKey = result.iapKey;
        // The result's iapKey is matched against each slot's iapId from the pay config; anything
        // else does not belong to this promotion.
        if (iapKey != FirstGift.iapId && iapKey != SecondGift.iapId && iapKey != ThirdGift.iapId && iapKey != FourthGift.iapId)
        {
            return;
        }
        int updateNumber = 0;
        // A slot is updated only while its cached item is still present; updateNumber ends as the
        // last matching slot, or 0 when none matched.
        if (_firstGift != null && iapKey == _firstGift.iapId)
        {
            updateNumber = 1;
            if (_userModel!=null)
            {
                _userModel.firstGiftPurchaseState = 1;
            }
            _firstGift = null;
        }
        if (_secondGift != null && iapKey == _secondGift.iapId)
        {
            updateNumber = 2;
            if (_userModel != null)
            {
                _userModel.secondGiftPurchaseState = 1;
            }
            _secondGift = null;
        }
        if (_thirdGift != null && iapKey == _thirdGift.iapId)
        {
            updateNumber = 3;
            if (_userModel != null)
            {
                _userModel.thirdGiftPurchaseState = 1;
            }
            _thirdGift = null;
        }
        if (_fourthGift != null && iapKey == _fourthGift.iapId)
        {
            updateNumber = 4;
            if (_userModel != null)
            {
                _userModel.fourthGiftPurchaseState = 1;
            }
            _fourthGift = null;
        }

        // Rebuilds the list of every bought slot, not just this one: with slots 1 and 3 bought,
        // purchaseList is ["1","3"] and purchaseNumber is 2.
        int purchaseNumber = 0;
        List<string> purchaseList = new List<string>();
        if (_userModel != null)
        {
            if (_userModel.firstGiftPurchaseState != 0)
            {
                purchaseNumber++;
                purchaseList.Add("1");
            }
            if (_userModel.secondGiftPurchaseState != 0)
            {
                purchaseNumber++;
                purchaseList.Add("2");

            }
            if (_userModel.thirdGiftPurchaseState != 0)
            {
                purchaseNumber++;
                purchaseList.Add("3");
            }
            if (_userModel.fourthGiftPurchaseState != 0)
            {
                purchaseNumber++;
                purchaseList.Add("4");
            }
        }

        // Writes the whole bought list under the config theme id, the same keys UpdateHasGotState
        // reads.
        GameManager.Instance.User.UpdateHasGotSale(_controller.GetConfig().Id.ToString(), purchaseList);

        Tracker.Instance.TrackChristmasSaleGift(updateNumber.ToString(), purchaseNumber, GetGiftLeftTime().ToString());

        // With every cached slot null the promotion closes, which fires EVENT_STATE_CHANGED
        // through the setter once before the explicit fire below.
        if (_firstGift == null && _secondGift == null && _thirdGift == null && _fourthGift == null)
        {
            IsOpen = false;
        }
        EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
        EventManager.ExecuteEvent(EVENT_PURCHASE_STATE_CHANGED);
    }

}
