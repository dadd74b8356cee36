/*
 * Runs a time-limited house decoration activity. It credits inspiration earned in eligible levels
 * to the shared house data model, keeps the first configured house's record in step with the
 * activity's open and closed state, and chooses which mail, prompt or close cutscene blocks the
 * map from auto-showing. Inspiration won in a level is added to the house data at once and held in
 * _lastLevelWinAddedInspiration until the next map scene shows, where its animation plays and the
 * counter is reset. The opening and closing cutscene flags on _userModel are set from the
 * house-key event, start, user-model load and deserialization, so a house already unlocked or
 * finished does not replay them. Config updates are refused while the activity is underway.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

public class TimeLimitedDecorActivityController : ActivityController
{
    public const string LEVEL_INSPIRATION_EFFECT = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/LevelGridInspiration.prefab";
    public const string LEVEL_QUIT_CONFIRM = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedGiveUp.prefab";
    
    private TimeLimitedDecorActivityUserModel _userModel = new TimeLimitedDecorActivityUserModel();
    /// <summary>
    /// Inspiration already credited for the current level. It is zeroed at level start and again
    /// once a map scene has played its animation, so a positive value means an animation is still
    /// due.
    /// </summary>
    private int _lastLevelWinAddedInspiration = 0;
    /// <summary>
    /// Set only by the feedback-hide event handler. The decor map plays the close cutscene only
    /// after this is true.
    /// </summary>
    private bool _playedHouseCompleteFeedBack = false;

    private TimeLimitedDecorHouseUserDataModel _houseDataModel;
    /// <summary>
    /// Fetches the house data model from the current user on first use and caches it for every
    /// later call.
    /// </summary>
    private TimeLimitedDecorHouseUserDataModel houseDataModel
    {
        get
        {
            if (_houseDataModel == null)
            {
                _houseDataModel = GameManager.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
            }

            return _houseDataModel;
        }
    }

    /// <summary>
    /// Delay entry added to the inspiration property view before the decor map shows;
    /// OnMapSceneShown removes it before playing the add animation.
    /// </summary>
    private PropertyViewDelayInfo<int> _addInspirationDelayInfo;

    private void OnDecorFeedBackFinished()
    {
        // Becomes true only if every object of the first configured house is unlocked when the
        // feedback box hides.
        this._playedHouseCompleteFeedBack = GetDefaultHouseInfo().UnlockedAllObjs();
    }

    private void OnGotHouseKey(string houseId)
    {
        // Reacts only to the activity's own first house; keys for other houses leave the handler
        // registered.
        if (houseId == GetDefaultHouseInfo().config.houseId)
        {
            // The handler unregisters itself, so it marks the opening cutscene done, unlocks
            // characters and refreshes residents only once.
            EventManager.UnregisterEvent<string>("TLDActivity.GotHouseKey", OnGotHouseKey);
            _userModel.isOpenCutsceneTriggered = true;
            _userModel.isOpenCutsceneFinished = true;
            
            CheckUnlockCharacters();
            RefreshResidentElements();
        }
    }
    
    protected override void OnInited()
    {
        _playedHouseCompleteFeedBack = false;
        
        // Each handler is removed before it is added, so repeated init calls do not stack
        // duplicate handlers.
        EventManager.UnregisterEvent("TimeLimitedDecorFeedback_Box_Hide_event", OnDecorFeedBackFinished);
        EventManager.RegisterEvent("TimeLimitedDecorFeedback_Box_Hide_event", OnDecorFeedBackFinished);

        EventManager.UnregisterEvent<string>("TLDActivity.GotHouseKey", OnGotHouseKey);
        EventManager.RegisterEvent<string>("TLDActivity.GotHouseKey", OnGotHouseKey);
    }

    #region 主地图相关

    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {
    }

    public override bool ContainsMapEntry()
    {
        return true;
    }

    public override bool ContainsLvBtnDeco()
    {
        return true;
    }

    public override string[] GetDownloadResNames()
    {
        var resNames = new List<string>();
        // The activity bundle is always listed; room bundles are added only when at least one
        // house id is configured, and only for the first one.
        resNames.Add("timelimiteddecoractivity.ab");

        if (GetConfig().UnlockHouseIds != null && GetConfig().UnlockHouseIds.Length > 0)
        {
            var houseId = GetConfig().UnlockHouseIds[0];
            // The house id must match a MapType member name, ignoring case, as the house config
            // reads it; otherwise Enum.Parse throws.
            var houseConfig = System.Enum.Parse(typeof(MapType), houseId, true);
            resNames.AddRange(AreaConfig.GetAllNeedRoomAbs((MapType) houseConfig));
        }

        return resNames.ToArray();
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.TimeLimitedDecor;
    }

    public override string GetActivityName()
    {
        return "限时装饰活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override ActivityEntry GetEntry()
    {
        return TimeLimitedDecorActivityEntry.Instance;
    }

    public override ActivityMapPlayBtnDeco GetMapPlayBtnDeco()
    {
        return TimeLimitedDecorActivityBtnDeco.Instance;
    }

    protected override bool GetIsMapItemsReady()
    {
        return true;
    }

    protected override string GetStartCutscenePath(MapType mapType)
    {
        return null;
    }

    protected override string GetCloseCutscenePath(MapType mapType)
    {
        // The cutscene name depends on the first house id, the map type and whether all house
        // objects are unlocked; a null or empty name means no cutscene, and a name such as X
        // becomes the path .../Cutscenes/X.prefab.
        var cutsceneName = TimeLimitedDecorActivityCutsceneConf.Instance.GetCutsceneName(
            GetConfig().UnlockHouseIds[0], mapType, IsAllHouseObjsUnlocked());
        if (string.IsNullOrEmpty(cutsceneName))
        {
            return null;
        }
        return string.Format("Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/Cutscenes/{0}.prefab", cutsceneName);
    }
    #endregion

    #region 关卡相关

    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        // Cheat mode also admits the other level types; a null status is never available.
        if (GameManager.Instance.IsCheat)
        {
            return levelStatus != null && (levelStatus.IsMainOrBonusLevel() || levelStatus.IsOtherLevel());
        }
        return levelStatus != null && levelStatus.IsMainOrBonusLevel();
    }

    public override bool IsNeedShowLevelAwardsUI(LevelStatus levelStatus)
    {
        return base.IsCanGetAwardsInLevel(levelStatus);
    }
    #endregion

    #region 事件

    protected override void OnUserModelDeserialized()
    {
        // Makes sure the first configured house has a record, creating one that uses the config
        // open time when none exists.
        if (GetConfig().UnlockHouseIds.Length > 0)
        {
            var houseId = GetConfig().UnlockHouseIds[0];
            var houseInfo = houseDataModel.GetHouseInfo(houseId);
            if (houseInfo == null)
            {
                houseInfo = houseDataModel.AddUnlockHouse(houseId, GetConfig().OpenTime);
            }

            // A zero unlock timestamp is filled in from the config open time.
            if (houseInfo.unlockedTimestamp == 0)
            {
                houseInfo.unlockedTimestamp = GetConfig().OpenTime;
            }

            // The house's open flag mirrors whether the activity is still open.
            houseInfo.isOpen = !_userModel.isClosed;
            if (houseInfo.gotHouseKey)
            {
                houseDataModel.lastVisitedHouseId = houseId;
            }
        }

        var defaultHouseInfo = GetDefaultHouseInfo();
        // A house that is already complete on load closes the activity at once and marks every
        // cutscene flag as done, so neither the opening nor the closing cutscene plays.
        if (defaultHouseInfo != null && defaultHouseInfo.UnlockedAllObjs() && !_userModel.isClosed)
        {
            _userModel.isClosed = true;
            
            // 如果是已完成的活动则不需要播放的cutscene
            _userModel.isCompleted = true;
            _userModel.isOpenCutsceneTriggered = true;
            _userModel.isOpenCutsceneFinished = true;
            
            _userModel.isCloseCutsceneFinished = true;
            _userModel.isCloseCutsceneTriggered = true;
                
            // 清理灵感和关闭房子
            _houseDataModel.ClearInspiration();
            defaultHouseInfo.isOpen = false;
        }
        // This also covers an activity that was closed before this load.
        if (_userModel.isClosed && GameManager.Instance.IsMainMapScene())
        {
            // 已关闭且是在主地图打开则需要触发关闭Cutscene，那边确保前置步骤播完了，直接触发结束活动
            _userModel.isCloseCutsceneTriggered = true;
        }
    }

    public override void OnUserLogin(bool launch)
    {
    }

    protected override void OnReadyToShowMapScene(MapType mapType)
    {
        // Only on the decor map, and only when a level win still has inspiration to show.
        if (_lastLevelWinAddedInspiration > 0 && GameManager.Instance.IsTimeLimitedDecorMap())
        {
            houseDataModel.TryCreateInspirationPropertyView();
            var propertyView = UserInfo.Current.currShowingStarPropertyView as TimeLimitedDecoActivityInspirationPropertyView;
            if (propertyView != null)
            {
                // The entry has a float.MaxValue duration and carries the pending amount; it stays
                // until OnMapSceneShown removes it.
                _addInspirationDelayInfo = propertyView.AddDelayInfo(
                    float.MaxValue, _lastLevelWinAddedInspiration, false);
            }
        }
    }

    protected override void OnMapSceneShown(MapType mapType)
    {
        if (GameManager.Instance.IsMainMapScene())
        {
            // On the main map the entry plays the animation. On the decor map the delay entry is
            // removed first and the property view plays it. Both paths zero the counter so it
            // plays once.
            if (_lastLevelWinAddedInspiration > 0 )
            {
                if (TimeLimitedDecorActivityEntry.Instance != null)
                {
                    TimeLimitedDecorActivityEntry.Instance.PlayAddInspirationAnim(_lastLevelWinAddedInspiration);
                }

                _lastLevelWinAddedInspiration = 0;
            }
        }
        else if (GameManager.Instance.IsTimeLimitedDecorMap())
        {
            if (_lastLevelWinAddedInspiration > 0)
            {
                var propertyView = UserInfo.Current.currShowingStarPropertyView as TimeLimitedDecoActivityInspirationPropertyView;
                if (propertyView != null)
                {
                    if (_addInspirationDelayInfo != null)
                    {
                        propertyView.RemoveDelayInfo(_addInspirationDelayInfo);
                        _addInspirationDelayInfo = null;
                    }
                    propertyView.PlayAddInspirationAnim(_lastLevelWinAddedInspiration);
                }

                _lastLevelWinAddedInspiration = 0;
            }
        }
    }

    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
        _lastLevelWinAddedInspiration = 0;
    }

    public override void OnEnteredLevelScene(LevelStatus levelStatus)
    {
    }

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        // Only levels that can award the activity count; the level's logged inspiration is
        // credited immediately.
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            _lastLevelWinAddedInspiration = LevelController.Current.levelLog.inspiration;
            houseDataModel.AddInspiration(_lastLevelWinAddedInspiration, AddInspirationSource.LevelWin);
        }
    }

    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
        // Credits only what the log gained since the win was recorded, e.g. 5 credited on win and
        // a log of 8 now adds 3 and records 8. When the win step added nothing, the whole logged
        // amount is added here.
        var addInspirationNum = LevelController.Current.levelLog.inspiration - _lastLevelWinAddedInspiration;
        if (addInspirationNum > 0)
        {
            _lastLevelWinAddedInspiration = LevelController.Current.levelLog.inspiration;
            houseDataModel.AddInspiration(addInspirationNum, AddInspirationSource.LevelWin);
        }
    }

    public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
    {
    }

    #endregion

    public override void SetConfigData(MTJSONObject data)
    {
        // Once the opening cutscene has been triggered, new config is ignored until the close
        // cutscene has finished.
        if (GetUserModel().isOpenCutsceneTriggered && !IsEverythingFinished())
        {
            return;
        }
        
        base.SetConfigData(data);
        // Cleared so the next resource lookup is built from the new config rather than the
        // previous one.
        _downloadResNames = null;
    }

    public override void SetUserModel(MTJSONObject data, long serverTime)
    {
        base.SetUserModel(data, serverTime);

        // A house key already held on load marks the opening cutscene as done so it is not
        // replayed.
        if (GetDefaultHouseInfo().gotHouseKey)
        {
            _userModel.isOpenCutsceneTriggered = true;
            _userModel.isOpenCutsceneFinished = true;
        }
    }

    protected override void OnPreStarted()
    {
        // 主地图会自动显示，所以主地图的cutscene不需要特殊处理
    }

    protected override void OnStarted()
    {
        // Inspiration left over from a previous run is cleared whenever the activity starts.
        houseDataModel.ClearInspiration();

        // Takes the same steps as the house-key event when the key was obtained before the start.
        if (GetDefaultHouseInfo().gotHouseKey)
        {
            _userModel.isOpenCutsceneTriggered = true;
            _userModel.isOpenCutsceneFinished = true;
            
            CheckUnlockCharacters();
            RefreshResidentElements();
        }
    }

    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
    }

    /// <summary>
    /// Returning true blocks the map scene's automatic show.
    /// </summary>
    public override bool CheckBlockMapSceneAutoShow(MapType mapType)
    {
        var defaultHouseInfo = GetDefaultHouseInfo();
        if (defaultHouseInfo != null)
        {
            if (GameManager.Instance.IsMainMapScene())
            {
                // On the main map, an unobtained key while the activity is running opens the mail
                // view first.
                if (!defaultHouseInfo.gotHouseKey
                    && PopupPanelManager.Current != null
                    && GetPeriod() == ActivityPeriod.Started)
                {
                    TimeLimitedDecorActivityOpenMailUI.OpenView();
                    return true;
                }

                // When the house is incomplete, the map waits for a close cutscene that was
                // started.
                var playCutscene = CheckPlayCloseCutscene();
                if (!defaultHouseInfo.UnlockedAllObjs() && playCutscene != null)
                {
                    // 有未完成的情况下等待Cutscene完成后弹出战绩屏
                    return true;
                }
            }
            else if (GameManager.Instance.IsTimeLimitedDecorMap())
            {
                var period = GetPeriod();
                var status = GetStatus();
                var userModel = GetUserModel();
            
                // On the decor map, acts only after the period has closed normally and before the
                // close cutscene has been triggered.
                if (period == ActivityPeriod.Closed && status == ActivityStatus.Normal
                    && !userModel.isCloseCutsceneTriggered && GetIsMapItemsReady())
                {
                    if (defaultHouseInfo.UnlockedAllObjs())
                    {
                        // 已完成所有的环境物件则播结束的动画
                        if (_playedHouseCompleteFeedBack)
                        {
                            var cutscenePath = GetCloseCutscenePath(GameManager.Instance.User.CurrentMap);
                            if (!string.IsNullOrEmpty(cutscenePath) && PlayCutscene(cutscenePath, CutsceneStartType.Event) != null)
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // 未完成所有的环境物件则弹出结束界面
                        TimeLimitedDecoActivityEndPromptUI.OpenView();
                        return true;
                    }
                }
            }
        }

        return false;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {

    }

    protected override bool GetIsCanClose()
    {
        // Running out of time allows closing without setting isCompleted, even if every object is
        // unlocked.
        if (_userModel.timeLeft <= 0d)
        {
            return true;
        }
        
        // 结束条件 全部物件解锁
        if (IsAllHouseObjsUnlocked())
        {
            // 设定已完成标志
            _userModel.isCompleted = true;
            return true;
        }

        return false;
    }

    protected override void OnClosed(bool byServer)
    {
        // 清理灵感
        houseDataModel.ClearInspiration();
        // 关闭房子
        var houseInfo = GetDefaultHouseInfo();
        if (houseInfo != null)
        {
            houseInfo.isOpen = false;
            
        }
        
        EventManager.ExecuteEvent("TLDActivity.Closed");
    }

    protected override void OnKilled()
    {
        EventManager.ExecuteEvent("TLDActivity.Closed");
    }

    protected override bool IsEverythingFinished()
    {
        // SetConfigData relies on this to accept config again once the close cutscene has
        // finished.
        return _userModel.isCloseCutsceneFinished;
    }

    /// <summary>
    /// True only when every configured house has all objects unlocked; the loop stops at the first
    /// incomplete house, and an empty list gives true.
    /// </summary>
    public bool IsAllHouseObjsUnlocked()
    {
        var config = GetConfig();
        var allUnlocked = true;
        for (int i = 0; i < config.UnlockHouseIds.Length; i++)
        {
            var houseId = config.UnlockHouseIds[i];
            var houseInfo = houseDataModel.GetHouseInfo(houseId);
            if (!houseInfo.UnlockedAllObjs())
            {
                allUnlocked = false;
                break;
            }
        }

        return allUnlocked;
    }

    /// <summary>
    /// Returns the first configured house's record, or null when no house id is configured.
    /// </summary>
    public TimeLimitedDecorHouseInfo GetDefaultHouseInfo()
    {
        var config = GetConfig();
        if (config.UnlockHouseIds != null && config.UnlockHouseIds.Length > 0)
        {
            return houseDataModel.GetHouseInfo(config.UnlockHouseIds[0]);
        }

        return null;
    }

    public bool IsHouseOfActivity(string houseId)
    {
        var config = GetConfig();
        if (config.UnlockHouseIds != null)
        {
            for (int i = 0; i < config.UnlockHouseIds.Length; i++)
            {
                // Ordinal, case-sensitive match; a null id list matches nothing.
                if (config.UnlockHouseIds[i].Equals(houseId, System.StringComparison.Ordinal))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void PlayAddInspiration(int inspirationNum)
    {
        // Plays only when the current property view is the inspiration view; otherwise does
        // nothing.
        var propertyView = UserInfo.Current.currShowingStarPropertyView as TimeLimitedDecoActivityInspirationPropertyView;
        if (propertyView != null)
        {
            propertyView.PlayAddInspirationAnim(inspirationNum);
        }
    }
}
