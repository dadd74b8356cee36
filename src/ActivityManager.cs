using System;
using System.Collections.Generic;

public class ActivityManager : QuabeRex.Singleton<ActivityManager>, IOrderAction {
	public const string EVT_ACTIVITY_START_CUTSCENE_FINISH = "ActivityManager.EVT_ACTIVITY_START_CUTSCENE_FINISH";
	public const string EVT_ACTIVITY_PRE_START = "ActivityManager.EVT_ACTIVITY_PRE_START";
	public const string EVT_ACTIVITY_START = "ActivityManager.EVT_ACTIVITY_START";
	public const string EVT_ACTIVITY_CLOSE = "ActivityManager.EVT_ACTIVITY_CLOSE";
	public const string EVT_ACTIVITY_ASSETS_DOWNLOAD_COMPLETE = "ActivityManager.EVT_ACTIVITY_ASSETS_DOWNLOAD_COMPLETE";
	public static bool IsStarted2Completed(ActivityPeriod period) {
		return period == (period & (ActivityPeriod.Started | ActivityPeriod.Completed));
	}
	public static bool IsStarted2TimeUp(ActivityPeriod period) {
		return period == (period & (ActivityPeriod.Started | ActivityPeriod.Completed | ActivityPeriod.TimeUp));
	}

	public static bool IsPreStarted2TimeUp(ActivityPeriod period) {
		return period == (period & (ActivityPeriod.PreStarted | ActivityPeriod.Started | ActivityPeriod.Completed | ActivityPeriod.TimeUp));
	}
	public static bool IsStarted2Closed(ActivityPeriod period) {
		return period == (period & (ActivityPeriod.Started | ActivityPeriod.Completed | ActivityPeriod.TimeUp | ActivityPeriod.Closed));
	}
	public static bool IsPreStarted2Closed(ActivityPeriod period) {
		return period == (period & (ActivityPeriod.PreStarted | ActivityPeriod.Started | ActivityPeriod.Completed | ActivityPeriod.TimeUp | ActivityPeriod.Closed));
	}
	public static bool IsOpened2TimeUp (ActivityPeriod period) {
		return period == (period & (ActivityPeriod.Opened | ActivityPeriod.Started | ActivityPeriod.Completed | ActivityPeriod.TimeUp));
	}
	public static bool IsOpened2Closed (ActivityPeriod period) {
		return period == (period & (ActivityPeriod.Opened | ActivityPeriod.Started | ActivityPeriod.Completed | ActivityPeriod.TimeUp | ActivityPeriod.Closed));
	}

	private Dictionary<ActivityType, ActivityController> _controllers = new Dictionary<ActivityType, ActivityController>();
	public Dictionary<ActivityType, ActivityController> Controllers {
		get { return _controllers; }
	}
	private bool _canRefresh;
	private bool _isPaused;
	private float _pauseTime;
	private ActivityUserDataModel _userDataModel;
	private ActivityConfigDataModel _confDataModel = new ActivityConfigDataModel();
	private QuabeRex.Utils.MTJSONObject _localActivityIDs;

	public void Awake () {
		QuabeRex.EventManager.RegisterEvent<LevelStatus>("LoadingScene_LEVEL_SCENE_WALLPAPER_HIDED", OnEnterLevelScene);
		QuabeRex.EventManager.RegisterEvent(UserModel.ServerOverriderEvent, OnArchivingChanged);
		QuabeRex.EventManager.RegisterEvent<UserModel>(UserModel.USER_MODEL_RESET_EVENT, Reset);
		QuabeRex.EventManager.RegisterEvent<ActivityType>(EVT_ACTIVITY_START_CUTSCENE_FINISH, OnActivityStartCutsceneFinished);
		QuabeRex.EventManager.RegisterEvent<ActivityType>(EVT_ACTIVITY_CLOSE, OnActivityClosed);
		QuabeRex.EventManager.RegisterEvent<ActivityType>(EVT_ACTIVITY_ASSETS_DOWNLOAD_COMPLETE, OnActivityAssetsDownloadCompleted);
		QuabeRex.EventManager.RegisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, OnReadyToEnterMapScene);
		QuabeRex.EventManager.RegisterEvent<bool>(HopEnvController.AfterEnterMapAnimEvent, OnFinishedEnterMapScene);
		QuabeRex.EventManager.RegisterEvent(GameManager.EVENT_APP_WILL_QUIT, OnPrepareQuitGame);
		QuabeRex.EventManager.RegisterEvent<bool>(GameManager.EVENT_APP_PAUSE, OnAppPause);
		QuabeRex.EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
		QuabeRex.EventManager.RegisterEvent<string>(TaskInfo.FinishTaskEvent, OnTaskFinished);
	}

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.Activity;
    }

	private void OnReadyToEnterMapScene (bool changeScene) {
		foreach(KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
			if (pair.Value != null) {
				pair.Value.OnReadyToEnterMapScene(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap, changeScene);
			}
		}
		
		if (!_canRefresh) {
			_canRefresh = true;
			if (_isPaused) {
				_pauseTime = UnityEngine.Time.realtimeSinceStartup;
			}
		}
		CheckDelayOperations();
	}

	private void OnFinishedEnterMapScene (bool changeScene) {
		if (QuabeRex.Singleton<GameManager>.Instance.User.IsInNormalMap()) {
			RequestActivityList();
		}
		foreach(KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
			if (pair.Value != null) {
				pair.Value.OnFinishedEnterMapScene(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap, changeScene);
			}
		}
		_isNoBlockAutoShowTriggered = false;
	}

	private void CheckDelayOperations () {
		if (_confDataModel != null && _userDataModel != null) {
			FoodTruckActivityController.DelayOption();
			BalloonActivityController.DelayOption();

			// if any delay operation, must be serialize
			SerializeToJson();
		}
	}

	public void OnEnterLevelScene (LevelStatus levelStatus) {
		foreach(KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
			if (pair.Value != null) {
				pair.Value.OnEnteredLevelScene(levelStatus);
			}
		}

		// if enter level scene will trigger serialize
		SerializeToJson();
	}

	private void OnArchivingChanged () {
		foreach(KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
			if (pair.Value != null) {
				pair.Value.OnArchivingChanged(false);
			}
		}
		SerializeToJson();
	}

	public bool GetIsAllActivityPassed (UserModel user) {
		foreach (KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
			if (pair.Value != null) {
				bool passed = pair.Value.GetIsStartConditionPassed(user);
				if (!passed) {
					return false;
				}
			}
		}
		return true;
	}
	
	private void LateUpdate () {
		if (_isPaused || !_canRefresh) return;

		// do not refresh for one frame
		if (_isSkipFrame) {
			_isSkipFrame = false;
			return ;
		}

		RefreshControllers(UnityEngine.Time.unscaledDeltaTime);
	}

	private void OnAppPause (bool pauseStatus) {
		_isPaused = pauseStatus;
		if (pauseStatus) {
			if (_canRefresh) {
				_pauseTime = UnityEngine.Time.realtimeSinceStartup;
			}
		} else {
			if (_canRefresh ) {
				RefreshControllers(UnityEngine.Mathf.Max(0, UnityEngine.Time.realtimeSinceStartup - _pauseTime));
				_pauseTime = 0;
				_isSkipFrame = true;
			}
		}
	}

	private void RefreshControllers (float deltaTime) {
		foreach(KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
			if (pair.Value != null) {
				pair.Value.Refresh(deltaTime);
			}
		}
	}

	private bool _isNoBlockAutoShowTriggered = false;
	public bool Execute () {
		MapType mapType = QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap;
		if (!_isNoBlockAutoShowTriggered) {
			foreach(KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
				if (pair.Value != null) {
					ActivityStatus status = pair.Value.GetStatus();
					if (status == ActivityStatus.Normal || status == ActivityStatus.ReadyToStart) {
						pair.Value.CheckNoBlockMapSceneAutoShow(mapType);
					}
				}
			}
			_isNoBlockAutoShowTriggered = true;
		}
									
		if (!ActivityEntry.hasAnimatingEntry) {
			foreach(KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
				if (pair.Value != null) {
					ActivityStatus status = pair.Value.GetStatus();
					if (status == ActivityStatus.Normal || status == ActivityStatus.ReadyToStart) {
						if (pair.Value.CheckBlockMapSceneAutoShow(mapType)) {
							return true; // start first activity
						}
					}
				}
			}
		}
		return false;
	}

    /// <summary>
    /// 去重 2.0.25-
    /// </summary>
    private Dictionary<ActivityType, int> DeDuplicateActivities (List<QuabeRex.Utils.MTJSONObject> infoList) {
        Dictionary<ActivityType, int> dict = new Dictionary<ActivityType, int>();
        Type type = typeof(ActivityType);
        if (infoList != null) {
            foreach(QuabeRex.Utils.MTJSONObject info in infoList) {
                if (Enum.IsDefined(typeof(ActivityType), info.GetString("type", string.Empty))) {
                    ActivityType activityType = (ActivityType)Enum.Parse(type, info.GetString("type", string.Empty));
                    int activityID = info.GetInt("activityID", 0);
                    if (dict.ContainsKey(activityType)) {
                        dict[activityType] = System.Math.Max(dict[activityType], activityID);
                    } else {
                        dict.Add(activityType, activityID);
                    }
                } else {
#if UNITY_EDITOR
                    MTDebug.LogErrorFormat("#<活动># ======非法的活动类型：{0}======", info.GetString("type", string.Empty));
#endif
                }
            }
        }

        return dict;
    }

    /// <summary>
    /// 活动类型去重 保留最大ActivityId 2.0.26+
    /// </summary>
    private List<QuabeRex.Utils.MTJSONObject> DeDuplicateActivities2(List<QuabeRex.Utils.MTJSONObject> infoList) {
        Dictionary<ActivityType, int> dict = new Dictionary<ActivityType, int>();
        var latestInfos = new Dictionary<ActivityType, QuabeRex.Utils.MTJSONObject>();
        Type type = typeof(ActivityType);
        if (infoList != null) {
            foreach (QuabeRex.Utils.MTJSONObject info in infoList) {
                if (Enum.IsDefined(typeof(ActivityType), info.GetString("type", string.Empty))) {
                    ActivityType activityType = (ActivityType)Enum.Parse(type, info.GetString("type", string.Empty));
                    int activityID = info.GetInt("activityID", 0);
                    if (dict.ContainsKey(activityType)) {
                        var preActivity = dict[activityType];
                        if (activityID > preActivity) {
                            dict[activityType] = activityID;
                            latestInfos[activityType] = info;
                        }
                    } else {
                        dict.Add(activityType, activityID);
                        latestInfos.Add(activityType, info);
                    }
                }
                else {
#if UNITY_EDITOR
                    MTDebug.LogErrorFormat("#<活动># ======非法的活动类型：{0}======", info.GetString("type", string.Empty));
#endif
                }
            }
        }
        var result = new List<QuabeRex.Utils.MTJSONObject>();
        foreach (KeyValuePair<ActivityType, QuabeRex.Utils.MTJSONObject> pair in latestInfos) {
            result.Add(pair.Value);
        }
        return result;
    }

	private bool _isServerSyncLocked = false;
	private bool _isSkipFrame = false;
	private void RequestActivityList () {
		if (!_isServerSyncLocked) {
			GameServerHelper.Instance.GetVaildActivityIDs(_localActivityIDs);
			_isServerSyncLocked = true;
		}
	}

	public void OnResponseActivityIDs (List<QuabeRex.Utils.MTJSONObject> serverActivityIDs, long serverTime) {
		Dictionary<ActivityType, int> serverIds = DeDuplicateActivities(serverActivityIDs);
		Dictionary<ActivityType, int> localMaxIds = new Dictionary<ActivityType, int>();
		// check local activity configs is valid or not in server
		if (_confDataModel != null && _confDataModel.Data != null) {
			Dictionary<ActivityType, int> localIds = DeDuplicateActivities(_confDataModel.Data.list);
			foreach (var pair in localIds) {
				int id = pair.Value;
				ActivityType activityType = pair.Key;
				if (!serverIds.ContainsKey(activityType) || serverIds[activityType] != id) {
					// need to disable current activity
					ActivityController controller = GetController(activityType, false);
					if (controller != null && controller.GetConfig().Id == id 
					                       && controller.GetPeriod() != ActivityPeriod.Closed) {
						controller.CloseByServer(serverTime);
					}
				}

				if (localMaxIds.ContainsKey(activityType)) {
					if (localMaxIds[activityType] < id) {
						localMaxIds[activityType] = id;
					}
				} else {
					localMaxIds.Add(activityType, id);
				}
			}
		}
		SerializeToJson();

		// find waited activities from server
		QuabeRex.Utils.MTJSONObject waitedList = QuabeRex.Utils.MTJSONObject.CreateList();
		foreach (var pair in serverIds) {
			if (localMaxIds.ContainsKey(pair.Key) && localMaxIds[pair.Key] >= pair.Value) {
				continue;
			}
			waitedList.Add(pair.Value);
		}
		RequestOpenedActivitiesInfo(waitedList);
	}

	public void OnResponseActivityIDsFailed () {
		_isServerSyncLocked = false;
	}

	private void RequestOpenedActivitiesInfo (QuabeRex.Utils.MTJSONObject activityIDs) {
		if (activityIDs != null && activityIDs.list != null && activityIDs.list.Count > 0) {
			GameServerHelper.Instance.GetActivityInfo(activityIDs);
		} else {
			_isServerSyncLocked = false;
		}
	}

	public void OnResponseActivitiesInfo (List<QuabeRex.Utils.MTJSONObject> activities, long serverTime) {
		UpdateActivitiesInfo(activities, serverTime);
		_isServerSyncLocked = false;
	}
	
	public void OnResponseActivitiesInfoFailed () {
		_isServerSyncLocked = false;
	}

	private void UpdateActivitiesInfo (List<QuabeRex.Utils.MTJSONObject> activities, long serverTime = 0) {
		_localActivityIDs = QuabeRex.Utils.MTJSONObject.CreateList();
		if (activities != null) {
			QuabeRex.Utils.MTJSONObject localJson = (_userDataModel == null) ? null : _userDataModel.Data;
			long currentTime = QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
        	foreach (QuabeRex.Utils.MTJSONObject aInfo in activities) {
				int id = aInfo.GetInt("activityID", 0);
        		string typeStr = aInfo.GetString("type", string.Empty);
        		if (!Enum.IsDefined(typeof(ActivityType), typeStr)) {
#if UNITY_EDITOR
					MTDebug.LogErrorFormat("#<活动># ======非法的活动类型：{0}======", typeStr);
#endif
                    continue;
                }
				
        		ActivityType activityType = (ActivityType)Enum.Parse(typeof(ActivityType), typeStr);
        		long gStartAt = aInfo.GetLong("startAt", 0);
				long previewStartAt = aInfo.GetLong("previewStartAt", 0);
				long startAt = previewStartAt > 0 ? previewStartAt : gStartAt;
        		long endAt = aInfo.GetLong("endAt", 0);
				if (serverTime > 0) {
					bool currentTimeLessThanStart = startAt > currentTime;
					bool currentTimeLargerThanEnd = endAt <= currentTime;
					if (currentTimeLessThanStart || currentTimeLargerThanEnd) {
#if UNITY_EDITOR
						string infoType = currentTimeLessThanStart ? "未开始" : "已结束";
						MTDebug.LogErrorFormat("#<活动># ======{0}：[{1} - {2}]======", infoType, id, activityType);
#endif
						continue;
					}
				}

				QuabeRex.Utils.MTJSONObject userActivityJson = (localJson == null) ? null : localJson.Get(id.ToString());
				if (userActivityJson != null) {
					// closed activities , always update config data
					bool isClosed = userActivityJson.GetBool("isClosed", false);
					if (isClosed) {
						long localStartAt = userActivityJson.GetLong("startTime", 0);
						bool isOpenCutsceneTriggered = userActivityJson.GetBool("isOpenCutsceneTriggered", false);
						bool isCloseCutsceneTriggered = userActivityJson.GetBool("isCloseCutsceneTriggered", false);
						bool isCloseCutsceneFinished = userActivityJson.GetBool("isCloseCutsceneFinished", false);
						if (isCloseCutsceneFinished && !isCloseCutsceneTriggered) {
							// for not purchased auto close activity
							userActivityJson.Set("isCloseCutsceneTriggered", true, true);
							isCloseCutsceneTriggered = true;
						}
						bool isCutsceneValid = localStartAt > 0 && isOpenCutsceneTriggered && !isCloseCutsceneTriggered;
						if (!isCutsceneValid) {
#if UNITY_EDITOR
							MTDebug.LogErrorFormat("#<活动># ======已关闭：[{0} - {1}]======", id, activityType);
#endif
							continue;
						}
					} 

					_localActivityIDs.Add(id);
					// in preStart-position when timeup or in start-position when  timeup or closed
					if (startAt > currentTime || endAt <= currentTime) {
						long preStartTime = userActivityJson.GetLong("preStartTime", 0);
						long startTime = userActivityJson.GetLong("startTime", 0);
						bool isPreStartNotTriggered = previewStartAt > 0 && preStartTime == 0;
						bool isStartNotTriggered = gStartAt > 0 && startTime == 0;
						if (isPreStartNotTriggered || isStartNotTriggered) {
#if UNITY_EDITOR
							MTDebug.LogErrorFormat("#<活动># ======开关状态可能有误：[{0} - {1}]======", id, activityType);
#endif
							continue;
						}
					}
				} else {
					_localActivityIDs.Add(id);
				}

				if (ActivityConfigValidator.IsValid(aInfo)) {
					ActivityController controller = GetController(activityType, true);
					if (controller != null) {
						controller.Init();
						controller.SetConfigData(aInfo);
						controller.SetUserModel(userActivityJson, serverTime);
					}
				} else {
					MTDebug.LogError("#<活动># ======非法活动配置，忽略：[" + id + " - " + activityType + "]======");
				}
        	}
        }
        SerializeToJson();
	}

	public void OnLevelStart (LevelStatus levelStatus) {
		foreach(KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
			if (pair.Value != null) {
				pair.Value.OnLevelStart(levelStatus);
			}
		}
	}

	public void OnLevelWin (LevelStatus levelStatus) {
		foreach(KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
			if (pair.Value != null) {
				pair.Value.OnLevelWin(levelStatus);
			}
		}
	}

	public void OnLevelComplete (LevelStatus levelStatus) {
		foreach(KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
			if (pair.Value != null) {
				pair.Value.OnLevelCompleted(levelStatus);
			}
		}
	}

	public void OnLevelLeaveWithoutMove (LevelStatus levelStatus) {
		foreach(KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
			if (pair.Value != null) {
				pair.Value.OnLevelLeavedWithoutMove(levelStatus);
			}
		}
	}

	// resetting userModel, reset current localization data model
	private void Reset (UserModel userModel) {
		if (userModel.CurrUser) {
			foreach(KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
				if (pair.Value != null) {
					pair.Value.OnArchivingChanged(true);
				}
			}
			Controllers.Clear();
			if (_confDataModel != null) {
				_confDataModel.Reset();
				_confDataModel.Serialize();
			}
			if (_userDataModel != null) {
				_userDataModel.Reset();
			}
		}
	}

	public void SerializeToJson () {
		if (_confDataModel != null) {
			_confDataModel.Serialize();
		}
		if (_userDataModel != null) {
			_userDataModel.SerializeToJson(UserDataSerializeType.Local);
		}
	}

	public void OnGameInited () {
		_confDataModel.Deserialize();
		_userDataModel = QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<ActivityUserDataModel>();
		List<QuabeRex.Utils.MTJSONObject> result = DeDuplicateActivities2(_confDataModel.Data.list);
		UpdateActivitiesInfo(result);
	}

	public void OnUserLogin (bool launch) {
		foreach(KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
			if (pair.Value == null) continue;
			pair.Value.OnUserLogin(launch);
		}
	}

	private void OnPrepareQuitGame () {
		foreach(KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
			if (pair.Value != null) {
				pair.Value.OnPrepareQuitGame();
			}
		}
	}

	private void OnHopEnvStatusChanged (HopEnvStatus status) {
		foreach(KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
			if (pair.Value != null) {
				pair.Value.OnHopEnvStatusChanged(status);
			}
		}
	}

	private void OnTaskFinished (string taskId) {
		foreach(KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
			if (pair.Value != null) {
				pair.Value.OnTaskFinished(taskId);
			}
		}
	}

	#region button deco
	private void OnActivityStartCutsceneFinished(ActivityType activityType) {
		UpdateLvBtnDecoStatus();
	}
	private void OnActivityClosed(ActivityType activityType) {
		UpdateLvBtnDecoStatus();
	}
	private void OnActivityAssetsDownloadCompleted(ActivityType activityType) {
		UpdateLvBtnDecoStatus();
	}
	public void UpdateLvBtnDecoStatus() {
		foreach(KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
			if (pair.Value != null) {
				pair.Value.UpdateLvBtnDecoStatus();
			}
		}
	}
	#endregion

	#region special levels status & award
	private Dictionary<LevelGroupType, LevelStatus> _levelStatuses = new Dictionary<LevelGroupType, LevelStatus>();

    public void AddLevelStatus(LevelGroupType type, int level)
    {
        RemoveLevelStatus(type);
        this._levelStatuses.Add(type, new LevelStatus(QuabeRex.Singleton<GameManager>.Instance.User, level, type));
    }

    public void RemoveLevelStatus(LevelGroupType type)
    {
        if (this._levelStatuses.ContainsKey(type)) {
            this._levelStatuses.Remove(type);
        }
    }

    public LevelStatus GetLevelStatus(LevelGroupType type)
    {
        if (!this._levelStatuses.ContainsKey(type)) {
            return null;
        }
        return this._levelStatuses[type];
    }

    public LevelStatus GetLevelStatus(int level)
    {
        foreach (KeyValuePair<LevelGroupType, LevelStatus> pair in this._levelStatuses) {
            if (pair.Value.Level == level) {
                return pair.Value;
            }
        }
        return null;
    }


	public int GetNextLevelId (LevelGroupType type) {
		ActivityController controller = null;
		switch (type) {
		case LevelGroupType.BeachActivity: {
			controller = GetController(ActivityType.Summer_Event_A);
			break;
		}
		case LevelGroupType.HalloweenActivity: {
			controller = GetController(ActivityType.Halloween_Event_A);
			break;
		}
		
		}
		if (controller != null) {
			return controller.GetNextLevelId();
		}
		return -1;
	}
	#endregion

	#region getter
	// if You want to add new Activity to the game, PLEASE add the code like blow.
	public ActivityController GetController (ActivityType type, bool autoCreate = false) {
		if (!Controllers.ContainsKey(type)) {
			if (!autoCreate) return null;
			switch (type) {
				case ActivityType.DailyEvent_FoodTruck_B: {
					Controllers[type] = new FoodTruckActivityController();
					break;
				}
				case ActivityType.DailyEvent_SaveMoney: {
					Controllers[type] = new SaveMoneyActivityController();
					break;
				}
				case ActivityType.DailyEvent_Balloon_A: {
					Controllers[type] = new BalloonActivityController();
					break;
				}
				case ActivityType.DailyEvent_LuckyStreak: {
					Controllers[type] = new LuckyStreakActivityController();
					break;
				}
				case ActivityType.Summer_Event_A: {
					Controllers[type] = new BeachActivityController();
					break;
				}
				case ActivityType.DailyEvent_Ducks: {
					Controllers[type] = new FindDucksActivityController();
					break;
				}
				case ActivityType.feature_promotion_amazon: {
					Controllers[type] = new AmazonFeaturePromotionController();
					break;
				}
				case ActivityType.Apple_Feature_0801: {
					Controllers[type] = new IOSFeaturePromotionController();
					break;
				}
				case ActivityType.ToyCarEvent: {
					Controllers[type] = new ToyCarRacingActivityController();
					break;
				}
				case ActivityType.HappyCooking: {
					Controllers[type] = new BakeActivityController();
					break;
				}
				case ActivityType.Halloween_Event_A: {
					Controllers[type] = new HalloweenActivityController();
					break;
				}
				case ActivityType.Feature_Halloween_Blackcat: {
					Controllers[type] = new HalloweenBlackCatController();
					break;
				}
				case ActivityType.Feature_DayofDead: {
					Controllers[type] = new DayOfTheDeadPromotionController();
					break;
				}
				case ActivityType.DailyEvent_GuitarStreak: {
					Controllers[type] = new GuitarStreakActivityController();
					break;
				}
				case ActivityType.ChristmasLogin: {
					Controllers[type] = new ChristmasLoginActivityController();
					break;
				}
				case ActivityType.Feature_Thanksgiving_Sale: {
					Controllers[type] = new ThanksGivingSaleActivityController();
					break;
				}
				case ActivityType.SnowballEvent: {
					Controllers[type] = new SnowBallActivityController();
					break;
				}
				case ActivityType.BoardGame: {
					Controllers[type] = new BoardGameActivityController();
					break;
				}
				case ActivityType.Feature_NewYear_Sale: {
					Controllers[type] = new NewYearActivityController();
					break;
				}
				case ActivityType.Feature_Christmas_Sale: {
					Controllers[type] = new ChristmasSaleActivityController();
					break;
				}
				case ActivityType.Feature_Winter_Sale: {
					Controllers[type] = new WinterSaleActivityController();
					break;
				}
				case ActivityType.TimeLimitedDecor: {
					Controllers[type] = new TimeLimitedDecorActivityController();
					break;
				}
				case ActivityType.ValentineSale: {
					Controllers[type] = new ValentineSaleActivityController();
					break;
				}
				case ActivityType.Combination_Sofa_Sale: {
					Controllers[type] = new CombinationSofaSaleActivityController();
					break;
				}
				case ActivityType.Combination_Tea_Sale: {
					Controllers[type] = new CombinationTeaSaleActivityController();
					break;
				}
				case ActivityType.Combination_Clock_Sale: {
					Controllers[type] = new CombinationClockSaleActivityController();
					break;
				}
				case ActivityType.Combination_Package_Sale: {
					Controllers[type] = new CombinationPackageSaleActivityController();
					break;
				}
                default:
                    Controllers[type] = null;
                    break;
			}
		}
		return Controllers[type];
	}

	public T GetController<T> (ActivityType type, bool autoCreate = false) where T : ActivityController {
		ActivityController controller = GetController(type, autoCreate);
		if (controller != null && controller is T) {
			return (T)controller;
		}
		return null;
	}

	// special case
	public ActivityPeriod GetPeriod (ActivityType type) {
		ActivityController controller = GetController(type, false);
		if (controller != null) {
			return controller.GetPeriod();
		}
		return ActivityPeriod.Closed;
	}

	// special case
	public ActivityStatus GetStatus (ActivityType type) {
		ActivityController controller = GetController(type, false);
		if (controller != null) {
			return controller.GetStatus();
		}
		return ActivityStatus.Undefined;
	}

	public ActivityConfigDataModel GetConfigDataModel () {
		return _confDataModel;
	}

	public ActivityUserDataModel GetUserDataModel () {
		return _userDataModel;
	}

	public ActivityConfig GetConfig (ActivityType activityType) {
		ActivityController controller = GetController(activityType, false);
		if (controller != null) {
			return controller.GetConfig();
		}
		return null;
	}

	public ActivityUserModel GetUserModel (ActivityType type) {
		ActivityController controller = GetController(type, false);
		if (controller == null) {
			return null;
		}
		return controller.GetUserModel();
	}

	public T GetUserModel<T> (ActivityType type) where T : ActivityUserModel {
		ActivityUserModel userModel = GetUserModel(type);
		if (userModel != null && userModel is T) {
			return (T)userModel;
		}
		return null;
	}

	public bool GetIsResReady (ActivityType activityType) {
		ActivityController controller = GetController(activityType, false);
		return controller != null && controller.IsResReady;
	}

	public ActivityPeriod GetActivityPeriod (ActivityType type) {
		ActivityController controller = GetController(type, false);
		if (controller != null) {
			return controller.GetPeriod();
		}
		return ActivityPeriod.Closed;
	}

	public bool IsCanGetAwardsInLevel (ActivityType type, LevelStatus levelStatus) {
		ActivityController controller = GetController(type, false);
		if (controller != null) {
			return controller.IsCanGetAwardsInLevel(levelStatus);
		}
		return false;
	}

	public bool IsNeedShowLevelAwardsUI (ActivityType type, LevelStatus levelStatus) {
		ActivityController controller = GetController(type, false);
		if (controller != null) {
			return controller.IsNeedShowLevelAwardsUI(levelStatus);
		}
		return false;
	}

	public bool GetIsShowMapEntry(ActivityType type) {
		ActivityController controller = GetController(type, false);
		if (controller != null) {
			return controller.GetIsCanShowMapEntry();
		}
		return false;
	}

	public bool GetIsLatestActivity(ActivityType type) {
		long activityStartAt = 0;
		long activityCreatedAt = 0;
		ActivityType latestType = ActivityType.Undefined;
		foreach (KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
			if (pair.Value != null && pair.Value.GetIsCanShowLvBtnDeco()) {
				long aStartAt = pair.Value.GetUserModel().startTime;// GetUserModel can not be null in this case
				long aCreatedAt = pair.Value.GetConfig().OpenTime;// GetConfig never return null in this case
				if (aStartAt > activityStartAt || (aStartAt == activityStartAt && aCreatedAt > activityCreatedAt)) {
					activityCreatedAt = aCreatedAt;
					activityStartAt = aStartAt;
					latestType = pair.Value.GetActivityType();
				}
			}
		}
		return latestType == type;
	}

	public int GetConfigID (ActivityType activityType) {
		ActivityConfig config = GetConfig(activityType);
		if (config != null) {
			return config.Id;
		}
		return int.MaxValue;
	}

	public long GetConfigPreOpenTime (ActivityType activityType) {
		ActivityConfig config = GetConfig(activityType);
		if (config != null) {
			return config.PreOpenTime;
		}
		return long.MaxValue;
	}

	public long GetPreStartTime (ActivityType activityType) {
		ActivityUserModel userModel = GetUserModel(activityType);
		if (userModel != null) {
			return userModel.preStartTime;
		}
		return long.MaxValue;
	}

	public long GetConfigOpenTime (ActivityType activityType) {
		ActivityConfig config = GetConfig(activityType);
		if (config != null) {
			return config.OpenTime;
		}
		return long.MaxValue;
	}

	public long GetStartTime (ActivityType activityType) {
		ActivityUserModel userModel = GetUserModel(activityType);
		if (userModel != null) {
			return userModel.startTime;
		}
		return long.MaxValue;
	}

	public double GetTimeLeft (ActivityType activityType) {
		ActivityUserModel userModel = GetUserModel(activityType);
		if (userModel != null) {
			return userModel.timeLeft;
		}
		return 0;
	}

	public double GetTimeLeftForDisplay (ActivityType activityType) {
		ActivityUserModel userModel = GetUserModel(activityType);
		if (userModel != null) {
			return userModel.timeLeftForDisplay;
		}
		return 0;
	}

	public int GetGoingOnActivityId (ActivityType activityType) {
		ActivityController controller = GetController(activityType);
		if (controller != null && IsStarted2Completed(controller.GetPeriod())) {
			return controller.GetConfig().Id;
		}
		return -1;
	}

	public QuabeRex.Utils.MTJSONObject[] GetLastCloseConfigAndUserData(ActivityType type) {
		QuabeRex.Utils.MTJSONObject config = null;
		QuabeRex.Utils.MTJSONObject userData = null;
		// roll back to find from user data model
		if (_confDataModel != null && _confDataModel.Data != null && _confDataModel.Data.list != null && _userDataModel != null && _userDataModel.Data != null) {
			List<QuabeRex.Utils.MTJSONObject> conf = _confDataModel.Data.list;
			QuabeRex.Utils.MTJSONObject localJson = _userDataModel.Data;
			foreach (QuabeRex.Utils.MTJSONObject item in conf) {
				if (item == null || item.GetString("type", string.Empty) != type.ToString()) continue;
				QuabeRex.Utils.MTJSONObject ud = localJson.Get(item.GetInt("activityID", 0).ToString());
				if (ud == null || !ud.GetBool("isClosed", false) || !ud.GetBool("isOpenCutsceneTriggered", false)) continue;
				if (config == null) {
					config = item;
					userData = ud;
				} else {
					if (item.GetLong("startAt", 0) > config.GetLong("startAt", 0)) {
						config = item;
						userData = ud;
					} else if (item.GetLong("startAt", 0) == config.GetLong("startAt", 0) && item.GetInt("activityID", 0) > config.GetInt("activityID", 0)) {
						config = item;
						userData = ud;
					}
				}
			}
		}
		if (config != null && userData != null) {
			return new QuabeRex.Utils.MTJSONObject[]{config, userData};
		}
		return null;
	}

	// start activities' resources
	public List<string> GetAllRes (bool onlyMissing) {
		List<string> result = new List<string>();
		foreach (KeyValuePair<ActivityType, ActivityController> pair in Controllers) {
			if (pair.Value != null && IsStarted2Closed(pair.Value.GetPeriod())) {
				string[] resNames = pair.Value.GetDownloadResNames();
				
				foreach (string resName in resNames) {
					if (!result.Contains(resName)) {
						if (onlyMissing) {
							if (QuabeRex.Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, resName)) {
								result.Add(resName);
							}
						} else {
							result.Add(resName);
						}
	
					}
				}
			}
		}
		return result;
	}
	#endregion

	public static string GetDateTimeString (System.DateTime d) {
		return d.ToString("yyyy年MM月dd日 HH:mm:ss");
	}
}
