/*
 * Drives a timed in-game event through its lifecycle for a subclass that supplies the user model,
 * the asset list, the UI pieces and the hooks. Config and per-user state arrive as JSON.
 * UpdatePeriod checks time, level and task conditions, stamps the pre-start and start times and
 * works out the seconds left, and GetPeriod and GetStatus derive the current phase from that saved
 * state. The needed asset bundles must be present before any timing starts; a finished download
 * runs UpdatePeriod again and refreshes the map items, map entry and play-button decoration.
 * Refresh counts the timers down from frame deltas and closes the event through Close. Start and
 * close cutscenes set and clear trigger and finish flags, and data that arrives while a run is in
 * progress is held until OnEverythingFinshed applies it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using CinemaDirector;
using QuabeRex;
using QuabeRex.Utils;

public abstract class ActivityController
{
    #region Static Fields & Methods

    /// <summary>
    /// Bundle name that, when it appears among the download resources, makes UpdatePeriod build
    /// FB_HEAD_PIC_PATHES from the bundle's contents.
    /// </summary>
    public const string FB_HEAD_PORTRAIT_AB_NAME = "facebookheadportrait.ab";

    /// <summary>
    /// The {0} is filled with a file name that InitLocalFBHeadPicPathes has stripped of its folder
    /// and its ".png" ending.
    /// </summary>
    public const string FB_HEAD_PIC_PATH_TEMPLETE = "Assets/Art/AbResources/Activity/FacebookHeadPortrait/{0}.png";

    /// <summary>
    /// Static, so it is shared by every controller; it stays null until the first successful bundle
    /// load, and after that it is not rebuilt.
    /// </summary>
    public static string[] FB_HEAD_PIC_PATHES = null;

    #endregion

    #region Abstract Methods

    public abstract bool ContainsMapEntry();

    public abstract bool ContainsLvBtnDeco();

    /// <summary>
    /// UpdatePeriod reads this once and caches it in _downloadResNames, so later changes to the
    /// subclass's result are not seen.
    /// </summary>
    public abstract string[] GetDownloadResNames();

    public abstract ActivityType GetActivityType();

    public abstract string GetActivityName();

    /// <summary>
    /// The base class dereferences the result throughout without a null check, so this must always
    /// return a model.
    /// </summary>
    public abstract ActivityUserModel GetUserModel();

    public abstract ActivityEntry GetEntry();

    public abstract ActivityMapPlayBtnDeco GetMapPlayBtnDeco();

    /// <summary>
    /// The base class calls this only while resources are ready, from OnHopEnvStatusChanged and
    /// RefreshResidentElements.
    /// </summary>
    protected abstract void UpdateMapItemsStatus(HopEnvStatus status);

    protected abstract bool GetIsMapItemsReady();

    /// <summary>
    /// Runs once per Init cycle; Init runs it again only after Kill or OnEverythingFinshed has
    /// cleared _isInited.
    /// </summary>
    protected abstract void OnInited();

    /// <summary>
    /// Runs inside SetUserModel after the isClosed adjustment, and before isCloseCutsceneFinished
    /// is forced and the period is updated.
    /// </summary>
    protected abstract void OnUserModelDeserialized();

    public abstract bool IsLevelTypeAvailable(LevelStatus levelStatus);

    protected abstract void OnReadyToShowMapScene(MapType mapType);

    protected abstract void OnMapSceneShown(MapType mapType);

    protected abstract void OnPreStarted();

    protected abstract void OnStarted();

    public abstract void OnEnteredLevelScene(LevelStatus levelStatus);

    protected abstract void OnLevelStarted(LevelStatus levelStatus);

    protected abstract void OnLevelWined(LevelStatus levelStatus);

    public abstract void OnLevelCompleted(LevelStatus levelStatus);

    public abstract void OnLevelLeavedWithoutMove(LevelStatus levelStatus);

    public abstract void CheckNoBlockMapSceneAutoShow(MapType mapType);

    public abstract bool CheckBlockMapSceneAutoShow(MapType mapType);

    /// <summary>
    /// Refresh asks this only for a started event on the active map; returning true makes Refresh
    /// call Close.
    /// </summary>
    protected abstract bool GetIsCanClose();

    protected abstract void OnClosed(bool byServer);

    protected abstract void OnKilled();

    protected abstract void OnCutsceneCompleted(string cutscenePath, string cutsceneName);

    protected abstract string GetStartCutscenePath(MapType mapType);

    protected abstract string GetCloseCutscenePath(MapType mapType);

    /// <summary>
    /// While this is false and the open cutscene has been triggered, SetConfigData and SetUserModel
    /// hold incoming data instead of applying it.
    /// </summary>
    protected abstract bool IsEverythingFinished();

    public abstract void OnUserLogin(bool launch);

    #endregion

    #region Properties

    /// <summary>
    /// PlayCutscene sets this. It is cleared when the matching finish event arrives, or at once if
    /// Play returns null. GetStatus reports Cutscene while it is true.
    /// </summary>
    public bool isPlayingCutscene
    {
        get;
        private set;
    }

    /// <summary>
    /// OnCutsceneComplete compares this with the finished cutscene's path, so finish events for
    /// other cutscenes are ignored.
    /// </summary>
    public string curPlayingCutscene
    {
        get;
        private set;
    }

    #endregion

    #region Methods
    /// <summary>
    /// Returns null instead of throwing when the model is not a T; the cast through object lets a
    /// null reach the type parameter.
    /// </summary>
    public T GetUserModel<T>() where T : ActivityUserModel
    {
        if (GetUserModel() is T)
        {
            return (T)GetUserModel();
        }
        else
        {
            return (T)(object)null;
        }
    }

    /// <summary>
    /// Holds the result of the last asset check in UpdatePeriod or of a completed download;
    /// subclasses may override it to add their own conditions.
    /// </summary>
    public virtual bool IsResReady
    {
        get
        {
            return _isDownloadResReady;
        }
    }

    /// <summary>
    /// Collects every config entry whose "type" string equals the enum's name and orders them by
    /// activityID, highest first. For example, IDs 3, 9, 5 come back as 9, 5, 3. An entry without
    /// activityID compares as -1 and so sorts after real IDs. If the config data is null, the
    /// result is an empty list.
    /// </summary>
    public List<MTJSONObject> GetHistoryConfig(ActivityType type)
    {
        List<MTJSONObject> list = new List<MTJSONObject>();
        MTJSONObject configData = ActivityManager.Instance.GetConfigDataModel().Data;
        if (configData != null)
        {
            int i = 0;
            while (i < configData.list.Count)
            {
                MTJSONObject obj = configData[i];
                string activityType = obj.GetString("type", string.Empty);
                if (activityType == type.ToString())
                {
                    list.Add(obj);
                }
                ++i;
            }
        }

        // Returns -1 when x has the larger ID, which puts x first.
        list.Sort(delegate (MTJSONObject x, MTJSONObject y)
        {
            if (y.GetInt("activityID", -1) < x.GetInt("activityID", -1))
            {
                return -1;
            }

            return 1;
        });

        return list;
    }

    /// <summary>
    /// The guard makes repeated calls do nothing until _isInited is cleared. Resetting _deltaBuff
    /// drops any leftover fraction of a second from the previous cycle.
    /// </summary>
    public void Init()
    {
        if (!_isInited)
        {
            _deltaBuff = 0.0f;
            _isInited = true;

            OnInited();
        }
    }

    public void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        if (IsResReady)
        {
            UpdateMapItemsStatus(status);
        }
    }

    /// <summary>
    /// Only tasks that matter for the current phase count: the pre-start tasks while PreOpened, and
    /// the start tasks while Opened or PreStarted. A match re-evaluates the period at once, so the
    /// event can move forward without waiting for another trigger.
    /// </summary>
    public void OnTaskFinished(string taskId)
    {
        ActivityPeriod period = GetPeriod();
        string[] taskNames = null;
        if (period == ActivityPeriod.PreOpened)
        {
            taskNames = _config.PreStartTasks;
        }
        else if (period == ActivityPeriod.Opened || period == ActivityPeriod.PreStarted)
        {
            taskNames = _config.Tasks;
        }

        if (taskNames != null)
        {
            for (int i = 0; i < taskNames.Length; ++i)
            {
                if (taskNames[i] == taskId)
                {
                    UpdatePeriod();
                    RefreshResidentElements();
                    break;
                }
            }
        }
    }

    public ActivityConfig GetConfig()
    {
        return _config;
    }

    /// <summary>
    /// Once the open cutscene has been triggered and the run is not finished, the new config is
    /// held until OnEverythingFinshed. Otherwise it is applied at once, with no period update.
    /// </summary>
    public virtual void SetConfigData(MTJSONObject data)
    {
        if (GetUserModel().isOpenCutsceneTriggered && (!IsEverythingFinished()))
        {
            _nextActivityConfig = data;
            return;
        }

        _config.DeserializeFromJson(data);
    }

    /// <summary>
    /// Held back on the same condition as SetConfigData. serverTime is stored only for the held
    /// data; the path that applies data does not read it.
    /// </summary>
    public virtual void SetUserModel(MTJSONObject data, long serverTime)
    {
        if (GetUserModel().isOpenCutsceneTriggered && (!IsEverythingFinished()))
        {
            _nextActivityUserData = data;
            _nextActivityServerTime = serverTime;
            return;
        }

        GetUserModel().DeserializeFromJson(data);

        // A started event whose open cutscene has played but whose close cutscene has not is
        // reopened, so a saved isClosed flag does not end it early.
        if (GetUserModel().startTime > 0L && GetUserModel().isOpenCutsceneTriggered && (!GetUserModel().isCloseCutsceneTriggered))
        {
            GetUserModel().isClosed = false;
        }
        OnUserModelDeserialized();

        // A close cutscene that was already triggered counts as finished, so it is not played
        // again.
        if (GetUserModel().isCloseCutsceneTriggered)
        {
            GetUserModel().isCloseCutsceneFinished = true;
        }

        UpdatePeriod();
        RefreshResidentElements();
    }

    /// <summary>
    /// Checks the assets first. Then, if the event is not closed and a user exists, it stamps the
    /// first phase whose conditions pass. Timers are stamped and updated only on the main map.
    /// Missing assets start a download instead, and the download's completion calls back here.
    /// </summary>
    protected virtual void UpdatePeriod()
    {
        if (_downloadResNames == null)
        {
            _downloadResNames = GetDownloadResNames();
        }

        // Recomputed on every call, so assets that go missing after a download make IsResReady
        // false again.
        _isDownloadResReady = !AssetBundleManager.Instance.HasMissingAssets(true, _downloadResNames);

        if (GetUserModel().isClosed == false)
        {
            if (GameManager.Instance.User != null)
            {
                bool isPreStartConditionPassed = GetIsPreStartConditionPassed();
                bool isStartConditionPassed = GetIsStartConditionPassed();
                if (isPreStartConditionPassed || isStartConditionPassed)
                {
                    if (IsResReady)
                    {
                        foreach (string downloadResName in _downloadResNames)
                        {
                            if (downloadResName == FB_HEAD_PORTRAIT_AB_NAME)
                            {
                                // The local bundle file uses the "d-" prefix, which is one of the
                                // two name forms OnResDownloadComplete accepts.
                                string assetFileName = "d-" + downloadResName;
                                InitLocalFBHeadPicPathes(assetFileName);
                                break;
                            }
                        }

                        if (GameManager.Instance.IsMainMapScene())
                        {
                            long timestamp = TimeUtil.GetUTCTimestamp();
                            if (isStartConditionPassed)
                            {
                                {
                                    // The first start is stamped only inside the window where
                                    // OpenTime is at or before now and CloseTime is after it. For
                                    // example, Duration 30 gives a timeLeft of 1800 seconds. A
                                    // negative Duration counts down to CloseTime instead:
                                    // CloseTime 10000 with a start at 9000 gives 1000.
                                    if (GetUserModel().startTime == 0L)
                                    {
                                        if ((_config.OpenTime <= timestamp) && (_config.CloseTime > timestamp))
                                        {
                                            GetUserModel().startTime = timestamp;

                                            GetUserModel().lastRefreshTime = timestamp;

                                            if (_config.Duration >= 0)
                                            {
                                                GetUserModel().timeLeft = _config.Duration * 60;
                                            }
                                            else
                                            {
                                                GetUserModel().timeLeft = _config.CloseTime - GetUserModel().startTime;
                                            }

                                            EventManager.ExecuteEvent(ActivityManager.EVT_ACTIVITY_START, GetActivityType());
                                            OnStarted();
                                        }
                                    }
                                    else
                                    {
                                        // Max keeps lastRefreshTime from moving backwards here, so
                                        // a clock set back cannot add time.
                                        GetUserModel().lastRefreshTime = Math.Max(GetUserModel().lastRefreshTime, timestamp);

                                        if (_config.Duration >= 0)
                                        {
                                            // Min keeps timeLeft from growing. For example,
                                            // Duration 30, start 1000 and lastRefreshTime 1600
                                            // give 1800 - 600 = 1200, while a saved 1100 stays
                                            // 1100.
                                            GetUserModel().timeLeft = Math.Min(GetUserModel().timeLeft, _config.Duration * 60 - (GetUserModel().lastRefreshTime - GetUserModel().startTime));
                                        }
                                        else
                                        {
                                            GetUserModel().timeLeft = _config.CloseTime - GetUserModel().lastRefreshTime;
                                        }

                                        // timeUpTime is written only once, as the moment the timer
                                        // crossed zero: lastRefreshTime plus the negative
                                        // remainder, so 2000 + (-50) gives 1950.
                                        if (GetUserModel().timeLeft <= 0.0d)
                                        {
                                            if (GetUserModel().timeUpTime == 0L)
                                            {
                                                GetUserModel().timeUpTime = GetUserModel().lastRefreshTime + (long)GetUserModel().timeLeft;
                                            }
                                            GetUserModel().timeLeft = 0.0d;
                                        }
                                    }
                                }
                            }
                            else if (isPreStartConditionPassed)
                            {
                                {
                                    // The pre-start branch is reached only when the start
                                    // condition failed; its countdown runs to OpenTime.
                                    bool isNewlyPreStart = false;
                                    if (GetUserModel().preStartTime == 0L)
                                    {
                                        if ((_config.PreOpenTime <= timestamp) && (_config.CloseTime > timestamp))
                                        {
                                            GetUserModel().preStartTime = timestamp;

                                            GetUserModel().lastRefreshTime = timestamp;

                                            // For example, OpenTime 5000 and now 4400 give 600
                                            // seconds of pre-start time.
                                            GetUserModel().preStartTimeLeft = _config.OpenTime - timestamp;
                                            isNewlyPreStart = true;
                                        }
                                    }
                                    else
                                    {
                                        GetUserModel().lastRefreshTime = Math.Max(GetUserModel().lastRefreshTime, timestamp);
                                        GetUserModel().preStartTimeLeft = _config.OpenTime - GetUserModel().lastRefreshTime;
                                    }
                                    // Once OpenTime has passed, the countdown is pointed at
                                    // CloseTime instead. For example, lastRefreshTime 5200 and
                                    // CloseTime 8000 give 2800. If CloseTime has passed too, it
                                    // stays 0.
                                    if (GetUserModel().preStartTime > 0L && GetUserModel().preStartTimeLeft <= 0.0d)
                                    {
                                        GetUserModel().preStartTimeLeft = 0.0d;
                                        if (GetUserModel().lastRefreshTime < _config.CloseTime)
                                        {
                                            GetUserModel().preStartTimeLeft = _config.CloseTime - GetUserModel().lastRefreshTime;
                                        }
                                    }
                                    // The event and the hook fire after the time fields are final,
                                    // and only on the call that stamped preStartTime.
                                    if (isNewlyPreStart)
                                    {
                                        EventManager.ExecuteEvent(ActivityManager.EVT_ACTIVITY_PRE_START, GetActivityType());
                                        OnPreStarted();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        DownloadRes();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks run in priority order: Closed, then the not-yet-started phases, then Completed, then
    /// TimeUp, then Started. With pre-open configured, an unstarted event reports PreOpened until
    /// preStartTime is stamped; without it, an unstarted event reports Opened.
    /// </summary>
    public ActivityPeriod GetPeriod()
    {
        if (GetUserModel().isClosed == true)
        {
            return ActivityPeriod.Closed;
        }

        if (GetUserModel().startTime == 0L)
        {
            if (_config.IsNeedPreOpen == true)
            {
                if (GetUserModel().preStartTime == 0L)
                {
                    return ActivityPeriod.PreOpened;
                }
                else
                {
                    return ActivityPeriod.PreStarted;
                }
            }
            else
            {
                return ActivityPeriod.Opened;
            }
        }

        if (GetUserModel().isCompleted == true)
        {
            return ActivityPeriod.Completed;
        }

        if (GetUserModel().timeLeft <= 0.0d)
        {
            return ActivityPeriod.TimeUp;
        }

        return ActivityPeriod.Started;
    }

    /// <summary>
    /// OnLevelStart takes this snapshot and OnReadyToEnterMapScene resets it to Undefined.
    /// </summary>
    public ActivityPeriod GetPeriodWhenLevelStart()
    {
        return _periodWhenLevelStart;
    }

    public ActivityStatus GetStatusWhenLevelStart()
    {
        return _statusWhenLevelStart;
    }

    /// <summary>
    /// Checks run in order, so an uninitialised controller reports Undefined even when assets are
    /// missing, and a playing cutscene hides ReadyToStart.
    /// </summary>
    public ActivityStatus GetStatus()
    {
        if (_isInited == false)
        {
            return ActivityStatus.Undefined;
        }

        if (IsResReady == false)
        {
            return ActivityStatus.DownloadingRes;
        }

        if (isPlayingCutscene == true)
        {
            return ActivityStatus.Cutscene;
        }

        if (GetUserModel().isOpenCutsceneFinished == false)
        {
            return ActivityStatus.ReadyToStart;
        }

        return ActivityStatus.Normal;
    }

    /// <summary>
    /// Uses the snapshot taken at level start rather than the live state, so a period change during
    /// the level does not change the answer.
    /// </summary>
    public virtual bool IsCanGetAwardsInLevel(LevelStatus levelStatus)
    {
        if (IsLevelTypeAvailable(levelStatus) == true)
        {
            return _periodWhenLevelStart == ActivityPeriod.Started && _statusWhenLevelStart == ActivityStatus.Normal;
        }

        return false;
    }

    /// <summary>
    /// OnLevelWin sets _isLevelWin, and both level start and map entry clear it.
    /// </summary>
    public virtual bool IsNeedShowLevelAwardsUI(LevelStatus levelStatus)
    {
        return _isLevelWin && IsCanGetAwardsInLevel(levelStatus);
    }

    /// <summary>
    /// The entry shows only on the main map, and only in two cases: during PreStarted with
    /// ReadyToStart status, or in the Started-to-TimeUp range while the status is Normal or
    /// Cutscene. Every other period hides it.
    /// </summary>
    public virtual bool GetIsCanShowMapEntry()
    {
        bool isContainsMapEntry = ContainsMapEntry();
        bool isMainMapScene = GameManager.Instance.IsMainMapScene();
        ActivityPeriod activityPeriod = GetPeriod();
        ActivityStatus activityStatus = GetStatus();
        bool isPreStartedOrTimeUp = ActivityManager.IsPreStarted2TimeUp(activityPeriod);

        bool canShow = isContainsMapEntry && GetEntry() != null && isMainMapScene;
        if (activityPeriod == ActivityPeriod.PreStarted)
        {
            canShow = canShow && activityStatus == ActivityStatus.ReadyToStart;
        }
        else if (ActivityManager.IsStarted2TimeUp(activityPeriod))
        {
            canShow = canShow && (activityStatus == ActivityStatus.Normal || activityStatus == ActivityStatus.Cutscene);
        }
        else
        {
            canShow = false;
        }

        return canShow;
    }

    /// <summary>
    /// Narrower than the map entry: only the Started period qualifies, so TimeUp and PreStarted
    /// hide the decoration.
    /// </summary>
    public virtual bool GetIsCanShowLvBtnDeco()
    {
        return ContainsLvBtnDeco() && GetMapPlayBtnDeco() != null && GameManager.Instance.IsMainMapScene() && GetPeriod()
            == ActivityPeriod.Started && (GetStatus() == ActivityStatus.Normal || GetStatus() == ActivityStatus.Cutscene);
    }

    /// <summary>
    /// Passes from the exact condition timestamp onward, since equal counts as passed.
    /// </summary>
    public bool GetIsTimeConditionPassed(long timeCondition)
    {
        long timestamp = TimeUtil.GetUTCTimestamp();

        if (timestamp < timeCondition)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The optional user model lets a caller test a user other than the current one. A null
    /// GameManager or user fails the check. The check passes when CurrMaxLevel is at least
    /// levelCondition.
    /// </summary>
    public bool GetIsLevelConditionPassed(int levelCondition, UserModel userModelValue = null)
    {
        if (GameManager.Instance == null)
        {
            return false;
        }

        UserModel user = null;
        if(userModelValue != null)
        {
            user = userModelValue;
        }
        else
        {
            user = GameManager.Instance.User;
        }

        if (user == null)
        {
            return false;
        }

        if (user.CurrMaxLevel < levelCondition)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Every listed task must have Finish status; a null list passes.
    /// </summary>
    public bool GetIsTaskConditionPassed(string[] taskCondition, UserModel userModelValue = null)
    {
        if (GameManager.Instance == null)
        {
            return false;
        }
        UserModel user = null;
        if (userModelValue != null)
        {
            user = userModelValue;
        }
        else
        {
            user = GameManager.Instance.User;
        }

        if (user == null)
        {
            return false;
        }

        if (taskCondition != null)
        {
            for (int i = 0; i < taskCondition.Length; ++i)
            {
                string taskId = taskCondition[i];

                if (user.GetTaskInfo(taskId).Status != TaskStatus.Finish)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Always false when pre-open is not configured, so UpdatePeriod then relies on the start
    /// condition alone.
    /// </summary>
    public bool GetIsPreStartConditionPassed()
    {
        if (_config.IsNeedPreOpen == true)
        {
            if (GetIsTimeConditionPassed(_config.PreOpenTime) == true &&
                GetIsLevelConditionPassed(_config.PreStartLevel) == true &&
                GetIsTaskConditionPassed(_config.PreStartTasks) == true)
            {
                return true;
            }

            return false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Unlike the pre-start check, this one accepts a user model and tests OpenTime, Level and
    /// Tasks.
    /// </summary>
    public bool GetIsStartConditionPassed(UserModel usermodelValue = null)
    {
        if (GetIsTimeConditionPassed(_config.OpenTime) == true &&
            GetIsLevelConditionPassed(_config.Level, usermodelValue) == true &&
            GetIsTaskConditionPassed(_config.Tasks, usermodelValue) == true)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Clearing the level snapshot before UpdatePeriod keeps award checks from seeing the previous
    /// level's state.
    /// </summary>
    public virtual void OnReadyToEnterMapScene(MapType mapType, bool changeScene)
    {
        _isLevelWin = false;

        _periodWhenLevelStart = ActivityPeriod.Undefined;
        _statusWhenLevelStart = ActivityStatus.Undefined;

        UpdatePeriod();

        // Arriving from the launcher with a started, timed-out event whose open cutscene was
        // triggered but never finished, the cutscene is marked finished. Otherwise GetStatus would
        // stay at ReadyToStart.
        bool isFromLauncher = GameManager.Instance.LastSceneType == SceneType.LauncherScene;
        if (changeScene && isFromLauncher && GetUserModel().timeLeft <= 0.0d && GetUserModel().startTime > 0L && GetUserModel().isOpenCutsceneTriggered && !GetUserModel().isOpenCutsceneFinished)
        {
            GetUserModel().isOpenCutsceneFinished = true;
        }

        OnReadyToShowMapScene(mapType);

        RefreshResidentElements();
    }

    public virtual void OnFinishedEnterMapScene(MapType mapType, bool changeScene)
    {
        OnMapSceneShown(mapType);
    }

    /// <summary>
    /// The snapshot is taken before the subclass hook, so the hook sees the period and status as
    /// they were at level start.
    /// </summary>
    public void OnLevelStart(LevelStatus levelStatus)
    {
        _periodWhenLevelStart = GetPeriod();
        _statusWhenLevelStart = GetStatus();
        _isLevelWin = false;

        OnLevelStarted(levelStatus);
    }

    public void OnLevelWin(LevelStatus levelStatus)
    {
        _isLevelWin = true;

        OnLevelWined(levelStatus);
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// UpdatePeriod fills this from GetDownloadResNames, and DownloadRes and OnResDownloadComplete
    /// read it.
    /// </summary>
    protected string[] _downloadResNames;

    #endregion

    #region Private Vairables

    /// <summary>
    /// True while the download-complete listener is registered.
    /// </summary>
    private bool _isDownloadingRes = false;
    /// <summary>
    /// Fraction of a second carried between Refresh calls.
    /// </summary>
    private float _deltaBuff = 0.0f;
    private bool _isDownloadResReady = false;
    /// <summary>
    /// Number of bundles still awaited; each matching completion event lowers it by one.
    /// </summary>
    private int _missingResCount = 0;
    private bool _isInited = false;
    private ActivityConfig _config = new ActivityConfig(); //!< 活动配置
    /// <summary>
    /// The next three fields hold data that arrived during a run; OnEverythingFinshed applies and
    /// clears them.
    /// </summary>
    private MTJSONObject _nextActivityConfig = null;
    private MTJSONObject _nextActivityUserData = null;
    private long _nextActivityServerTime = 0L;

    private ActivityPeriod _periodWhenLevelStart = ActivityPeriod.Undefined; //!< 进入主线关卡时的所处时期
    private ActivityStatus _statusWhenLevelStart = ActivityStatus.Undefined; //!< 进入主线关卡时的状态
    private bool _isLevelWin = false; //!< 上一个主线关卡是否胜利

    #endregion

    #region Private Methods

    /// <summary>
    /// Counts the missing bundles one by one. If none are missing, the controller is ready at once.
    /// Otherwise it registers the completion listener, first removing any earlier registration so
    /// it is not added twice, and queues every name at the highest priority.
    /// </summary>
    private void DownloadRes()
    {
        _missingResCount = 0;
        if (_downloadResNames != null)
        {
            foreach (string downloadResName in _downloadResNames)
            {
                if (AssetBundleManager.Instance.HasMissingAssets(true, downloadResName) == true)
                {
                    _missingResCount += 1;
                }
            }
        }

        if (_missingResCount > 0)
        {
            if (_isDownloadingRes == true)
            {
                EventManager.UnregisterEvent<AssetInfo>(AssetBundleManager.EVENT_DOWNLOAD_MISSING_ASSET_COMPLETE, OnResDownloadComplete);
            }
            EventManager.RegisterEvent<AssetInfo>(AssetBundleManager.EVENT_DOWNLOAD_MISSING_ASSET_COMPLETE, OnResDownloadComplete);

            AssetBundleManager.Instance.SetMissingAssetsHighestPriority(true, _downloadResNames);
            AssetBundleManager.Instance.DownloadMissingAssets(true, _downloadResNames);

            _isDownloadingRes = true;
        }
        else
        {
            _isDownloadResReady = true;

            OnResDownloadCompleted();
        }
    }

    /// <summary>
    /// A completion counts when its name is the current policy prefix plus "-" and a download name,
    /// or "d-" plus that name. At zero the listener is removed and readiness is announced. A closed
    /// event only stops listening.
    /// </summary>
    private void OnResDownloadComplete(AssetInfo assetInfo)
    {
        if (GetUserModel().isClosed == false)
        {
            foreach (string downloadResName in _downloadResNames)
            {
                if (assetInfo.name == GameConfig.CurrABPolicy() + "-" + downloadResName
                    || assetInfo.name == "d-" + downloadResName)
                {
                    _missingResCount -= 1;
                    if (_missingResCount == 0)
                    {
                        EventManager.UnregisterEvent<AssetInfo>(AssetBundleManager.EVENT_DOWNLOAD_MISSING_ASSET_COMPLETE, OnResDownloadComplete);
                        _isDownloadingRes = false;
                        _isDownloadResReady = true;

                        OnResDownloadCompleted();
                    }
                }
            }
        }
        else
        {
            _isDownloadingRes = false;
            EventManager.UnregisterEvent<AssetInfo>(AssetBundleManager.EVENT_DOWNLOAD_MISSING_ASSET_COMPLETE, OnResDownloadComplete);
        }
    }

    /// <summary>
    /// Loads the bundle from the "Current" folder under the local assets path. Each asset path is
    /// turned into a template path by keeping the text between the last '/' and ".png", so
    /// "a/b/x1.png" yields the template filled with "x1". The bundle is then unloaded along with
    /// its loaded objects. A load that returns null leaves the array null, so a later call tries
    /// again.
    /// </summary>
    private void InitLocalFBHeadPicPathes(string assetFileName)
    {
        if (FB_HEAD_PIC_PATHES == null)
        {
            string fileFullName = Path.Combine(Path.Combine(AssetBundleManager.Instance.localAssetsPath, "Current"), assetFileName);

            AssetBundle bundle = AssetBundle.LoadFromFile(fileFullName);

            if (bundle != null)
            {
                string[] assetNames = bundle.GetAllAssetNames();

                int length = assetNames.Length;

                FB_HEAD_PIC_PATHES = new string[length];

                for (int i = 0; i < length; ++i)
                {
                    string assetName = assetNames[i];

                    int startIndex = assetName.LastIndexOf('/') + 1;

                    int endIndex = assetName.LastIndexOf(".png");

                    assetName = assetName.Substring(startIndex, endIndex - startIndex);

                    FB_HEAD_PIC_PATHES[i] = string.Format(FB_HEAD_PIC_PATH_TEMPLETE, assetName);
                }

                bundle.Unload(true);
            }
        }
    }

    /// <summary>
    /// Announces completion, then runs UpdatePeriod again, which can now stamp start times because
    /// resources are ready.
    /// </summary>
    protected virtual void OnResDownloadCompleted()
    {
        EventManager.ExecuteEvent(ActivityManager.EVT_ACTIVITY_ASSETS_DOWNLOAD_COMPLETE, GetActivityType());
        UpdatePeriod();
        RefreshResidentElements();
    }

    /// <summary>
    /// Tells the entry whether to be visible, using GetIsCanShowMapEntry.
    /// </summary>
    private void UpdateEntryStatus()
    {
        if (ContainsMapEntry())
        {
            ActivityEntry entry = GetEntry();
            if (entry != null)
            {
                entry.UpdateView(GetIsCanShowMapEntry());
            }
        }
    }

    /// <summary>
    /// Tells the decoration whether this activity is the latest one, as ActivityManager reports.
    /// </summary>
    public void UpdateLvBtnDecoStatus()
    {
        if (ContainsLvBtnDeco())
        {
            ActivityMapPlayBtnDeco mapPlayBtnDeco = GetMapPlayBtnDeco();
            if (mapPlayBtnDeco != null)
            {
                mapPlayBtnDeco.UpdateView(ActivityManager.Instance.GetIsLatestActivity(GetActivityType()));
            }
        }
    }

    /// <summary>
    /// Does nothing until assets are ready and a map scene is loaded. It then pushes the current
    /// environment status and refreshes both UI elements.
    /// </summary>
    protected void RefreshResidentElements()
    {
        if ((IsResReady == true) && (GameManager.Instance.isMapScene() == true))
        {
            UpdateMapItemsStatus(HopEnvController.Current.Status);

            UpdateEntryStatus();
            UpdateLvBtnDecoStatus();
        }
    }

    #endregion

    #region Runtime Methods

    /// <summary>
    /// Advances the timers in whole seconds. Fractions build up in _deltaBuff, for example 0.4+0.7
    /// steps 1 second and keeps 0.1. Any wall-clock gap beyond the ticks (for example after a
    /// pause) is added as clockGap. Returns true only for a started event on the active map that
    /// cannot close yet.
    /// </summary>
    public virtual bool Refresh(float delta)
    {
        if (IsResReady == false)
        {
            return false;
        }

        if (GetUserModel().isClosed == true)
        {
            return false;
        }

        // A lastRefreshTime of zero means no phase has been stamped yet, so there is nothing to
        // count.
        if (GetUserModel().lastRefreshTime <= 0L)
        {
            return false;
        }

        _deltaBuff += delta;

        if (_deltaBuff < 1.0f)
        {
            return false;
        }

        // Only whole seconds are applied: a buffer of 2.3 gives a deltaTime of 2 and leaves 0.3.
        int deltaTime = (int)_deltaBuff;

        _deltaBuff -= deltaTime;

        GetUserModel().lastRefreshTime += deltaTime;

        long timestamp = TimeUtil.GetUTCTimestamp();
        // For example, if lastRefreshTime is 1000 after the ticks and the clock reads 1030, the
        // gap is 30 and both timers lose an extra 30 seconds. A clock at or behind lastRefreshTime
        // gives a gap below 1, which is ignored.
        long clockGap = timestamp - GetUserModel().lastRefreshTime;
        if (clockGap >= 1L)
        {
            GetUserModel().lastRefreshTime += clockGap;
        }

        long preStartTime = GetUserModel().preStartTime;
        long startTime = GetUserModel().startTime;

        if (startTime > 0L)
        {
            if (GetUserModel().timeLeft > 0.0d)
            {
                GetUserModel().timeLeft -= deltaTime;
                if (clockGap >= 1L)
                {
                    GetUserModel().timeLeft -= clockGap;
                }
                if (GetUserModel().timeLeft <= 0.0d)
                {
                    GetUserModel().timeLeft = 0.0d;
                    // The time-up moment is the clock-adjusted lastRefreshTime.
                    GetUserModel().timeUpTime = GetUserModel().lastRefreshTime;
                }
            }
        }
        else if (preStartTime > 0L)
        {
            // Once the pre-start countdown has reached zero on the main map, UpdatePeriod gets a
            // chance to start the event. If the event is still PreStarted with no time left, it is
            // closed and timeUpTime is set to the current refresh time.
            if (GetUserModel().preStartTimeLeft <= 0.0d && GameManager.Instance.IsMainMapScene())
            {
                UpdatePeriod();
                if (GetPeriod() == ActivityPeriod.PreStarted && GetUserModel().preStartTimeLeft <= 0.0d)
                {
                    GetUserModel().timeUpTime = GetUserModel().lastRefreshTime;
                    Close();
                }
                else
                {
                    RefreshResidentElements();
                }
            }
            else
            {
                GetUserModel().preStartTimeLeft -= deltaTime;
                if (clockGap >= 1L)
                {
                    GetUserModel().preStartTimeLeft -= clockGap;
                }
                if (GetUserModel().preStartTimeLeft <= 0.0d)
                {
                    GetUserModel().preStartTimeLeft = 0.0d;
                }
            }

            // Pre-start and unstarted events always return false here.
            return false;
        }
        else
        {
            return false;
        }

        // Reached only for a started event; off the active map, nothing closes.
        if (GameManager.Instance.IsActiveMapScene() == false)
        {
            return false;
        }

        // Returns true for as long as the subclass keeps the started event open.
        if (GetIsCanClose() == true)
        {
            Close();
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Zeroes both timers and flags the close as coming from the server. If the open cutscene has
    /// already been triggered, Close is not called here and is left to a later Close call. The
    /// tracking call is made in both cases.
    /// </summary>
    public void CloseByServer(long serverTime)
    {
        if (GetUserModel().isClosed == false)
        {
            GetUserModel().isServerCallClose = true;

            GetUserModel().preStartTimeLeft = 0.0d;

            GetUserModel().timeLeft = 0.0d;

            GetUserModel().timeUpTime = GetUserModel().lastRefreshTime;

            if (GetUserModel().isOpenCutsceneTriggered == false)
            {
                Close();
            }

            Tracker.Instance.TrackCloseActivity(GetConfig().Type, GetConfig().Id.ToString(), "1");
        }
    }

    /// <summary>
    /// The isClosed check makes repeated calls do nothing. Without an open cutscene, both
    /// close-cutscene flags are set so no close cutscene plays. The subclass hook runs before the
    /// global close event. Closes that did not come from the server are tracked here, with a code
    /// chosen by whether time remained.
    /// </summary>
    private void Close()
    {
        if (GetUserModel().isClosed == false)
        {
            GetUserModel().isClosed = true;

            if (GetUserModel().isOpenCutsceneTriggered == false)
            {
                GetUserModel().isCloseCutsceneTriggered = true;

                GetUserModel().isCloseCutsceneFinished = true;
            }

            RefreshResidentElements();

            OnClosed(GetUserModel().isServerCallClose);

            EventManager.ExecuteEvent(ActivityManager.EVT_ACTIVITY_CLOSE, GetActivityType());

            if (GetUserModel().isServerCallClose == false)
            {
                if (GetUserModel().timeLeft > 0.0d)
                {
                    Tracker.Instance.TrackCloseActivity(GetConfig().Type, GetConfig().Id.ToString(), "4");
                }
                else
                {
                    Tracker.Instance.TrackCloseActivity(GetConfig().Type, GetConfig().Id.ToString(), "0");
                }
            }

            // OnEverythingFinshed may apply held data, so it runs last.
            if (IsEverythingFinished() == true)
            {
                OnEverythingFinshed();
            }
        }
    }

    /// <summary>
    /// When the current user no longer meets the start conditions, the model is reset and reapplied
    /// with null data. That reapplication runs the usual period update and refresh.
    /// </summary>
    public void OnArchivingChanged(bool isLocalReset = false)
    {
        if (GetIsStartConditionPassed() == false)
        {
            GetUserModel().Reset();
            SetUserModel(null, 0L);
        }
    }

    /// <summary>
    /// Ends the event whatever the cutscene state: every flag is marked done and
    /// OnEverythingFinshed runs without checking IsEverythingFinished. The tracking code depends on
    /// byArchivingChanged.
    /// </summary>
    private void Kill(bool byArchivingChanged)
    {
        if (GetUserModel().isClosed == false)
        {
            GetUserModel().isClosed = true;

            GetUserModel().preStartTimeLeft = 0.0d;

            GetUserModel().timeLeft = 0.0d;

            GetUserModel().timeUpTime = GetUserModel().lastRefreshTime;

            GetUserModel().isCloseCutsceneTriggered = true;

            GetUserModel().isCloseCutsceneFinished = true;            

            GetUserModel().hasSentMail = true;            

            RefreshResidentElements();

            OnKilled();

            EventManager.ExecuteEvent(ActivityManager.EVT_ACTIVITY_CLOSE, GetActivityType());

            Tracker.Instance.TrackCloseActivity(GetConfig().Type, GetConfig().Id.ToString(), byArchivingChanged == true ? "2" : "0");

            _isInited = false;

            OnEverythingFinshed();
        }
    }

    /// <summary>
    /// Runs each time a start or close cutscene begins. Both arrays must be non-null, because their
    /// Length is read directly.
    /// </summary>
    protected void CheckUnlockCharacters()
    {
        if (GetConfig().UnlockCharacters.Length > 0)
        {
            GameManager.Instance.User.GetDataModel<CharacterInfoUserModel>().UnlockCharactors(GetConfig().UnlockCharacters);
        }

        if (GetConfig().UnlockFunFacts.Length > 0)
        {
            GameManager.Instance.User.GetDataModel<CharacterInfoUserModel>().UnlockFunFacts(GetConfig().UnlockFunFacts);
        }
    }

    /// <summary>
    /// The base class returns -1; subclasses override it.
    /// </summary>
    public virtual int GetNextLevelId()
    {
        return -1;
    }

    /// <summary>
    /// The start cutscene plays only when the event has started but its open cutscene has not
    /// finished, the map items are ready, the active main map is shown, and the subclass supplies a
    /// path for the current map.
    /// </summary>
    protected virtual bool IsNeedPlayStartCutscene()
    {
        ActivityPeriod period = GetPeriod();
        ActivityStatus status = GetStatus();
        ActivityUserModel userModel = GetUserModel();
        string cutscenePath = GetStartCutscenePath(GameManager.Instance.User.CurrentMap);
        return (period == ActivityPeriod.Started && status == ActivityStatus.ReadyToStart && GetIsMapItemsReady() && GameManager.Instance.IsActiveMainMapScene() && string.IsNullOrEmpty(cutscenePath) == false);
    }

    /// <summary>
    /// The close cutscene needs a Closed event with Normal status, which means the open cutscene
    /// finished and nothing is playing, and it needs the close cutscene not to have been triggered
    /// yet.
    /// </summary>
    protected virtual bool IsNeedPlayCloseCutscene()
    {
        ActivityPeriod period = GetPeriod();
        ActivityStatus status = GetStatus();
        ActivityUserModel userModel = GetUserModel();
        string cutscenePath = GetCloseCutscenePath(GameManager.Instance.User.CurrentMap);
        return (period == ActivityPeriod.Closed && status == ActivityStatus.Normal && userModel.isCloseCutsceneTriggered == false && GetIsMapItemsReady() && GameManager.Instance.IsActiveMainMapScene() && string.IsNullOrEmpty(cutscenePath) == false);
    }

    protected CinemaDirector.Cutscene CheckPlayStartCutscene()
    {
        if (IsNeedPlayStartCutscene() == true)
        {
            return PlayCutscene(GetStartCutscenePath(GameManager.Instance.User.CurrentMap), CutsceneStartType.Event);
        }

        return null;
    }

    protected CinemaDirector.Cutscene CheckPlayCloseCutscene()
    {
        if (IsNeedPlayCloseCutscene() == true)
        {
            return PlayCutscene(GetCloseCutscenePath(GameManager.Instance.User.CurrentMap), CutsceneStartType.Event);
        }

        return null;
    }

    /// <summary>
    /// Which flags are set depends on comparing the path with the subclass's start and close paths
    /// for the current map. Trigger flags are set before Play, so they stay set even if Play
    /// returns null; only the playing state is rolled back then.
    /// </summary>
    public CinemaDirector.Cutscene PlayCutscene(string cutscenePath, CutsceneStartType startType = CutsceneStartType.Event)
    {
        if (string.IsNullOrEmpty(cutscenePath) == false)
        {
            isPlayingCutscene = true;
            curPlayingCutscene = cutscenePath;

            if (cutscenePath == GetStartCutscenePath(GameManager.Instance.User.CurrentMap))
            {
                GetUserModel().isOpenCutsceneTriggered = true;
                CheckUnlockCharacters();
                RefreshResidentElements();
            }
            else if (cutscenePath == GetCloseCutscenePath(GameManager.Instance.User.CurrentMap))
            {
                GetUserModel().isCloseCutsceneTriggered = true;
                CheckUnlockCharacters();
                RefreshResidentElements();
            }

            CinemaDirector.Cutscene playedCutscene = CutsceneManager.Current.Play(cutscenePath, startType, true);

            if (playedCutscene != null)
            {
                // Registered once per successful play and removed in OnCutsceneComplete.
                EventManager.RegisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneComplete);
            }
            else
            {
                isPlayingCutscene = false;
                curPlayingCutscene = null;

                RefreshResidentElements();
            }

            return playedCutscene;
        }

        return null;
    }

    /// <summary>
    /// Ignores finish events for other paths. A finished start cutscene marks the open cutscene
    /// finished and fires the start-finish event. A finished close cutscene may complete the whole
    /// run. Any other path reaches only the subclass hook.
    /// </summary>
    private void OnCutsceneComplete(CinemaDirector.Cutscene cutscene, CutsceneStartType startType)
    {
        if (isPlayingCutscene == true && curPlayingCutscene == cutscene.path)
        {
            isPlayingCutscene = false;
            curPlayingCutscene = null;

            EventManager.UnregisterEvent<CinemaDirector.Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneComplete);
            
            if (cutscene.path == GetStartCutscenePath(GameManager.Instance.User.CurrentMap))
            {
                GetUserModel().isOpenCutsceneFinished = true;
                RefreshResidentElements();
                EventManager.ExecuteEvent(ActivityManager.EVT_ACTIVITY_START_CUTSCENE_FINISH, GetActivityType());
                OnCutsceneCompleted(cutscene.path, cutscene.name);
            }
            else if (cutscene.path == GetCloseCutscenePath(GameManager.Instance.User.CurrentMap))
            {
                GetUserModel().isCloseCutsceneFinished = true;
                RefreshResidentElements();
                OnCutsceneCompleted(cutscene.path, cutscene.name);

                if (IsEverythingFinished() == true)
                {
                    OnEverythingFinshed();
                }
            }
            else
            {
                OnCutsceneCompleted(cutscene.path, cutscene.name);
            }
        }
    }

    /// <summary>
    /// Clears _isInited and saves all activity data through ActivityManager. If a config was held
    /// back, the model is reset and Init runs so the controller counts as initialised. The held
    /// config is applied before the held user data, so SetUserModel works out times against the new
    /// config.
    /// </summary>
    protected void OnEverythingFinshed()
    {
        _isInited = false;
        ActivityManager.Instance.SerializeToJson();

        if (_nextActivityConfig != null)
        {
            GetUserModel().Reset();
            Init();
            SetConfigData(_nextActivityConfig);
            SetUserModel(_nextActivityUserData, _nextActivityServerTime);
            _nextActivityConfig = null;
            _nextActivityUserData = null;
            _nextActivityServerTime = 0L;
        }
    }

    /// <summary>
    /// Before quitting, a started event whose open cutscene played is reopened if its close
    /// cutscene never triggered; otherwise the triggered close cutscene counts as finished. This
    /// matches what SetUserModel does on the next load.
    /// </summary>
    public void OnPrepareQuitGame()
    {
        if (GetUserModel().startTime > 0L && GetUserModel().isOpenCutsceneTriggered)
        {
            if (GetUserModel().isCloseCutsceneTriggered == false)
            {
                GetUserModel().isClosed = false;
            }
            else
            {
                GetUserModel().isCloseCutsceneFinished = true;
            }
        }
    }

    /// <summary>
    /// Builds a label from the config Id and the activity name.
    /// </summary>
    public string GetSignature()
    {
        return string.Format("<活动>[{0} - {1}]", GetConfig().Id, GetActivityName());
    }

    #endregion
}
