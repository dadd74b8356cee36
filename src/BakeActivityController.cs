/*
 * Runs the HappyCooking baking event. At each level start it picks a cake group and cake. A win or
 * completion checks the level log for that cake and adds it to the per-group counts in
 * BakeActivityUserModel, and the next map visit turns a finished set into cached awards. Map-scene
 * auto-show then opens the main UI, and AddAwardsToUser and ShowOpenGiftView grant the cached
 * awards and play the gift box. The user model is the shared state, and lastLevelCakeGot and
 * awardsCache carry a level's result to the map. Award amounts added to the gold and energy views
 * are held as delay handles until the gift view closes or a new map or level begins.
 */
using UnityEngine;
using Spine.Unity;

public class BakeActivityController : ActivityController
{
    /// <summary>
    /// Daily cap on cakes. Once cakesCountOneDay reaches it, IsCanGetAwardsInLevel turns false and
    /// a one-time alert is shown on the map; Refresh zeroes the count when a new local day starts.
    /// </summary>
    public const int MAX_CAKE_COUNT_ONE_DAY = 200;

    public const string ENTRY_PREFAB = "Assets/Art/AbResources/Activity/DailyEventBakingEvent/BakingEventEntry.prefab";
    public const string LV_BTN_IMG = "Assets/Art/AbResources/Activity/DailyEventBakingEvent/BakingEvent_LevelIcon.png";
    public const string LEVEL_OVEN_UI = "Assets/Art/AbResources/Activity/DailyEventBakingEvent/OvenInLevel.prefab";
    public const string INTRO_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventBakingEvent/BakingEventStart.prefab";
    public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventBakingEvent/BakingEventExchange.prefab";
    public const string GIFTBOX_PREFAB = "Assets/Art/AbResources/Activity/DailyEventBakingEvent/BakingEventGiftBox.prefab";

    /// <summary>
    /// This is the single state object for the event, returned by GetUserModel; every level and map
    /// hook below reads and writes it.
    /// </summary>
    private BakeActivityUserModel _userModel = new BakeActivityUserModel();
    /// <summary>
    /// These hold the handles returned by the property views' AddDelayInfo in AddAwardsToUser. They
    /// are kept so ShowOpenGiftView can pass them to the gift view and ClearDelayInfos can remove
    /// them.
    /// </summary>
    private PropertyViewDelayInfo<int> _goldDelayInfo;
    private PropertyViewDelayInfo<EnergyStruct> _energyDelayInfo;
    /// <summary>
    /// Group chosen in cheat mode. The next OnLevelStarted uses it only if it lies in 1–5, and
    /// resets it to 0 there either way.
    /// </summary>
    public int cakeGroupForCheat;

    #region method-implemented
    // 是否包含关卡入口按钮的显示
    public override bool ContainsMapEntry()
    {
        return true;
    }

    // 是否包含关卡图标的装饰
    public override bool ContainsLvBtnDeco()
    {
        return true;
    }

    // 获取需要额外下载的资源名列表，必须以.ab结尾，编辑器下不需要下载的除外
    public override string[] GetDownloadResNames()
    {
        return new string[] { "dailyeventbakingevent.ab" };
    }
    #endregion

    #region method-to-be-overriden
    // 获取活动类型
    public override ActivityType GetActivityType()
    {
        return ActivityType.HappyCooking;
    }

    // 获取活动名称
    public override string GetActivityName()
    {
        return "烘焙活动";
    }

    /// <summary>
    /// 获取带类型的数据模型
    /// </summary>
    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    /// <summary>
    /// 获取活动入口地图显示预制对象
    /// </summary>
    public override ActivityEntry GetEntry()
    {
        // This is null until a BakeActivityEntry has run Awake.
        return BakeActivityEntry.Instance;
    }

    public override ActivityMapPlayBtnDeco GetMapPlayBtnDeco()
    {
        return BakeActivityLvBtnDeco.Instance;
    }

    // 可能包含其他异步动作的准备
    protected override bool GetIsMapItemsReady()
    {
        return true;
    }

    // 是否适用的关卡状态
    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        // Cheat mode also accepts the other level kind; a null status is rejected in both modes.
        if (GameManager.Instance.IsCheat)
        {
            return (levelStatus != null && (levelStatus.IsMainOrBonusLevel() || levelStatus.IsOtherLevel()));
        }
        else
        {
            return (levelStatus != null && levelStatus.IsMainOrBonusLevel());
        }
    }

    public override bool IsCanGetAwardsInLevel(LevelStatus levelStatus)
    {
        // On top of the base checks, awards stop for the rest of the day once 200 cakes have been
        // counted.
        return _userModel != null && _userModel.cakesCountOneDay < MAX_CAKE_COUNT_ONE_DAY && base.IsCanGetAwardsInLevel(levelStatus);
    }

    public override bool IsNeedShowLevelAwardsUI(LevelStatus levelStatus)
    {
        // The after-level awards screen is only wanted when a cake was actually collected.
        return _userModel.lastLevelCakeGot && base.IsNeedShowLevelAwardsUI(levelStatus);
    }

    protected override void OnInited()
    {
    }

    // 数据反序列化完毕
    protected override void OnUserModelDeserialized()
    {
    }

    // 玩家登录时
    public override void OnUserLogin(bool launch)
    {
    }

    /// <summary>
    /// Removes both delay handles from the current user's property views and drops them. If no user
    /// exists the handles are still dropped, so later calls do nothing.
    /// </summary>
    private void ClearDelayInfos()
    {
        if (_goldDelayInfo != null)
        {
            if (UserInfo.Current != null)
            {
                UserInfo.Current.goldPropertyView.RemoveDelayInfo(_goldDelayInfo);
            }
            _goldDelayInfo = null;
        }
        if (_energyDelayInfo != null)
        {
            if (UserInfo.Current != null)
            {
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(_energyDelayInfo);
            }
            _energyDelayInfo = null;
        }
    }

    // 地图即将显示
    protected override void OnReadyToShowMapScene(MapType mapType)
    {
        ClearDelayInfos();
    }

    // 地图显示完毕
    protected override void OnMapSceneShown(MapType mapType)
    {
        // Awards are cached when whole sets exceed the rewards already given. For example, with 4
        // cakes per set, 8 cakes in the group and 1 reward so far, 8 / 4 = 2 > 1, so the group's
        // awards are cached. After AddAwardsToUser raises the reward count to 2, the test fails
        // until the 12th cake, because integer division gives 11 / 4 = 2.
        if (_userModel.lastLevelCakeGot && _userModel.lastLevelCakeGroup > 0 && _userModel.lastLevelCake > 0)
        {
            int cakeCount = _userModel.GetCakeCount(_userModel.lastLevelCakeGroup);
            int cakesPerSet = BakeActivityConfig.Current.GetCakeCount(_userModel.lastLevelCakeGroup);
            int rewardCount = _userModel.GetRewardCount(_userModel.lastLevelCakeGroup);
            if (cakeCount / cakesPerSet > rewardCount)
            {
                _userModel.awardsCache = BakeActivityConfig.Current.GetAwards(_userModel.lastLevelCakeGroup);
            }
        }
    }

    // 活动开始前预处理操作
    protected override void OnPreStarted()
    {
    }

    // 活动开始时
    protected override void OnStarted()
    {
    }

    // 更新地图物件状态
    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {
    }

    // 关卡开始
    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
        // A result from the last level whose awards were never granted is paid out now. This must
        // happen before lastLevelCakeGroup is replaced, because AddAwardsToUser credits that
        // group, and before lastLevelCakeGot and awardsCache are reset below.
        if (_userModel.lastLevelCakeGot && _userModel.awardsCache != null)
        {
            AddAwardsToUser();
        }
        ClearDelayInfos();

        // The cheat group overrides the random pick only within the five valid groups.
        if (GameManager.Instance.IsCheat && cakeGroupForCheat >= 1 && cakeGroupForCheat <= 5)
        {
            _userModel.lastLevelCakeGroup = cakeGroupForCheat;
        }
        else
        {
            _userModel.lastLevelCakeGroup = BakeActivityConfig.Current.GetRandCakeGroup(_userModel);
        }
		cakeGroupForCheat = 0;

        // The next cake depends on how many cakes of this group are already owned, so it is picked
        // after the group.
        _userModel.lastLevelCake = BakeActivityConfig.Current.GetNextCake(_userModel.lastLevelCakeGroup, _userModel.GetCakeCount(_userModel.lastLevelCakeGroup));
        _userModel.lastLevelCakeGot = false;
        _userModel.awardsCache = null;
    }

    // 进入关卡场景时
    public override void OnEnteredLevelScene(LevelStatus levelStatus)
    {
    }

    // 关卡胜利时，过程中
    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        // The win is counted and the cake recorded only while awards are still allowed today.
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            _userModel.levelPassedCount++;
            _userModel.lastLevelCakeGot = LevelController.Current.levelLog.BakingEventCollectCompeleted();
            if (_userModel.lastLevelCakeGot)
            {
                _userModel.AddCakeCount(_userModel.lastLevelCakeGroup, 1);
            }
        }
    }

    // 关卡完成时，通关后但还未退出时
    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            // The level log is checked again only if the win hook did not already record the cake,
            // so a cake recorded at win is not added a second time.
            if (!_userModel.lastLevelCakeGot)
            {
                _userModel.lastLevelCakeGot = LevelController.Current.levelLog.BakingEventCollectCompeleted();
                if (_userModel.lastLevelCakeGot)
                {
                    _userModel.AddCakeCount(_userModel.lastLevelCakeGroup, 1);
                }
            }

            // This is the number of cakes still missing from the level target; it goes to tracking
            // with the result and the cake's skin name.
            int missingCakes = LevelController.Current.levelLog.targetCakeBakingEvent - LevelController.Current.levelLog.currentCakeBakingEvent;
            Tracker.Instance.TrackGotCooking(_userModel.lastLevelCakeGot ? 1 : 0, GetLevelCakeSkin(), _userModel.lastLevelCakeGroup, _userModel.GetTotalCakeCount(), missingCakes, GetConfig().Id);
        }
    }

    // 离开关卡场景时，无移动
    public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
    {
    }

    // 进入主场景时，监测自动弹出
    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
    }

    // 屏蔽类的逻辑，用于主动显示，返回true表示显示了地板界面
    public override bool CheckBlockMapSceneAutoShow(MapType mapType)
    {
        // The checks run in a fixed order and the first one that shows something returns true, so
        // only one popup opens per call. The order is: start cutscene, main UI for a fresh cake,
        // close cutscene, daily intro, then the daily cap alert.
        if (CheckPlayStartCutscene() != null)
        {
            Tracker.Instance.TrackOpenCooking(GetConfig().Id);
            return true;
        }

        if (GameManager.Instance.IsActiveMainMapScene() && _userModel.lastLevelCakeGot)
        {
            PopupPanelManager.Current.ShowBakeActivityMainUI(true);
            return true;
        }

        if (CheckPlayCloseCutscene() != null)
        {
            return true;
        }

        if (CheckAutoShowIntroUI())
        {
            return true;
        }

        if (GameManager.Instance.IsActiveMainMapScene() && _userModel.cakesCountOneDay >= MAX_CAKE_COUNT_ONE_DAY && !_userModel.hasAlertedMaxCakeCount)
        {
            ShowMaxCakeCountAlert();
            return true;
        }

        return false;
    }

    /// <summary>
    /// The alert is marked as shown only when a popup manager exists, so without one it is tried
    /// again on a later check.
    /// </summary>
    private void ShowMaxCakeCountAlert()
    {
        if (PopupPanelManager.Current != null)
        {
			AlertInfo alertInfo = new AlertInfo();
			alertInfo.content = LangConfig.Current.GetLangByKey("HappyCooking_Limit");
            PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_BakeActivityMaxCakeCount, alertInfo, AlertType.OK);

            _userModel.hasAlertedMaxCakeCount = true;
        }
    }

    private bool CheckAutoShowIntroUI()
    {
        // The intro is shown only when the cross-day test between lastRefreshTime and the last
        // show time passes. Storing lastRefreshTime as the show time is what later calls compare
        // against.
        if (GameManager.Instance.IsActiveMainMapScene() && _userModel.timeLeft > 0.0 && TimeManager.IsCrossDay(_userModel.lastRefreshTime, _userModel.lastAutoShowMainUITime, false))
        {
            PopupPanelManager.Current.ShowBakeActivityIntroUI(true);
            _userModel.lastAutoShowMainUITime = _userModel.lastRefreshTime;
            return true;
        }
        return false;
    }

    // 判断可以关闭，还是需要等关闭动画结束
    protected override bool GetIsCanClose()
    {
        // Closing waits while a collected cake's result is still pending on the map, even after
        // the time has run out.
        return _userModel.timeLeft <= 0.0 && _userModel.lastLevelCakeGot == false;
    }

    protected override void OnClosed(bool byServer)
    {
    }

    // 活动关闭
    protected override void OnKilled()
    {
    }

    /// <summary>
    /// Maps other than House, Island and Downtown have no cutscene, so null is returned.
    /// </summary>
    protected override string GetStartCutscenePath(MapType mapType)
    {
        switch (mapType)
        {
            case MapType.House: return BakeActivityConfig.Current.staticItem.beginCutscene_House;
            case MapType.Island: return BakeActivityConfig.Current.staticItem.beginCutscene_Island;
            case MapType.Downtown: return BakeActivityConfig.Current.staticItem.beginCutscene_Downtown;
            default: return null;
        }
    }

    protected override string GetCloseCutscenePath(MapType mapType)
    {
        switch (mapType)
        {
            case MapType.House: return BakeActivityConfig.Current.staticItem.endCutscene_House;
            case MapType.Island: return BakeActivityConfig.Current.staticItem.endCutscene_Island;
            case MapType.Downtown: return BakeActivityConfig.Current.staticItem.endCutscene_Downtown;
            default: return null;
        }
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
        if (cutscenePath == GetStartCutscenePath(GameManager.Instance.User.CurrentMap))
        {
            // After the start cutscene ends, the intro may open at once instead of waiting for the
            // next map check.
            CheckAutoShowIntroUI();
        }
        if (cutscenePath == GetCloseCutscenePath(GameManager.Instance.User.CurrentMap))
        {
        }
    }

    public override bool Refresh(float delta)
    {
        // The daily reset runs only when base.Refresh returns true. Besides zeroing the count, it
        // lets the cap alert show again.
        if (base.Refresh(delta))
        {
            if (TimeManager.IsCrossDayLocal(_userModel.lastResetDailyCakesCountTime, false))
            {
                _userModel.lastResetDailyCakesCountTime = QuabeRex.Utils.TimeUtil.GetUTCTimestamp(true);
                _userModel.cakesCountOneDay = 0;
                _userModel.hasAlertedMaxCakeCount = false;
            }
            return true;
        }
        return false;
    }

    protected override bool IsEverythingFinished()
    {
        return _userModel.isCloseCutsceneFinished;
    }
    #endregion

    public string GetCakeSkin(int group, int cake)
    {
        // Builds the skin name from a letter for the group and the cake number. Group 1 maps to
        // code point 65, which is 'A', so group 2 with cake 3 gives "B3".
        return char.ConvertFromUtf32(group + 64) + cake;
    }

    public string GetLevelCakeSkin()
    {
        return GetCakeSkin(_userModel.lastLevelCakeGroup, _userModel.lastLevelCake);
    }

    public void AddAwardsToUser()
    {
        // Each cached award is granted to the user. Diamonds, energy and unlimited energy also
        // register a delay entry of float.MaxValue duration for the amount on the matching view;
        // diamonds go to the gold view. The group's reward count then rises by one, which makes
        // the set test in OnMapSceneShown fail again. awardsCache is left in place for
        // ShowOpenGiftView to display.
        if (_userModel.awardsCache != null && GameManager.Instance != null && GameManager.Instance.User != null)
        {
            foreach (SystemAwardItem item in _userModel.awardsCache)
            {
                GameManager.Instance.User.GetAward(item, TrackGotSource.BakeActivity);

                if (item.type == SysteItemType.Diamond)
                {
                    _goldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, item.num, true);
                }
                else if (item.type == SysteItemType.Energy)
                {
                    _energyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(item.num, 0), true);
                }
                else if (item.type == SysteItemType.UnlimitEnergy)
                {
                    _energyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, item.num), true);
                }
            }

            _userModel.AddRewardCount(_userModel.lastLevelCakeGroup, 1);
            Tracker.Instance.TrackGotCookingRewards(_userModel.lastLevelCakeGroup, _userModel.GetRewardCount(_userModel.lastLevelCakeGroup), _userModel.GetTotalRewardCount(), _userModel.GetTotalCakeCount(), GetConfig().Id);
        }
    }

    public void ShowOpenGiftView(string giftBoxSkin)
    {
        // The box is placed in the effect holder at the origin with unit scale, and its Spine
        // skeleton takes the given skin.
        GameObject giftBoxObj = AssetUtility.InstantiatePrefab(GIFTBOX_PREFAB, true, true, true);
        if (giftBoxObj != null)
        {
            giftBoxObj.transform.SetParent(UIManager.Instance.GetHolderByType(UIHolderType.Effect));
            giftBoxObj.transform.localPosition = Vector3.zero;
            giftBoxObj.transform.localEulerAngles = Vector3.zero;
            giftBoxObj.transform.localScale = Vector3.one;
            giftBoxObj.GetComponent<SkeletonGraphic>().Skeleton.SetSkin(giftBoxSkin);

            OpenGiftView.Data data = new OpenGiftView.Data(_userModel.awardsCache, giftBoxObj.transform, _goldDelayInfo, _energyDelayInfo, null, string.Empty, true, string.Empty, string.Empty, string.Empty, null);
            PopupPanelManager.Current.ShowOpenGiftView(data);

            // The handler is registered each time a box opens; OnOpenGiftViewClosed removes it on
            // the matching close.
            QuabeRex.EventManager.RegisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);
        }
        else
        {
            // Without a prefab no view opens, so the cache and delay handles are dropped here
            // instead of on close.
            _userModel.awardsCache = null;
            ClearDelayInfos();
        }
    }

    private void OnOpenGiftViewClosed(RewardBoxSourceType sourceType)
    {
        // Other reward boxes raise the same event; only a baking close clears this state and
        // removes the handler.
        if (sourceType == RewardBoxSourceType.BakingActivity)
        {
            QuabeRex.EventManager.UnregisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);

            _userModel.awardsCache = null;
            ClearDelayInfos();
        }
    }
}
