/*
 * Runs a savings-pot activity: level wins add ten times the coins earned into a stored money
 * amount, capped at 6000 for display. The pot pays out once it holds at least 3000, and buying the
 * pot's IAP completes the activity. Event handlers for level coins and purchases are registered in
 * `OnInited` and removed on close or kill. Static fields hold the award list, the ad flag and a
 * cached historical amount, so `AwardItems` can also be read after the activity has ended. Money
 * thresholds drive a three-level payout state, a five-level pig graphic state, and a confirmation
 * prompt when the pot is broken early.
 */
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;
using QuabeRex.Utils;
using QuabeRex.Purchase;

public class SaveMoneyActivityController : ActivityController
{
    public static string IAP_KEY = "com.matchington.mansion.savingpot499";
    public static string IAP_KEY_TARGET = "com.matchington.mansion.coinpackage499";

    /// <summary>
    /// Multiplier applied to level-win coins before they are added to the pot.
    /// </summary>
    public static int REWARD_TIMES = 10;

    /// <summary>
    /// Pot cap (6000) and minimum payout (3000); `AwardItems` clamps the paid diamonds into this
    /// range.
    /// </summary>
    public static int MONEY_FULL = 6000;
    public static int MONEY_MININUM = 3000;

    public const string ICON_PATH_1 = "Assets/Art/AbResources/Activity/DailyEventSaveMoney/SaveMoneyIconStatus1.png";
    public const string ICON_PATH_2 = "Assets/Art/AbResources/Activity/DailyEventSaveMoney/SaveMoneyIconStatus2.png";
    public const string ICON_PATH_3 = "Assets/Art/AbResources/Activity/DailyEventSaveMoney/SaveMoneyIconStatus3.png";
    public const string ACTIVITY_BOX_PATH = "Assets/Art/AbResources/Activity/DailyEventSaveMoney/MapUISaveMoney.prefab";

    public const string ACTIVITY_PIG_SPINE_PATH = "Assets/Art/AbResources/Activity/DailyEventSaveMoney/SaveMoneyPigSpine.prefab";

    public const string LANGUAGE_KEY_BUY_CONFIRM = "DailyEvent_SaveMoney_Ensure";

    /// <summary>
    /// Static ad flag, reset on init and on every map scene shown.
    /// </summary>
    public static bool HasWatchedAD = false;

    private SaveMoneyActivityUserModel _activityUserModel = new SaveMoneyActivityUserModel();
    /// <summary>
    /// A single shared award list whose one diamond item is updated in place, so every caller
    /// receives the same list object.
    /// </summary>
    private static List<SystemAwardItem> _awardItems = new List<SystemAwardItem>();
    /// <summary>
    /// Cache for `GetHistoryLastMoney`; -1 means not yet computed.
    /// </summary>
    private static int _historyLastMoney = -1;

    public static List<SystemAwardItem> AwardItems
    {
        get
        {
            //特别注意，当所有活动都已经结束的情况下，我们不能再调用activity的接口，因为会取到MasterData里的废弃数据
            ActivityController activityController = Singleton<ActivityManager>.Instance.GetController<SaveMoneyActivityController>(ActivityType.DailyEvent_SaveMoney, false);

            // When the activity is running, its live money is used; when it is gone, the most
            // recent activity's stored money is used. Example: 1200 is clamped to 3000, and 7500
            // to 6000.
            int money = MONEY_MININUM;
            if (activityController == null)
            {
                money = GetHistoryLastMoney();
            }
            else
            {
                money = ((SaveMoneyActivityUserModel)activityController.GetUserModel()).money;
            }
            money = Mathf.Clamp(money, MONEY_MININUM, MONEY_FULL);
            // initialize award items
            if (_awardItems.Count == 0)
            {
                _awardItems.Add(new SystemAwardItem(SysteItemType.Diamond, 0, money));
            }
            else
            {
                _awardItems[0].num = money;
            }

            return _awardItems;
        }
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_SaveMoney;
    }

    public override string GetActivityName()
    {
        return "储蓄罐活动";
    }

    public override string[] GetDownloadResNames()
    {
        return new string[] { "dailyeventsavemoney.ab" };
    }

    public override bool ContainsMapEntry()
    {
        return true;
    }

    public override bool ContainsLvBtnDeco()
    {
        return false;
    }

    public override ActivityUserModel GetUserModel()
    {
        return _activityUserModel;
    }

    public override ActivityEntry GetEntry()
    {
        return SaveMoneyActivityEntry.Instance;
    }

    public override ActivityMapPlayBtnDeco GetMapPlayBtnDeco()
    {
        return null;
    }

    protected override bool GetIsMapItemsReady()
    {
        return true;
    }

    protected override void OnInited()
    {
        // Static state is reset here because it outlives any single controller instance.
        HasWatchedAD = false;
        _awardItems = new List<SystemAwardItem>();
        _historyLastMoney = -1;

        //打完关卡
        EventManager.RegisterEvent<int>("LEVEL_WIN_GOT_COIN", OnLevelWinGotCoin);
        EventManager.RegisterEvent<int>("LEVEL_WIN_GOT_COIN_AD", OnLevelWinGotCoinAD);
        EventManager.RegisterEvent<string, MTPurchaseResult, string>(MTPurchaseManager.PurchaseFinished, OnPurchaseFinished);
    }

    protected override void OnUserModelDeserialized()
    {
    }

    public override void OnUserLogin(bool launch)
    {
    }

    protected override void OnReadyToShowMapScene(MapType mapType)
    {
    }

    protected override void OnMapSceneShown(MapType mapType)
    {
        HasWatchedAD = false;
    }

    protected override void OnPreStarted()
    {
    }

    protected override void OnStarted()
    {
        _activityUserModel.isOpenCutsceneTriggered = true;
        _activityUserModel.isOpenCutsceneFinished = true;

        CheckUnlockCharacters();
        RefreshResidentElements();
    }

    public void OnLevelWinGotCoin(int coin)
    {
        if (IsCanGetAwardsInLevel(GameManager.Instance.CurrLevelStatus))
        {
                // Example: a win earning 25 coins adds 250 to the pot; this path is gated by
                // `IsCanGetAwardsInLevel`.
                _activityUserModel.AddMoney(coin * REWARD_TIMES, true);
        }
    }

    public void OnLevelWinGotCoinAD(int coin)
    {
        if (IsNeedShowLevelAwardsUI(GameManager.Instance.CurrLevelStatus))
        {
                // The ad-bonus path is gated by `IsNeedShowLevelAwardsUI` and passes false as the
                // second argument to `AddMoney`.
                _activityUserModel.AddMoney(coin * REWARD_TIMES, false);
        }
    }

    public SaveMoneyState GetSaveMoneyState()
    {
        // Below 3000, or with no model, the state is `NotReachMininum`; 3000 to 5999 is
        // `ReceiveMininumButNotFull`; 6000 or more is `Full`.
        SaveMoneyState state = SaveMoneyState.NotReachMininum;

        SaveMoneyActivityUserModel model = (SaveMoneyActivityUserModel)GetUserModel();

        if (model != null)
        {
            int money = model.money;
            if (money >= MONEY_FULL)
            {
                state = SaveMoneyState.Full;
            }
            else if (money >= MONEY_MININUM && money < MONEY_FULL)
            {
                state = SaveMoneyState.ReceiveMininumButNotFull;
            }
        }

        return state;
    }

    /// <summary>
    /// 获取储钱罐状态
    /// </summary>
    public SaveMoneyPigState GetSaveMoneyPigState()
    {
        SaveMoneyPigState state = SaveMoneyPigState.state1;
        SaveMoneyActivityUserModel model = (SaveMoneyActivityUserModel)GetUserModel();

        if (model != null)
        {
            int money = model.money;
            if (money >= MONEY_FULL)
            {
                state = SaveMoneyPigState.state5;
            }
            else if (money >= MONEY_MININUM && money < MONEY_FULL)
            {
                // Splits each band at its midpoint. Example bands: 0 to 1499 gives state1, 1500 to
                // 2999 state2, 3000 to 4499 state3, 4500 to 5999 state4, 6000 and above state5. A
                // negative amount falls back to state1.
                if (money >= MONEY_MININUM + (MONEY_FULL - MONEY_MININUM) / 2)
                {
                    state = SaveMoneyPigState.state4;
                }
                else
                {
                    state = SaveMoneyPigState.state3;
                }
            }
            else if (money < MONEY_MININUM && money >= 0)
            {
                if (money >= MONEY_MININUM / 2)
                {
                    state = SaveMoneyPigState.state2;
                }
                else
                {
                    state = SaveMoneyPigState.state1;
                }
            }
        }

        return state;
    }

    public int GetMoney()
    {
        SaveMoneyActivityUserModel model = (SaveMoneyActivityUserModel)GetUserModel();
        // Stored money may exceed the cap, so it is clamped to 0 to 6000 for display and
        // comparisons.
        return Mathf.Clamp(model.money,0, MONEY_FULL);
    }

    public int GetLastMoney()
    {
        SaveMoneyActivityUserModel model = (SaveMoneyActivityUserModel)GetUserModel();
        return Mathf.Clamp(model.lastMoney,0, MONEY_FULL);
    }

    public int GetLevelRewardMoney()
    {
        // Previews the pot gain for the current level with the same multiplier used in
        // `OnLevelWinGotCoin`.
        return LevelTopBar.Current.CoinReward * REWARD_TIMES;
    }

    public GameObject GetPigSpinePrefab()
    {
        return Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(ACTIVITY_PIG_SPINE_PATH, null);
    }

    #region common impl
    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {
    }

    protected override string GetStartCutscenePath(MapType mapType)
    {
        return null;
    }

    protected override string GetCloseCutscenePath(MapType mapType)
    {
        return null;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
    }


    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
    }


    public override bool CheckBlockMapSceneAutoShow(MapType mapType)
    {
        // The automatic popup happens at most once per activity, because `hasAutoPopup` is set
        // before showing. It requires a normal map, time left and loaded resources.
        if (AreaConfig.IsNormalMap(mapType))
        {
            var userModel = (SaveMoneyActivityUserModel)GetUserModel();
            if (userModel != null && !userModel.hasAutoPopup && userModel.timeLeft > 0 && IsResReady)
            {
                //从map-》点击 开启小窗
                Tracker.Instance.TrackOpenPiggyBank();

                userModel.hasAutoPopup = true;

                //弹窗
                PopupPanelManager.Current.ShowSaveMoneyActivityBox(true);

                //通知引导入口和Mini活动入口的关系
                EventManager.ExecuteEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_START_CUTSCENE_FINISH"
                    , GetActivityType());

                RefreshResidentElements();

                Tracker.Instance.TrackPiggyBankPanel(0, 0);//map

                // Returning true tells the caller this popup has taken the map's automatic-show
                // slot.
                return true;
            }
        }
        return false;
    }

    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        return levelStatus != null && levelStatus.IsMainOrBonusLevel();
    }

    public override void OnEnteredLevelScene(LevelStatus levelStatus)
    {
    }

    #endregion

    protected override void OnLevelStarted(LevelStatus levelStatus)
    {

    }

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
    }

    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
    }

    public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
    {
    }

    protected override bool GetIsCanClose()
    {
        return _activityUserModel.timeLeft <= 0;
    }

    protected override void OnClosed(bool byServer)
    {
        _activityUserModel.isCloseCutsceneTriggered = true;
        _activityUserModel.isCloseCutsceneFinished = true;
        RefreshResidentElements();

        //close 活动后取消监听
        EventManager.UnregisterEvent<int>("LEVEL_WIN_GOT_COIN", OnLevelWinGotCoin);
        EventManager.UnregisterEvent<int>("LEVEL_WIN_GOT_COIN_AD", OnLevelWinGotCoinAD);
        EventManager.UnregisterEvent<string, MTPurchaseResult, string>(MTPurchaseManager.PurchaseFinished, OnPurchaseFinished);
    }

    protected override void OnKilled()
    {
        EventManager.UnregisterEvent<int>("LEVEL_WIN_GOT_COIN", OnLevelWinGotCoin);
        EventManager.UnregisterEvent<int>("LEVEL_WIN_GOT_COIN_AD", OnLevelWinGotCoinAD);
        EventManager.UnregisterEvent<string, MTPurchaseResult, string>(MTPurchaseManager.PurchaseFinished, OnPurchaseFinished);
    }

    protected override bool IsEverythingFinished()
    {
        //结束后进入彻底清除状态
        return GetPeriod() == ActivityPeriod.Closed;
    }

    public void BreakSavePot(int source, System.Action ensureAction = null, System.Action cancelAction = null, System.Action closeAction = null, System.Action escapeAction = null)
    {
        // Below the minimum, the user must confirm before `ensureAction` runs; at or above it,
        // `ensureAction` runs immediately.
        bool showConfirm = false;
        if (GetMoney() < MONEY_MININUM)
        {
            ConfirmBoxInfo info = new ConfirmBoxInfo();
            info.content = LangConfig.Current.GetLangByKey(LANGUAGE_KEY_BUY_CONFIRM);
            info.onEnsure = () =>
            {
                Tracker.Instance.TrackPiggyClick(1, 0, source);
                if (ensureAction != null)
                {
                    ensureAction();
                }
            };
            info.onCancel = () =>
            {
                if (cancelAction != null)
                {
                    cancelAction();
                }
            };
            info.onClose = () =>
            {
                if (closeAction != null)
                {
                    closeAction();
                }
            };
            // Escape falls back to `closeAction` when no separate escape handler was given.
            info.escapeEvent = () =>
            {
                if (escapeAction != null)
                {
                    escapeAction();
                }
                else if (closeAction != null)
                {
                    closeAction();
                }
            };
            // The prompt displays the minimum amount with a diamond icon.
            info.num = MONEY_MININUM;
            info.icon = AssetUtility.CreateSystemItem(SysteItemType.Diamond, 1);
            PopupPanelManager.Current.ShowConfirmBox(info);
            showConfirm = true;
        }
        else
        {
            if (ensureAction != null)
            {
                ensureAction();
            }
        }
        // This click is tracked immediately on both paths, with 0 when a prompt was shown and 1
        // otherwise, before the user answers.
        Tracker.Instance.TrackPiggyClick(0, showConfirm ? 0:1, source);
    }

    // Customized Methods
    private static int GetHistoryLastMoney()
    {
        //加载化请求历史数据
        if (_historyLastMoney < 0)
        {
            // Set to 0 before scanning, so a failed or empty lookup is cached as 0 and not
            // repeated.
            _historyLastMoney = 0;

            MTJSONObject actData = Singleton<ActivityManager>.Instance.GetConfigDataModel().Data;
            MTJSONObject userData = Singleton<ActivityManager>.Instance.GetUserDataModel().Data;
            if (actData != null && userData != null)
            {
                int maxId = 0;
                for (int i = 0; i < actData.list.Count; i++)
                {
                    MTJSONObject obj = actData[i];
                    if (obj.GetString("type", string.Empty) == ActivityType.DailyEvent_SaveMoney.ToString())
                    {
                        // Keeps the money of the highest activity ID that has user data. Example:
                        // IDs 5 and 8 both with data give 8's money; if 8 has no data, 5's money
                        // and maxId stay.
                        if (obj.GetInt("activityID", 0) > maxId)
                        {
                            int id = obj.GetInt("activityID", -1);
                            MTJSONObject data = userData.Get(id.ToString());
                            if (data != null)
                            {
                                _historyLastMoney = data.GetInt("money", 0);

                                maxId = id;
                            }
                        }
                    }
                }
            }
        }
        return _historyLastMoney;
    }

    public void OnPurchaseFinished(string iapId, MTPurchaseResult result, string message)
    {
        // Only a successful purchase of the pot's own IAP key completes the activity. Zeroing
        // `timeLeft` makes `GetIsCanClose` true.
        if (result == MTPurchaseResult.Success)
        {
            var config = IAPConfig.Current.GetIAPItemByID(iapId);
            if (config != null && config.iapKey == SaveMoneyActivityController.IAP_KEY)
            {
                GetUserModel().isCompleted = true;

                GetUserModel().timeLeft = 0;
            }
        }
    }
    // End Customized Methods
}
