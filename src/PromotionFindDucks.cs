/*
 * Runs the two-step gift promotion for the ducks daily event. A first gift is offered once the
 * player has played the event level, and after it is bought a second gift follows. Init restores
 * state and subscribes to activity-close and purchase-result events. At the auto-pop check point,
 * CheckToOpen refreshes the gift, updates the open flag and may pop the gift box. Progress lives
 * in PlayerPrefs (last activity id, auto-popup stamp, purchase count) and is wiped when the
 * activity closes or its id changes.
 */
using QuabeRex;
using QuabeRex.Purchase;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class PromotionFindDucks : IPromotion
{
    public const string EVENT_STATE_CHANGED = "PromotionFindDucks.StateChanged";

    const string IAP_KEY_BABY_GIFT = "com.matchington.mansion.littleduck499";
    const string IAP_KEY_MAMA_GIFT = "com.matchington.mansion.motherduck1199";

    const string DATA_KEY_LAST_ACTIVITY_ID = "PromotionFindDucks.LastActivityId";
    const string DATA_KEY_LAST_AUTO_POPUP_DATE = "PromotionFindDucks.LastAutoPopupDate";
    const string DATA_KEY_PURCHASE_STATE = "PromotionFindDucks.PurchaseState";

    static PromotionFindDucks _instance;

    DiamondPayItem _currentGift;

    bool _isOpen;
    /// <summary>
    /// _waitToOpen holds back the second gift after the first purchase until a level scene unloads.
    /// It is kept only in memory, so a restart clears it.
    /// </summary>
    bool _waitToOpen;

    PromotionFindDucks()
    {
    }

    public static PromotionFindDucks Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PromotionFindDucks();
            }
            return _instance;
        }
    }

    public Type MapButtonType
    {
        get { return typeof(FindDucksGiftEntry); }
    }

    public Type GiftBoxType
    {
        get { return typeof(FindDucksGiftBox); }
    }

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

    public DiamondPayItem CurrentGift
    {
        get { return _currentGift; }
    }

    bool AssetsReady
    {
        get { return Singleton<ActivityManager>.Instance != null && Singleton<ActivityManager>.Instance.GetIsResReady(ActivityType.DailyEvent_Ducks); }
    }

    public void Init()
    {
        // With init true, a new activity id is not saved, so a fresh activity stays closed until
        // CheckToOpen saves the id.
        UpdateCurrentGift(true);
        IsOpen = GetCurrentGiftLeftTime() > 0;
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
        EventManager.RegisterEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent, OnPurchaseResult);
    }

    /// <summary>
    /// Acts only at the auto-pop check point. A gift is looked up only when none is held, so a held
    /// gift stays until a purchase or Reset clears it. The result carries the open flag and whether
    /// a popup was shown.
    /// </summary>
    public PromotionCheckResult CheckToOpen(PromotionCheckPoint checkPoint)
    {
        if (checkPoint != PromotionCheckPoint.AutoPop)
        {
            return new PromotionCheckResult(false, false);
        }
        if (CurrentGift == null)
        {
            UpdateCurrentGift(false);
        }
        IsOpen = GetCurrentGiftLeftTime() > 0;
        bool showing = CheckToAutoPopup(checkPoint);
        return new PromotionCheckResult(IsOpen, showing);
    }

    /// <summary>
    /// Returns -1 unless there is a current gift, the event activity has started and the saved id
    /// matches the live one. Otherwise it returns the seconds left, cast to int.
    /// </summary>
    public int GetCurrentGiftLeftTime()
    {
        if (CurrentGift != null && Singleton<ActivityManager>.Instance != null)
        {
            var activityPeriod = Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.DailyEvent_Ducks);
            if (activityPeriod == ActivityPeriod.Started)
            {
                int lastActivityId = PlayerPrefs.GetInt(DATA_KEY_LAST_ACTIVITY_ID, 0);
                int activityId = Singleton<ActivityManager>.Instance.GetController<FindDucksActivityController>(ActivityType.DailyEvent_Ducks).GetConfig().Id;
                if (lastActivityId == activityId)
                {
                    return (int)Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.DailyEvent_Ducks);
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
    /// Chooses the gift by the saved purchase count. A count of 0 gives the first gift, but only
    /// after the player has played the event level once. A count of 1 gives the second gift unless
    /// _waitToOpen is set, and 2 or more gives none. A changed non-zero activity id first wipes
    /// progress through Reset.
    /// </summary>
    void UpdateCurrentGift(bool init)
    {
        _currentGift = null;

        if (Singleton<ActivityManager>.Instance == null)
        {
            return;
        }
        var activityPeriod = Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.DailyEvent_Ducks);
        if (activityPeriod == ActivityPeriod.Started)
        {
            int lastActivityId = PlayerPrefs.GetInt(DATA_KEY_LAST_ACTIVITY_ID, 0);
            int activityId = Singleton<ActivityManager>.Instance.GetController<FindDucksActivityController>(ActivityType.DailyEvent_Ducks).GetConfig().Id;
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
                bool isOncePlayedLevel = Singleton<ActivityManager>.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks).isOncePlayedLevel;
                if (isOncePlayedLevel)
                {
                    _currentGift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_BABY_GIFT);
                }
            }
            else if (purchaseState == 1 && !_waitToOpen)
            {
                _currentGift = DiamondPayConfig.Current.GetPayItem(IAP_KEY_MAMA_GIFT);
            }
        }
    }

    /// <summary>
    /// Pops at most once per stamp, and the stamp is the gift's icon plus today's UTC short date.
    /// Because the two gifts build different stamps, the second gift can still pop on the day the
    /// first one was bought. The stamp is saved only when the box was actually shown.
    /// </summary>
    bool CheckToAutoPopup(PromotionCheckPoint checkPoint)
    {
        if (CanShow && checkPoint == PromotionCheckPoint.AutoPop)
        {
            string lastAutoPopupDate = PlayerPrefs.GetString(DATA_KEY_LAST_AUTO_POPUP_DATE, string.Empty);
            string fullAutoPopupDate = CurrentGift.icon + DateTime.UtcNow.ToShortDateString();
            if (lastAutoPopupDate != fullAutoPopupDate)
            {
                if (PopupPanelManager.Current.ShowFindDucksGiftBox(CurrentGift, "AutoPop", true))
                {
                    PlayerPrefs.SetString(DATA_KEY_LAST_AUTO_POPUP_DATE, fullAutoPopupDate);
                    PlayerPrefs.Save();
                    return true;
                }
            }
        }
        return false;
    }

    void OnActivityClosed(ActivityType type)
    {
        if (type == ActivityType.DailyEvent_Ducks)
        {
            Reset();
        }
    }

    /// <summary>
    /// Failed results and other items' ids are ignored. A match raises the purchase count and
    /// closes the promotion. When the count reaches 1, the second gift waits for the next unload of
    /// the level scene.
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
            if (curPurchaseState == 1)
            {
                _waitToOpen = true;
                SceneManager.sceneUnloaded += OnSceneUnloaded;
            }
        }
    }

    /// <summary>
    /// Unloads of other scenes keep the handler subscribed. The first level scene unload clears the
    /// wait and unsubscribes, and the second gift is picked up at the next CheckToOpen.
    /// </summary>
    void OnSceneUnloaded(Scene scene)
    {
        if (scene.name == SceneType.LevelScene.ToString())
        {
            _waitToOpen = false;
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
        }
    }
}
