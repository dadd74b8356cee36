/*
 * Lazily created singleton holding the state of a gift promotion tied to one activity in the
 * activity manager. IsOpen combines a private flag with the activity's remaining time, and each
 * change of the flag is broadcast through EVENT_STATE_CHANGED, which the map button listens to.
 * Progress lives in PlayerPrefs: the last seen activity ID, the last auto-popup key and a purchase
 * count. Reset or a new activity ID clears them. A gift is offered only while the activity has
 * started and no purchase has been counted.
 */
using System;
using UnityEngine;
using QuabeRex;

public class PromotionAmazonGift : IPromotion
{
    public const string EVENT_STATE_CHANGED = "PromotionAmazonGift.StateChanged";

    private const string DATA_KEY_LAST_ACTIVITY_ID = "PromotionAmazonGift.LastActivityId";
    private const string DATA_KEY_LAST_AUTO_POPUP_DATE = "PromotionAmazonGift.LastAutoPopupDate";
    private const string DATA_KEY_PURCHASE_STATE = "PromotionAmazonGift.PurchaseState";
    
    public const string IAP_KEY_GIFT = "com.matchington.mansion.amazongiftcard4999";


    private static PromotionAmazonGift _instance;

    public static PromotionAmazonGift Instance
    {
        get
        {
            if (null == _instance)
                _instance = new PromotionAmazonGift();
            return _instance;
        }
    }

#pragma warning disable 162, 429

    private const bool PROMOTION_ENABLED = false;

    private PromotionAmazonGift()
    {

    }

    public System.Type MapButtonType
    {
        get { return typeof(AmazonGiftEntry); }
    }

    public System.Type GiftBoxType
    {
        get { return typeof(AmazonGiftBox); }
    }

    private DiamondPayItem _currentGift;

    private bool _isOpen;
    public bool IsOpen
    {
        get
        {
            // Also needs time left, so IsOpen reads false once the activity runs out even while
            // the flag is still set. No event fires for that, and the entry button notices expiry
            // by polling GetCurrentGiftLeftTime.
            return _isOpen && GetCurrentGiftLeftTime() > 0;
        }
        private set
        {
            // The event fires only on a real change and carries the raw flag, not the time-checked
            // value.
            if (_isOpen != value)
            {
                _isOpen = value;

                QuabeRex.EventManager.ExecuteEvent(EVENT_STATE_CHANGED, _isOpen);
            }
        }
    }
    public bool CanShow
    {
        get
        {
            // Showing also needs the activity's resources to be ready.
            return IsOpen && AssetsReady;
        }
    }

    public DiamondPayItem CurrentGift
    {
        get
        {
            return _currentGift;
        }
    }

    private bool AssetsReady
    {
        get
        {
            return QuabeRex.Singleton<ActivityManager>.Instance != null
                && QuabeRex.Singleton<ActivityManager>.Instance.GetIsResReady(ActivityType.feature_promotion_amazon);
        }
    }

    public void Init()
    {
    }

    public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
    {
        return new PromotionCheckResult(false, false);
    }

    /// <summary>
    /// Returns the activity's time left, cut to an int so that 59.9 gives 59. It does so only when
    /// a gift is set, the activity has started and the stored activity ID matches the running
    /// config's ID; otherwise it returns -1.
    /// </summary>
    public int GetCurrentGiftLeftTime()
    {
        if (CurrentGift != null && QuabeRex.Singleton<ActivityManager>.Instance != null)
        {
            ActivityPeriod period = QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.feature_promotion_amazon);
            if (period == ActivityPeriod.Started)
            {
                int lastActivityId = PlayerPrefs.GetInt(DATA_KEY_LAST_ACTIVITY_ID, 0);
                int activityId = QuabeRex.Singleton<ActivityManager>.Instance.GetController<AmazonFeaturePromotionController>(ActivityType.feature_promotion_amazon , false ).GetConfig().Id;
                if (lastActivityId == activityId)
                {
                    return (int)QuabeRex.Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.feature_promotion_amazon);
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Clears all three stored keys, drops the gift and closes, which fires the state event only if
    /// the promotion was open.
    /// </summary>
    public void Reset()
    {
        PlayerPrefs.DeleteKey(DATA_KEY_LAST_ACTIVITY_ID);
        PlayerPrefs.DeleteKey(DATA_KEY_LAST_AUTO_POPUP_DATE);
        PlayerPrefs.DeleteKey(DATA_KEY_PURCHASE_STATE);
        PlayerPrefs.Save();

        _currentGift = null;
        IsOpen = false;
    }

    private void UpdateCurrentGift(bool init)
    {
        // Cleared first, so every early return leaves no gift.
        _currentGift = null;

        if (QuabeRex.Singleton<ActivityManager>.Instance == null)
        {
            return;
        }

        ActivityPeriod period = QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.feature_promotion_amazon);
        if (period == ActivityPeriod.Started)
        {
            int lastActivityId = PlayerPrefs.GetInt(DATA_KEY_LAST_ACTIVITY_ID, 0);
            int activityId = QuabeRex.Singleton<ActivityManager>.Instance.GetController<AmazonFeaturePromotionController>(ActivityType.feature_promotion_amazon , false ).GetConfig().Id;
            if (lastActivityId != activityId)
            {
                // During init a changed activity ID stops here without saving, leaving no gift.
                if (init)
                {
                    return;
                }
                // A stored ID of 0 is the PlayerPrefs default, meaning nothing was recorded, so
                // the first activity skips Reset.
                if (lastActivityId != 0)
                {
                    Reset();
                }

                PlayerPrefs.SetInt(DATA_KEY_LAST_ACTIVITY_ID, activityId);
                PlayerPrefs.Save();
            }



            int purchaseState = PlayerPrefs.GetInt(DATA_KEY_PURCHASE_STATE, 0);
            // A count of 0 means no purchase yet. Once a purchase is counted, no gift is offered
            // again until Reset clears the count.
            if (purchaseState == 0)
            {
                _currentGift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_GIFT);

            }
        }
    }
    
    /// <summary>
    /// Pops up at most once per UTC day per gift icon, using the icon plus today's date as the key.
    /// The key is stored only when the popup actually opened, so a refused popup is tried again at
    /// the next check.
    /// </summary>
    private bool CheckToAutoPopup(PromotionCheckPoint checkPoint)
    {
        if (CanShow && checkPoint == PromotionCheckPoint.AcquistionMainMap)
        {
            string lastPopupDate = PlayerPrefs.GetString(DATA_KEY_LAST_AUTO_POPUP_DATE, string.Empty);
            string newPopupDate = CurrentGift.icon + System.DateTime.UtcNow.ToShortDateString();
            if (lastPopupDate != newPopupDate)
            {
                if (PopupPanelManager.Current.ShowAmazonGiftBox(CurrentGift, "AutoPop", true))
                {
                    PlayerPrefs.SetString(DATA_KEY_LAST_AUTO_POPUP_DATE, newPopupDate);
                    PlayerPrefs.Save();

                    return true;
                }
            }
        }
        return false;
    }

    private void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.feature_promotion_amazon)
        {
            Reset();
        }
    }

    private void OnPurchaseResult(PurchaseResult result)
    {
        // Only result code 0 is handled; any other result is ignored.
        if (result.code != 0)
            return;
        string iapKey = result.iapKey;

        if (CurrentGift != null && iapKey == CurrentGift.iapId)
        {
            // Counts the purchase before closing, so UpdateCurrentGift later offers no gift for
            // this activity.
            int purchaseState = PlayerPrefs.GetInt(DATA_KEY_PURCHASE_STATE, 0) + 1;
            PlayerPrefs.SetInt(DATA_KEY_PURCHASE_STATE, purchaseState);
            PlayerPrefs.Save();

            _currentGift = null;
            IsOpen = false;
        }
    }

#pragma warning restore 162, 429

}
