/*
 * Tracks a feature sale promotion tied to an activity. It decides which pay item is the current
 * gift, whether the promotion is open, and when to auto-pop the gift box. Progress is kept in
 * PlayerPrefs under three keys: the activity id last seen, the last auto-popup stamp and a
 * purchase count. A different activity id clears all three. Changes to the open flag raise
 * EVENT_STATE_CHANGED with the new value, which the map entry listens for.
 */
using QuabeRex;
using QuabeRex.Purchase;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class PromotionFeature : IPromotion
{
    public const string EVENT_STATE_CHANGED = "PromotionFeature.StateChanged";

    public const string IAP_KEY_GIFT = "com.matchington.mansion.summerprojectsale499";

    const string DATA_KEY_LAST_ACTIVITY_ID = "PromotionFeature.LastActivityId";
    const string DATA_KEY_LAST_AUTO_POPUP_DATE = "PromotionFeature.LastAutoPopupDate";
    const string DATA_KEY_PURCHASE_STATE = "PromotionFeature.PurchaseState";

    /// <summary>
    /// Created lazily on the first Instance access. The private constructor keeps other code from
    /// making another.
    /// </summary>
    static PromotionFeature _instance;

    const bool PROMOTION_ENABLED = false;

    DiamondPayItem _currentGift;
    bool _isOpen;

    PromotionFeature()
    {
    }

    public static PromotionFeature Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PromotionFeature();
            }
            return _instance;
        }
    }

    public Type MapButtonType
    {
        get { return typeof(FeatureGiftEntry); }
    }

    public Type GiftBoxType
    {
        get { return typeof(CoinSaleFeatureGiftBoxPop); }
    }

    /// <summary>
    /// The getter needs the stored flag and positive time left, which in turn needs a current gift.
    /// The setter raises the event only when the value actually changes.
    /// </summary>
    public bool IsOpen
    {
        get { return _isOpen && GetCurrentGiftLeftTime() > 0; }
        private set
        {
            if (_isOpen != value)
            {
                _isOpen = value;
                EventManager.ExecuteEvent(EVENT_STATE_CHANGED, _isOpen);
            }
        }
    }

    public bool CanShow
    {
        get { return IsOpen && AssetsReady; }
    }

    bool AssetsReady
    {
        get { return Singleton<ActivityManager>.Instance != null && Singleton<ActivityManager>.Instance.GetIsResReady(ActivityType.Apple_Feature_0801); }
    }

    public DiamondPayItem CurrentGift
    {
        get { return _currentGift; }
    }

    public void Init()
    {
    }

    public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
    {
        return new PromotionCheckResult(false, false);
    }

    /// <summary>
    /// Returns the activity's seconds left, cast to int. It returns -1 when there is no current
    /// gift or activity manager, the activity has not started, or the saved activity id differs
    /// from the live one.
    /// </summary>
    public int GetCurrentGiftLeftTime()
    {
        if (CurrentGift != null && Singleton<ActivityManager>.Instance != null)
        {
            var activityPeriod = Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Apple_Feature_0801);
            if (activityPeriod == ActivityPeriod.Started)
            {
                int lastActivityId = PlayerPrefs.GetInt(DATA_KEY_LAST_ACTIVITY_ID, 0);
                int activityId = Singleton<ActivityManager>.Instance.GetController<IOSFeaturePromotionController>(ActivityType.Apple_Feature_0801).GetConfig().Id;
                if (lastActivityId == activityId)
                {
                    return (int)Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.Apple_Feature_0801);
                }
            }
        }
        return -1;
    }

    public void Reset()
    {
        PlayerPrefs.DeleteKey(DATA_KEY_LAST_ACTIVITY_ID);
        PlayerPrefs.DeleteKey(DATA_KEY_LAST_AUTO_POPUP_DATE);
        PlayerPrefs.DeleteKey(DATA_KEY_PURCHASE_STATE);
        PlayerPrefs.Save();

        _currentGift = null;
        IsOpen = false;
    }

    /// <summary>
    /// Clears the gift and derives it again. If the activity id has changed and init is true, it
    /// returns with no gift and leaves the id unsaved. Otherwise, a previous non-zero id wipes
    /// progress through Reset, and then the new id is saved. The gift is offered only while the
    /// purchase count is 0.
    /// </summary>
    void UpdateCurrentGift(bool init)
    {
        _currentGift = null;

        if (Singleton<ActivityManager>.Instance == null)
        {
            return;
        }

        var activityPeriod = Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.Apple_Feature_0801);
        if (activityPeriod == ActivityPeriod.Started)
        {
            int lastActivityId = PlayerPrefs.GetInt(DATA_KEY_LAST_ACTIVITY_ID, 0);
            int activityId = Singleton<ActivityManager>.Instance.GetController<IOSFeaturePromotionController>(ActivityType.Apple_Feature_0801).GetConfig().Id;
            if (lastActivityId != activityId)
            {
                if (init)
                {
                    return;
                }
                if (lastActivityId != 0)
                {
                    Reset();
                }
                PlayerPrefs.SetInt(DATA_KEY_LAST_ACTIVITY_ID, activityId);
                PlayerPrefs.Save();
            }

            int purchaseState = PlayerPrefs.GetInt(DATA_KEY_PURCHASE_STATE, 0);
            if (purchaseState == 0)
            {
                _currentGift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);
            }
        }
    }

    /// <summary>
    /// The stamp joins the gift's icon with today's UTC short date, so each gift can auto-pop once
    /// per day. The player's highest level must be at least 18. The stamp is saved only when the
    /// popup manager reports that the box was shown.
    /// </summary>
    bool CheckToAutoPopup(PromotionCheckPoint checkPoint)
    {
        if (CanShow && checkPoint == PromotionCheckPoint.AutoPop)
        {
            string lastAutoPopupDate = PlayerPrefs.GetString(DATA_KEY_LAST_AUTO_POPUP_DATE, string.Empty);
            string fullAutoPopupDate = CurrentGift.icon + DateTime.UtcNow.ToShortDateString();
            if (lastAutoPopupDate != fullAutoPopupDate)
            {
                var user = Singleton<GameManager>.Instance.User;
                if (user != null && user.CurrMaxLevel >= 18)
                {
                    if (PopupPanelManager.Current.ShowSaleFeatureGiftBoxUI(CurrentGift, "AutoPop", true))
                    {
                        PlayerPrefs.SetString(DATA_KEY_LAST_AUTO_POPUP_DATE, fullAutoPopupDate);
                        PlayerPrefs.Save();
                        return true;
                    }
                }
            }
        }
        return false;
    }

    void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.Apple_Feature_0801)
        {
            Reset();
        }
    }

    /// <summary>
    /// Only successful results (code 0) for the current gift count. The purchase count goes up by
    /// one and the promotion closes. After that, UpdateCurrentGift picks no gift for this activity.
    /// </summary>
    void OnPurchaseResult(PurchaseResult result)
    {
        if (result.code != 0)
        {
            return;
        }

        string iapKey = result.iapKey;
        if (CurrentGift != null && iapKey == CurrentGift.iapId)
        {
            int curPurchaseState = PlayerPrefs.GetInt(DATA_KEY_PURCHASE_STATE, 0);
            curPurchaseState += 1;
            PlayerPrefs.SetInt(DATA_KEY_PURCHASE_STATE, curPurchaseState);
            PlayerPrefs.Save();

            _currentGift = null;
            IsOpen = false;
        }
    }
 
    /// <summary>
    /// Opens the gift box directly with the fixed pay item, without any open, time or stamp checks.
    /// </summary>
    public void CheatPopup()
    {
        DiamondPayItem payItem = DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);
        PopupPanelManager.Current.ShowSaleFeatureGiftBoxUI(payItem, "Cheat");
    }
}
