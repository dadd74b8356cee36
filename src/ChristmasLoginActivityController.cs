/*
 * Runs the Christmas login activity. Each day since the configured open time unlocks one more
 * award day, up to 14, and winning a main or bonus level collects the next unlocked day. The
 * counters live in ChristmasLoginActivityUserModel: mayGetCount is refreshed from the open day
 * when the activity starts and when the map shows, and alreadyGetCount rises on level wins. When
 * the map shows, CheckBlockMapSceneAutoShow picks one thing to show in a fixed order: start
 * cutscene, tutorial panel, progress panel, missed day cutscene, close cutscene. Finished start
 * and end cutscenes lead to the tutorial flag and to the award collect view, and
 * UpdateMapItemsStatus creates, hides or destroys the map object driven by
 * ChristmasActivityMapController.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using Spine.Unity;
using DG.Tweening;
using CinemaDirector;
using QuabeRex.Utils;


/// <summary>
/// One day's config row: the day it applies to, skin lists per map, and cutscene names for the
/// house, the opened island and the locked island.
/// </summary>
[System.Serializable]
public struct ChristmasLoginItem
{
    public int day;
    public List<string> skinMansion;
    public List<string> skinIsland;
    public string houseCutscene;
    public string islandUnlockCutscene;
    public string islandLockCutscene;

    public ChristmasLoginItem(int dayValue, List<string> skinMansionValue, List<string> skinIslandValue, string houseCutsceneValue, string islandUnlockCutsceneValue, string islandLockCutsceneValue)
    {
        day = dayValue;
        skinMansion = skinMansionValue;
        skinIsland = skinIslandValue;
        houseCutscene = houseCutsceneValue;
        islandUnlockCutscene = islandUnlockCutsceneValue;
        islandLockCutscene = islandLockCutsceneValue;
    }
}



public class ChristmasLoginActivityController : ActivityController
{
    public const string LEVEL_START_UI_PREFAB = "Assets/Art/AbResources/Activity/ChristmasLogin/CharstmasStartBox.prefab";
    public const string UI_LEVEL_CONGRADULATIONS = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLogincongratulation.prefab";
    public const string LEVEL_ADD_FIVE = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLoginAdd5.prefab";
    public const string PREOPEN_UI_PREFAB = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLoginMain.prefab";
    public const string TIPS_UI_PREFAB = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLoginMain.prefab";
    public const string LOGIN_UI_PREFAB = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLoginCalendar.prefab";
    public const string ENTRY_UI_PREFAB = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLoginEntry.prefab";
    public const string EVENT_STATE_CHANGED = "ChristmasLoginActivityController.StateChanged";
    public const string CHRISTMAS_MAP_PREFAB = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasMap.prefab";

    /// <summary>
    /// Number of award days; it is also the length of the per-day cutscene flag list and the cap on
    /// mayGetCount.
    /// </summary>
    public const int MAX_GET_COUNT = 14;
    public const int ENEGY_TIME = 7200;//圣诞登录活动 无限体力的时间
    /// <summary>
    /// Set when a start cutscene finishes while the activity is running; CheckBlockMapSceneAutoShow
    /// consumes it to show the intro panel once.
    /// </summary>
    private bool _isCanShowTutoUI;

    private ChristmasLoginActivityUserModel _userModel = new ChristmasLoginActivityUserModel();

    /// <summary>
    /// The four end rewards shown in the collect view after any end cutscene; filled in OnInited.
    /// </summary>
    private List<SystemAwardItem> _awardsConf = new List<SystemAwardItem>();

    /// <summary>
    /// 能否领取
    /// </summary>
    /// <returns></returns>
    public bool IsCanGetAward()
    {
        if (_userModel == null)
        {
            return false;
        }
        if (GetPeriod() != ActivityPeriod.Started)
        {
            return false;
        }
        if (GetStatus() != ActivityStatus.Normal)
        {
            return false;
        }

        // Some unlocked day must remain uncollected. For example, mayGetCount 3 with
        // alreadyGetCount 3 gives false until a new day raises mayGetCount to 4.
        if (_userModel.alreadyGetCount >= _userModel.mayGetCount)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 应该打开奖励第几天
    /// </summary>
    /// <returns></returns>
    public int GetAwardDay()
    {
        if (!IsCanGetAward())
        {
            return (-1);
        }
        // With alreadyGetCount 2 and an award available, this returns 3, the day to open next; -1
        // means there is nothing to collect.
        return _userModel.alreadyGetCount + 1;
    }

    /// <summary>
    /// 已经解锁函数 判断未来是否触发活动的时候 初始化相关资源用
    /// </summary>
    /// <returns></returns>
    public bool CanShow()
    {
        // True while pre-started or started once IsResReady holds, so resources can be prepared
        // before the activity opens.
        return 
            (GetPeriod() == ActivityPeriod.PreStarted || GetPeriod() == ActivityPeriod.Started) &&
            ActivityManager.Instance != null &&
            IsResReady;
    }

    public ChristmasLoginItem GetXmasLoginConfigItemByDay(int dayValue)
    {
        // Returns the first config row whose day matches; with no match it returns a default
        // struct with day 0 and null lists and names.
        ChristmasLoginItem item;
        item = new ChristmasLoginItem();
        for (int i = 0; i < ChristmasLoginConfig.Instance.configItems.Count; i++)
        {
            if (ChristmasLoginConfig.Instance.configItems[i].day == dayValue)
            {
                item = ChristmasLoginConfig.Instance.configItems[i];
                return item;
            }
        }
        return item;
    }

    /// <summary>
    /// 获取将要播放的过渡动画
    /// </summary>
    /// <param name="dayValue"></param>
    /// <returns></returns>
    public string GetWillPlayCutScenePath(int dayValue)
    {
        // The cutscene name depends on the current map. The house uses the house name, and the
        // island uses the unlocked or locked name depending on whether the gate task is finished.
        // Any other map returns null, which callers treat as nothing to play.
        string pathValue, nameValue;

        if (GameManager.Instance.User.CurrentMap == MapType.House)
        {
            nameValue = GetXmasLoginConfigItemByDay(dayValue).houseCutscene;
        }
        else if (GameManager.Instance.User.CurrentMap == MapType.Island)
        {
            if (GameManager.Instance.User.GetTaskInfo("T_IMEntranceEnterGate").Status == TaskStatus.Finish)
            {
                nameValue = GetXmasLoginConfigItemByDay(dayValue).islandUnlockCutscene;
            }
            else
            {
                nameValue = GetXmasLoginConfigItemByDay(dayValue).islandLockCutscene;
            }
        }
        else
        {
            return null;
        }

        // The name becomes an asset path; for example, a name X gives the Cutscenes folder path
        // ending in X.prefab.
        pathValue = string.Format("Assets/Art/AbResources/Activity/ChristmasLogin/Cutscenes/{0}.prefab",nameValue);

        return pathValue;
    }

    //
    // ActivityController
    // 
    public override bool ContainsMapEntry() { return false; }
    public override bool ContainsLvBtnDeco() { return false; }
    /// <summary>
    /// Bundles that must be downloaded before the activity can show: the activity bundle, the
    /// entrance prefab bundle, and each room bundle listed for IMEntrance.
    /// </summary>
    public override string[] GetDownloadResNames()
    {
        List<string> resList = new List<string>();

        resList.Add("christmasloginactivity.ab");
        resList.Add("imentranceprefab.ab");
        var entranceAbs = RoomAbInfo.roomAbs["IMEntrance"];
        for (int i = 0; i < entranceAbs.Length; ++i)
        {
            resList.Add(entranceAbs[i]);
        }

        return resList.ToArray();
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.ChristmasLogin;
    }

    public override string GetActivityName()
    {
        return "圣诞登录活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override ActivityEntry GetEntry()
    {
        return null;
    }

    public override ActivityMapPlayBtnDeco GetMapPlayBtnDeco()
    {
        return null;
    }

    protected override bool GetIsMapItemsReady()
    {
        // Map items count as ready once a ChristmasActivityMapController instance exists.
        return ChristmasActivityMapController.Current != null;
    }

    /// <summary>
    /// The start cutscene is picked by map type and, on the island, by the gate task; other maps
    /// have none.
    /// </summary>
    protected override string GetStartCutscenePath(MapType mapType)
    {
        if (mapType == MapType.House)
        {
            return ChristmasLoginCommonConfig.Current.cutsceneBeginHouse;
        }
        else if (mapType == MapType.Island)
        {
            if (GameManager.Instance.User.GetTaskInfo("T_IMEntranceEnterGate").Status == TaskStatus.Finish)
            {
                return ChristmasLoginCommonConfig.Current.cutsceneBeginIsland;
            }
            else
            {
                return ChristmasLoginCommonConfig.Current.cutsceneBeginIslandLock;
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The end cutscene is picked by map, by the gate task on the island, and by whether all days
    /// were collected. Only an exact count of MAX_GET_COUNT selects the unlock-all variant.
    /// </summary>
    protected override string GetCloseCutscenePath(MapType mapType)
    {
        if (mapType == MapType.House)
        {
            if (_userModel != null && _userModel.alreadyGetCount == MAX_GET_COUNT)
            {
                return ChristmasLoginCommonConfig.Current.cutsceneEndHouseUnlockAll;
            }
            else
            {
                return ChristmasLoginCommonConfig.Current.cutsceneEndHouseNoUnlockAll;
            }
           
        }
        else if (mapType == MapType.Island)
        {
            if (GameManager.Instance.User.GetTaskInfo("T_IMEntranceEnterGate").Status == TaskStatus.Finish)
            {
                if (_userModel != null && _userModel.alreadyGetCount == MAX_GET_COUNT)
                {
                    return ChristmasLoginCommonConfig.Current.cutsceneEndIslandUnlockAll;
                }
                else
                {
                    return ChristmasLoginCommonConfig.Current.cutsceneEndIslandNoUnlockAll;
                }
               
            }
            else
            {
                if (_userModel != null && _userModel.alreadyGetCount == MAX_GET_COUNT)
                {
                    return ChristmasLoginCommonConfig.Current.cutsceneEndLockIslandUnlockAll;
                }
                else
                {
                    return ChristmasLoginCommonConfig.Current.cutsceneEndLockIslandNoUnlockAll;
                }
                
            }
        }
        else
        {
            return null;
        }
    }

    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        // In cheat mode, other level types also count as activity levels.
        if (GameManager.Instance.IsCheat)
        {
            return levelStatus != null && (levelStatus.IsMainOrBonusLevel() || levelStatus.IsOtherLevel());
        }
        return levelStatus != null && levelStatus.IsMainOrBonusLevel();
    }

    public override bool IsNeedShowLevelAwardsUI(LevelStatus levelStatus)
    {
        return IsCanGetAwardsInLevel(levelStatus);
    }

    protected override void OnInited()
    {
        _awardsConf.Clear();
        // Unlimited energy for ENEGY_TIME plus one of each of three start props; every item is
        // then tagged with this activity as its tracking source.
        _awardsConf.Add(new SystemAwardItem(SysteItemType.UnlimitEnergy, 0, ENEGY_TIME));
        _awardsConf.Add(new SystemAwardItem(SysteItemType.StartProp, StartPropType.Square, 1));
        _awardsConf.Add(new SystemAwardItem(SysteItemType.StartProp, StartPropType.ColorBomb, 1));
        _awardsConf.Add(new SystemAwardItem(SysteItemType.StartProp, StartPropType.Stripe, 1));

        foreach (var awardItem in _awardsConf)
        {
            awardItem.trackSource = TrackGotSource.ChristmasLoginActivity;
        }
    }

    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {
        // Off the main map, or while visiting, the map object is only hidden, not destroyed.
        if (!GameManager.Instance.IsMainMapScene() || status == HopEnvStatus.Visit)
        {
            if (ChristmasActivityMapController.Current != null)
            {
                ChristmasActivityMapController.Current.gameObject.SetActive(false);
            }
            return;
        }
        // The map object exists only from start to close while the close cutscene has not
        // finished; outside that window it is destroyed.
        if (ActivityManager.IsStarted2Closed(GetPeriod()) && !_userModel.isCloseCutsceneFinished)
        {
            if (ChristmasActivityMapController.Current == null)
            {
                GameObject christmasPrefab = AssetBundleManager.Instance.LoadAsset<GameObject>(CHRISTMAS_MAP_PREFAB);
                if (christmasPrefab != null)
                {
                    GameObject christMap = GameObject.Instantiate(christmasPrefab);
                    christMap.name = "ChristmasMap";

                    // Kept across scene loads so that the same instance serves later map visits.
                    GameObject.DontDestroyOnLoad(christMap);
                }
                else
                {
                    MTDebug.LogError(CHRISTMAS_MAP_PREFAB + " has downloaded but load failed!");
                }
            }

            // Instantiating a prefab that carries the controller runs its Awake, which sets
            // Current, so this also reaches a newly created instance. It stays hidden until the
            // open cutscene has been triggered.
            if (ChristmasActivityMapController.Current != null)
                ChristmasActivityMapController.Current.gameObject.SetActive(_userModel.isOpenCutsceneTriggered);
        }
        else
        {
            if (ChristmasActivityMapController.Current != null)
            {
                GameObject.DestroyImmediate(ChristmasActivityMapController.Current.gameObject);
            }
        }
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
        
    }

    protected override void OnPreStarted()
    {
        EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
    }

    protected override void OnStarted()
    {
        ChristmasOverModel chrisMentModel = GameManager.Instance.User.GetDataModel<ChristmasOverModel>();
        // The over cutscene time becomes the current time plus the remaining activity time plus
        // the configured duration.
        chrisMentModel.SetOverCutsceneTime((long)_userModel.timeLeft);
        // Recomputed here and in CheckNoBlockMapSceneAutoShow because the number of unlocked days
        // grows with real time.
        _userModel.mayGetCount = GetAlreadyOpenDay();
        EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
    }

    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
        // Cleared at level start so that a level that is not won does not show the progress panel
        // on return.
        _userModel.isCanUpdateProgress = false;
    }

    public override void OnEnteredLevelScene(LevelStatus levelStatus)
    {
    }

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            // A win adds at most one day and never goes past the unlocked count. For example, with
            // 2 collected and 2 unlocked, a win adds nothing.
            if (_userModel.alreadyGetCount < _userModel.mayGetCount)
            {
                _userModel.alreadyGetCount++;
                // Makes the next map show open the progress panel, and makes
                // BeforeEnterLoadingAnim hide top objects.
                _userModel.isCanUpdateProgress = true;

				ChristmasOverModel chrisModel = GameManager.Instance.User.GetDataModel<ChristmasOverModel>();
				// Mirrored into the over model, which is saved separately from this activity
				// model.
				chrisModel.SetProgress(_userModel.alreadyGetCount);

                Tracker.Instance.TrackChristmasDecoration(_userModel.alreadyGetCount.ToString(), _userModel.mayGetCount.ToString(), _userModel.timeLeft.ToString());
            }
        }
    }

    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
    }

    public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
    {
    }

    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
        _userModel.mayGetCount = GetAlreadyOpenDay();
        EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
    }

    public override bool CheckBlockMapSceneAutoShow(MapType mapType)
    {
        // Steps are checked in priority order, and the first that shows something returns true,
        // which blocks other map popups. The remaining steps wait for a later call.
        if (CheckPlayStartCutscene() != null)
        {
            return true;
        }

        // Shown once for each finished start cutscene because the flag is cleared before showing.
        if (_isCanShowTutoUI && PopupPanelManager.Current != null)
        {
            _isCanShowTutoUI = false;
            PopupPanelManager.Current.ShowChristmasLoginActivityPreUI(false);
            return true;
        }

        // After a win that collected a day, the main panel opens once on the active main map.
        if (_userModel.isCanUpdateProgress && GameManager.Instance.IsActiveMainMapScene())
        {
            _userModel.isCanUpdateProgress = false;
            PopupPanelManager.Current.ShowChristmasLoginActivityMainUI(true);
            return true;
        }
        
        if (CheckMissCutscene() && GameManager.Instance.IsActiveMainMapScene())
        {
            // Plays the cutscene for the last collected day. For example, with alreadyGetCount 3
            // it plays day 3's cutscene and marks index 2, so CheckMissCutscene returns false
            // until another day is collected.
            string cutscenePath = GetWillPlayCutScenePath(_userModel.alreadyGetCount);
            if (string.IsNullOrEmpty(cutscenePath))
            {
                // Maps other than the house and the island give a null path, so nothing is played
                // or marked.
                return false;
            }
            PlayCutscene(cutscenePath,CutsceneStartType.Event);
            _userModel.cutsceneFinishStateList[_userModel.alreadyGetCount - 1] = true;
            return true;
        }

        if (CheckPlayCloseCutscene() != null)
        {
            return true;
        }

        return false;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
        // After a start cutscene, the tutorial panel is queued and listeners are refreshed only
        // while the activity is running.
        if (cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneBeginHouse||
            cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneBeginIsland||
            cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneBeginIslandLock)
        {
            if (GetPeriod() == ActivityPeriod.Started)
            {
                _isCanShowTutoUI = true;
                EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
            }
        }

        // Any of the six end cutscenes opens the collect view with the four end rewards.
        if (cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneEndHouseUnlockAll|| 
            cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneEndHouseNoUnlockAll||
            cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneEndIslandUnlockAll|| 
            cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneEndIslandNoUnlockAll||
            cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneEndLockIslandUnlockAll||
            cutscenePath == ChristmasLoginCommonConfig.Current.cutsceneEndLockIslandNoUnlockAll)
        {
            var collectData = new CollectAwardsView.CollectAwardsViewData(
                _awardsConf,
                RewardBoxSourceType.ChristmasLoginActivity,
                null,
                string.Empty,
                true,
                string.Empty,
                string.Empty,
                string.Empty);
            PopupPanelManager.Current.ShowCollectAwardsView(collectData);
        }
    }

    protected override bool GetIsCanClose()
    {
        // Closing waits until the remaining time has run out.
        return _userModel.timeLeft <= 0;
    }

    protected override void OnClosed(bool byServer)
    {
        EventManager.ExecuteEvent(EVENT_STATE_CHANGED);
    }


    protected override void OnKilled()
    {
    }

    protected override bool IsEverythingFinished()
    {
        // The activity counts as finished only after its close cutscene has completed.
        return _userModel.isCloseCutsceneFinished;
    }

    // 已经开启第几天
    private int GetAlreadyOpenDay()
    {
        int day;
        bool crossDay = false;
        // When IsCrossDay reports a crossing since the configured open time, the returned day
        // count plus one is unlocked; for example, 5 gives 6, and 20 is capped at 14. Otherwise
        // only the first day is open.
        crossDay = TimeManager.IsCrossDay(_userModel.lastRefreshTime, ActivityManager.Instance.GetConfigOpenTime(ActivityType.ChristmasLogin), 3, out day);
        if (crossDay)
        {
            int canGetDay = day + 1;
            return Math.Min(canGetDay, MAX_GET_COUNT);
        }
        else
        {
            return 1;
        }
    }

    // 是否 错失播放圣诞物件播放剧组的机会
    private bool CheckMissCutscene()
    {
        bool isMissFlag = false;
        // With nothing collected, there is no day whose cutscene could have been missed.
        if (_userModel.alreadyGetCount <= 0)
        {
            return false;
        }
        // Index alreadyGetCount - 1 holds the flag for the most recently collected day; false
        // means its cutscene has not played.
        bool playState = _userModel.cutsceneFinishStateList[_userModel.alreadyGetCount - 1];
        if (playState)
        {
            isMissFlag = false;
        }
        else
        {
            isMissFlag = true;
        }
        return isMissFlag;
    }

}
