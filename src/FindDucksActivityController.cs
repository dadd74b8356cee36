/*
 * Runs a daily duck-collecting activity. Ducks come from winning eligible levels or from ducks
 * found on the main map. Each duck goes first into a cache on the user model.
 * UpdateDucksCountAndCheckSendAwards then moves cached ducks one at a time into a running total
 * and grants an unlimited-energy award for every REWARD_DUCK_COUNT ducks. Each award also adds a
 * delay entry on the energy property view, and these entries are kept in _delayInfoEnergys until
 * ClearDelayInfos removes them. A daily counter caps collection at MAX_DUCK_COUNT_ONE_DAY and is
 * reset in Refresh when the local day changes. UpdateMapItemsStatus spawns, shows, hides or
 * destroys the map duck manager depending on the activity period and cutscene flags.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex;

public class FindDucksActivityController : ActivityController
{
    /// <summary>
    /// Ducks needed per energy award; e.g. ducksCount 10 with awardReceivedCount 1 gives 10/5 = 2
    /// &gt; 1, so one more award is due.
    /// </summary>
    public const int REWARD_DUCK_COUNT = 5;
    public const int ENEGY_TIME = 3600;
    /// <summary>
    /// Shared static award item; CheckBlockMapSceneAutoShow overwrites its num with ENEGY_TIME
    /// times the pending delay entry count before opening the energy popup, so num holds the value
    /// from the last such call.
    /// </summary>
    public static SystemAwardItem ENEGY_AWARD_ITEM = new SystemAwardItem(SysteItemType.UnlimitEnergy, 0, ENEGY_TIME);
    /// <summary>
    /// Daily cap on ducks from levels and map taps; checked in IsCanGetAwardsInLevel,
    /// FoundADuckInMap, UpdateMapItemsStatus and CheckBlockMapSceneAutoShow.
    /// </summary>
    public const int MAX_DUCK_COUNT_ONE_DAY = 120;

    public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/FindingDucks.prefab";
    public const string MAP_ENERGY_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/FindingDucksMapEnergyUI.prefab";
    public const string MAP_DUCK_PREFAB = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapDuck.prefab";
    public const string MAP_ENTRY_PREFAB = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapEntryIcon.prefab";
    public const string LV_BTN_IMG = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapDuckLevelIcon.png";
    public const string LV_REWARD_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/LvRewarDuckInfo.prefab";

    private FindDucksActivityUserModel _userModel = new FindDucksActivityUserModel();
    /// <summary>
    /// One entry per energy award granted since the last clear; while it is non-empty the activity
    /// cannot close, and the energy popup is offered on the map.
    /// </summary>
    private List<PropertyViewDelayInfo<EnergyStruct>> _delayInfoEnergys = new List<PropertyViewDelayInfo<EnergyStruct>>();

    public FindDucksActivityController()
        : base()
    {
    }

    public int GetDelayInfoEnergyCount()
    {
        return _delayInfoEnergys.Count;
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_Ducks;
    }

    public override System.String GetActivityName()
    {
        return "找鸭子活动";
    }

    public override string[] GetDownloadResNames()
    {
        return new string[] { "dailyeventfindingducks.ab" };
    }

    public override bool ContainsMapEntry()
    {
        return true;
    }

    public override bool ContainsLvBtnDeco()
    {
        return true;
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override ActivityEntry GetEntry()
    {
        return FindDucksActivityEntry.Instance;
    }

    public override ActivityMapPlayBtnDeco GetMapPlayBtnDeco()
    {
        return FindDucksActivityLvBtnDeco.Instance;
    }

    protected override bool GetIsMapItemsReady()
    {
        return FindDucksActivityMapDucksManager.instance != null;
    }

    public override bool IsCanGetAwardsInLevel(LevelStatus levelStatus)
    {      
        // Level wins stop yielding ducks once the daily count reaches the cap.
        return base.IsCanGetAwardsInLevel(levelStatus) && _userModel != null && _userModel.ducksCountOneDay < MAX_DUCK_COUNT_ONE_DAY;
    }

    protected override void OnInited()
    {
        // Drops delay entries left over from an earlier init before subscribing again.
        if (_delayInfoEnergys.Count > 0)
            ClearDelayInfos();

        // Map duck finds arrive through this named event, carrying the duck's screen position.
        EventManager.RegisterEvent<Vector3>("FindDucksActivityMapDucksManager.FoundADuckInMapEvent", FoundADuckInMap);
    }
    
    protected override void OnUserModelDeserialized()
    {
        // Nothing.
    }

    public override void OnUserLogin(bool launch)
    {
    }

    protected override void OnReadyToShowMapScene(MapType mapType)
    {
        // Do Nothing.
    }

    protected override void OnMapSceneShown(MapType mapType)
    {
        // Do Nothing.
    }

    protected override void OnPreStarted()
    {
        
    }

    protected override void OnStarted()
    {
        
    }

    public void ClearDelayInfos()
    {
        // Entries are removed only from the current user's energy view; with no current user the
        // list is left as it is.
        if (UserInfo.Current != null && _delayInfoEnergys.Count > 0)
        {
            foreach (PropertyViewDelayInfo<EnergyStruct> info in _delayInfoEnergys)
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(info);

            _delayInfoEnergys.Clear();
        }
    }

    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {
        // Outside the main map scene, or while visiting, ducks are hidden but the manager object
        // is kept.
        if (!GameManager.Instance.IsMainMapScene() || status == HopEnvStatus.Visit)
        {
            if (FindDucksActivityMapDucksManager.instance != null)
            {
                FindDucksActivityMapDucksManager.instance.HideDucks(true);
            }
            return;
        }

        // Ducks exist only while the period is between start and close and the close cutscene has
        // not finished; otherwise any manager is reset and destroyed immediately.
        if (ActivityManager.IsStarted2Closed(GetPeriod()) && !_userModel.isCloseCutsceneFinished)
        {
            if (FindDucksActivityMapDucksManager.instance == null)
            {
                // The manager prefab path and name are config format strings filled with the
                // current map; nothing is spawned on activity maps or when the asset fails to
                // load, and the null check below then skips the show/hide step.
                if (!GameManager.Instance.IsActivityMap())
                {
                    string prefabPath = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemPath(ActivityType.DailyEvent_Ducks), GameManager.Instance.User.CurrentMap.ToString());
                    string prefabName = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemName(ActivityType.DailyEvent_Ducks), GameManager.Instance.User.CurrentMap.ToString());
                    GameObject assetObj = AssetBundleManager.Instance.LoadAsset<GameObject>(prefabPath);
                    if (assetObj != null)
                    {
                        GameObject go = GameObject.Instantiate(assetObj);
                        go.name = prefabName;
                    }
                }
            }

            if (FindDucksActivityMapDucksManager.instance != null)
            {
                // Ducks are hidden with true before the opening cutscene finishes or after the
                // close cutscene triggers, and hidden with false once the daily cap is reached.
                if (_userModel.isOpenCutsceneFinished)
                {
                    if (_userModel.isCloseCutsceneTriggered)
                    {
                        FindDucksActivityMapDucksManager.instance.HideDucks(true);
                    }
                    else
                    {
                        if (_userModel.ducksCountOneDay < MAX_DUCK_COUNT_ONE_DAY)
                        {
                            FindDucksActivityMapDucksManager.instance.ShowDucks();
                        }
                        else
                        {
                            FindDucksActivityMapDucksManager.instance.HideDucks(false);
                        }
                    }
                }
                else
                {
                    FindDucksActivityMapDucksManager.instance.HideDucks(true);
                }
            }
        }
        else 
        {
            if (FindDucksActivityMapDucksManager.instance != null)
            {
                FindDucksActivityMapDucksManager.instance.Reset();
                GameObject.DestroyImmediate(FindDucksActivityMapDucksManager.instance.gameObject);
            }
        }
    }

    public void UpdateDucksCountAndCheckSendAwards()
    {
        // The cache size is captured first because the loop decrements ducksCache, so the loop
        // runs exactly once per duck cached at entry.
        int plusValue = _userModel.ducksCache;
        for (int i = 0; i < plusValue; i++)
        {
            _userModel.ducksCount++;
            _userModel.ducksCache--;

            // Checked per duck so that several awards can be granted in one call; e.g. ducksCount
            // 4, cache 6, awardReceivedCount 0: at 5, 5/5 = 1 > 0 grants one, and at 10, 10/5 = 2
            // > 1 grants another.
            if (_userModel.ducksCount / REWARD_DUCK_COUNT > _userModel.awardReceivedCount)
            {
                // Requires UserInfo.Current; the returned delay entry is kept so ClearDelayInfos
                // can remove it later.
                _delayInfoEnergys.Add(UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, ENEGY_TIME), true));  
                GameManager.Instance.User.GetAward(new SystemAwardItem(SysteItemType.UnlimitEnergy, 0, ENEGY_TIME), TrackGotSource.FindDucksActivity);
                Tracker.Instance.TrackGetDuckRewards(GetConfig().Id.ToString());
                _userModel.awardReceivedCount++;
            }
        }
    }

    protected override string GetStartCutscenePath(MapType mapType)
    {
        // Only House, Island and Downtown have cutscenes; any other map gets null.
        if (mapType == MapType.House)
        {
            return FindDucksConfig.Instance.staticItem.beginCutscene_House;
        }
        else if (mapType == MapType.Island)
        {
            return FindDucksConfig.Instance.staticItem.beginCutscene_Island;
        }
        else if (mapType == MapType.Downtown)
        {
            return FindDucksConfig.Instance.staticItem.beginCutscene_Downtown;
        }

        return null;
    }

    protected override string GetCloseCutscenePath(MapType mapType)
    {
        if (mapType == MapType.House)
        {
            return FindDucksConfig.Instance.staticItem.endCutscene_House;
        }
        else if (mapType == MapType.Island)
        {
            return FindDucksConfig.Instance.staticItem.endCutscene_Island;
        }
        else if (mapType == MapType.Downtown)
        {
            return FindDucksConfig.Instance.staticItem.endCutscene_Downtown;
        }

        return null;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
        // Paths are compared for the current map; the main UI opens only if the period is still
        // Started when the start cutscene ends, and the close cutscene path does nothing.
        if (cutscenePath == GetStartCutscenePath(GameManager.Instance.User.CurrentMap))
        {
            if (GetPeriod() == ActivityPeriod.Started)
                PopupPanelManager.Current.ShowFindDucksActivityMainUI(true);
        }
        else if (cutscenePath == GetCloseCutscenePath(GameManager.Instance.User.CurrentMap))
        {
            
        }
    }

    public override bool Refresh(float delta)
    {
        // The cross-day reset runs only on frames where the base refresh reports true.
        if (base.Refresh(delta))
        {
            // Check Cross Day.
            if (FindDucksActivityMapDucksManager.instance != null && TimeManager.IsCrossDayLocal(_userModel.lastPutDucksTime))
            {
                _userModel.lastPutDucksTime = QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
                _userModel.ducksCountOneDay = 0;
                _userModel.hasAlertedMaxDuckCount = false;
                
                FindDucksActivityMapDucksManager.instance.HideDucks(false);
                FindDucksActivityMapDucksManager.instance.Refresh();
                FindDucksActivityMapDucksManager.instance.ShowDucks();
            }

            return true;
        }

        return false;
    }

    private void ShowMaxDuckCountAlert()
    {
        if (PopupPanelManager.Current != null)
        {
            AlertInfo alertInfo = new AlertInfo();
            alertInfo.content = LangConfig.Current.GetLangByKey("DailyEvent_Ducks_tippop");
            PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_FindDucksActivityMaxDucks, alertInfo, AlertType.OK);

            // The flag is set only when a popup manager exists, so the alert is tried again later
            // otherwise.
            _userModel.hasAlertedMaxDuckCount = true;
        }
    }

    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
        // Cached ducks are credited here only when no fly animation is in flight (instanceCount
        // 0), for example ducks from level wins; map finds are credited in OnMapDuckFlyComplete.
        if (GameManager.Instance.IsActiveMainMapScene() && _userModel.ducksCache > 0 && FindDucksActivityMapDuckFly.instanceCount == 0)
        {
            if (GetIsCanShowMapEntry())
                FindDucksActivityEntry.Instance.AddOneDuck(true);

            UpdateDucksCountAndCheckSendAwards();
        }
    }

    public override bool CheckBlockMapSceneAutoShow(MapType mapType)
    {
        // Checks run in priority order and the first that shows something returns true: start
        // cutscene, daily-cap alert, energy popup, close cutscene.
        if (GameManager.Instance.IsActiveMainMapScene())
        {
            CinemaDirector.Cutscene startCutscene = CheckPlayStartCutscene();
            if (startCutscene != null)
            {
                Tracker.Instance.TrackOpenDuck(GetConfig().Id.ToString());
                return true;
            }

            // The cap alert shows once per day, and only after every cached duck is credited and
            // the energy entries are cleared.
            if (_userModel.ducksCountOneDay >= MAX_DUCK_COUNT_ONE_DAY && !_userModel.hasAlertedMaxDuckCount && _userModel.ducksCache == 0 && _delayInfoEnergys.Count == 0)
            {
                ShowMaxDuckCountAlert();
                return true;
            }

            if (_delayInfoEnergys.Count > 0 && FindDucksActivityEntry.Instance != null && !FindDucksActivityEntry.Instance.isPlayingAnim)
            {
                // E.g. two pending entries set num to 7200.
                ENEGY_AWARD_ITEM.num = ENEGY_TIME * _delayInfoEnergys.Count;
                PopupPanelManager.Current.ShowFindDucksActivityMapEnegyUI();
                return true;
            }

            CinemaDirector.Cutscene endCutscene = CheckPlayCloseCutscene();
            if (endCutscene != null)
            {
                return true;
            }
        }

        return false;
    }

    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
		// Cheat mode also admits other level types besides main and bonus levels.
		if (GameManager.Instance.IsCheat)
			return levelStatus != null && (levelStatus.IsMainOrBonusLevel() || levelStatus.IsOtherLevel());
		else
			return levelStatus != null && levelStatus.IsMainOrBonusLevel();
    }

    public override void OnEnteredLevelScene(LevelStatus levelStatus)
    {
        
    }

    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            _userModel.isOncePlayedLevel = true;
        }
    }

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            // A win only caches the duck and counts it toward the daily cap; the total and awards
            // update later in CheckNoBlockMapSceneAutoShow.
            _userModel.ducksCache ++;
            _userModel.ducksCountOneDay ++;
            Tracker.Instance.TrackGetDuck("1", "0", GetConfig().Id.ToString());
        }
    }

    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
        
    }

    public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
    {
        
    }

    private void FoundADuckInMap(Vector3 ScreenPos)
    {
        // Finds after the cap is reached are ignored entirely.
        if (_userModel.ducksCountOneDay < MAX_DUCK_COUNT_ONE_DAY)
        {
            _userModel.ducksCache ++;
            _userModel.ducksCountOneDay ++;

            Tracker.Instance.TrackGetDuck("1", "1", GetConfig().Id.ToString());

            FindDucksActivityMapDuckFly fly = FindDucksActivityMapDuckFly.Create();
            fly.Play(ScreenPos, OnMapDuckFlyComplete);

            // Reaching the cap refreshes map items at once so the remaining ducks are hidden.
            if (_userModel.ducksCountOneDay >= MAX_DUCK_COUNT_ONE_DAY)
            {
                UpdateMapItemsStatus(HopEnvController.Current.Status);
            }
        }
    }

    private void OnMapDuckFlyComplete()
    {
        // Credits the cached duck and any due award before the entry icon animates.
        UpdateDucksCountAndCheckSendAwards();

        // Play anim in entry icon.
        if (FindDucksActivityEntry.Instance != null)
        {
            FindDucksActivityEntry.Instance.AddOneDuck(false);
        }
    }

    protected override bool GetIsCanClose()
    {
        // Closing requires time up, no cached ducks, no pending delay entries and, when the entry
        // is shown, no entry animation playing.
        if (_userModel.timeLeft <= 0)
        {
            // Time up but still has delayInfos.
            if (_userModel.ducksCache > 0 || _delayInfoEnergys.Count > 0)
            {
                return false;
            }

            // Map entry is exist.
            if (GetIsCanShowMapEntry() && GetEntry().isPlayingAnim)
            {
                return false;
            }

            return true;
        }

        return false;
    }

    protected override void OnClosed(bool byServer)
    {
        // Remaining cached ducks are credited on close, granting any awards still due.
        UpdateDucksCountAndCheckSendAwards();
    }

    protected override void OnKilled()
    {
        // Nothing.
    }

    protected override bool IsEverythingFinished()
    {
        // The activity counts as finished only after its close cutscene has finished.
        return _userModel.isCloseCutsceneFinished;
    }
}
