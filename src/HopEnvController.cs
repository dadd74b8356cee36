/*
 * Runs the map scene: one live instance, reachable through Current, holds the scene status,
 * switches maps and reports time spent on each map. Setting Status picks the player-info header
 * setup, recomputes camera and map pause through UpdateOperable, and broadcasts StatusUpdateEvent.
 * A map switch goes GotoMap, then UnLoadMap (leave tracking, destroy the old map), then the
 * LoadMap coroutine (resolve an enterable map, instantiate its prefab, load resources). SetProcess
 * feeds load progress to OnProcess, which polls it each frame, drives the loading panel and runs
 * the post-load steps. CanEnterMap and IsMapAreaUnlock gate every fallback choice LoadMap makes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using QuabeRex;
using QuabeRex.Utils;
using Facebook.Unity;

/// <summary>
/// Scene states. The Status setter treats Visit and Cutscene as hiding the player header, and
/// treats BeachPartyMap, HalloweenMap and TimeLimitedDecorMap as activity states, where the map
/// keeps running.
/// </summary>
public enum HopEnvStatus : int
{
    None = -1,
    Normal = 0,
    Visit = 1,
    Editer = 2,
    Cutscene = 3,
    LimitedTimeSale = 4,
    BeachPartyMap = 5,
    HalloweenMap = 6,
    TimeLimitedDecorMap = 7,
    Task = 8,
    destroyed = 9,
}

public partial class HopEnvController : MonoBehaviour {

	/// <summary>
	/// EventManager keys raised by this controller. StatusUpdateEvent carries the new status, and
	/// the two EnterMapAnim events carry the changeScene flag.
	/// </summary>
	public static string StatusUpdateEvent = "HopEnvControllerStatusUpdateEvent";
	public static string InitFinishedEvent = "HopEnvControllerInitFinishedEvent";
	public static string MapChangeFinishedEvent = "MapChangeFinishedEvent";
	public static string MapChangeStartEvent   = "MapChangeStartEvent";
	public static string BeforeEnterMapAnimEvent = "BeforeEnterMapAnimEvent";
	public static string AfterEnterMapAnimEvent = "AfterEnterMapAnimEvent"; 

	/// <summary>
	/// Assigned in Awake, so Current is null until the scene's controller has woken.
	/// </summary>
	static HopEnvController _current = null;
	public static HopEnvController Current{
		get {return _current;}
	}
	
	public MapCamera 		mapCamera;
	public Canvas	 		uiRoot;
	public Canvas			uiOverlayRoot;
	
	/// <summary>
	/// Visit data is filled by OnVisitInitEnd from the server reply and partly cleared by
	/// ResetVisitInfo.
	/// </summary>
	VisitFriendType 		_visitFriendType;
	HopEnvStatus 			_visitBackStatus;
	UserModel 				_visitUserModel;
	/// <summary>
	/// Set when the visited user's data needs a newer client; step -3 then shows the update box
	/// instead of the network box.
	/// </summary>
	bool					_visitHightDataVersion = false;
	
	/// <summary>
	/// Updated only by the Status setter. It holds the status that was replaced, which the end of a
	/// visit can return to.
	/// </summary>
	HopEnvStatus 			_lastStatus;
	HopEnvStatus 			_status;
	/// <summary>
	/// Editor state is only operable while this is empty, meaning no skin is selected in the
	/// customize panel.
	/// </summary>
	string					_editerSkinId = string.Empty;
	/// <summary>
	/// Reading this has a side effect: while a timer runs it folds the elapsed time into the count
	/// and restarts the timer. With start 100, now 130 and count 0, it returns 30 and moves start
	/// to 130.
	/// </summary>
	public long CurrMapTimeCount
	{
		get
		{
			if(_currMapTimeStart > 0)
				SetMapTimeStatus(1);
			return _currMapTimeCount;
		}
	}

	/// <summary>
	/// Timestamp of the running interval; 0 means timing is paused.
	/// </summary>
	private long _currMapTimeStart;
	
	private long _currMapTimeCount;

	MapManager 				_mapManager;
	
	/// <summary>
	/// Visit step machine. -1 is idle, 0 to 4 is the normal flow, and -2/-3 is the failure path;
	/// TryVisitNextStep interprets it.
	/// </summary>
	int						_visitStep = -1;
	string					_visitId = string.Empty;
	string					_visitFbId = string.Empty;
	string					_visitFbName = string.Empty;
    string                  _fakeSkinKey = string.Empty;
	public string hightFriendFbid = string.Empty;
	
	/// <summary>
	/// Progress 0..1 written by SetProcess when there is no loading scene and polled by OnProcess;
	/// 1 ends the poll.
	/// </summary>
	float					_loadMapProcess;

	/// <summary>
	/// Maps each previewed object to the skin index it had before preview, so EndPreviewSkins can
	/// put it back.
	/// </summary>
	private Dictionary<MapEnviromentObject, int> _previewOrigalSkins;
	private System.Action _previewSkinEndCallback;
	private string _previewSkinTrackSource;
	private string _previewSkinTrackSkins;
	
	/// <summary>
	/// Header setups handed to UserInfo: one for visits, one for beach/halloween activity maps and
	/// one for the normal and time-limited decor map.
	/// </summary>
	private UserInfoParams  _visitUserInfoParams = new UserInfoParams(false);
	private UserInfoParams _activityUserInfoParams = new UserInfoParams(true, true, true, true, false);
	private UserInfoParams _userInfoParams = new UserInfoParams(true);

	public bool IsActivityMap()
	{
		return GameManager.Instance.IsActivityMap();
	}
	
	public bool IsTimeLimitedDecorMap(){
		return GameManager.Instance.IsTimeLimitedDecorMap();
	}
	
    /// <summary>
    /// True from StartVisit until ResetVisitInfo, including the failure steps.
    /// </summary>
    public bool IsVisitAction
    {
		get
		{ 
			return _visitStep != -1;
		}
	}
	
	public string VisitId
    {
		get
		{
			return _visitId;
		}
	}
	
	public string VisitFbId
    {
		get
		{
			return _visitFbId;
		}	
	}

	public string VisitFbName
    {
		get
		{
			return _visitFbName;
		}	
	}
	
	/// <summary>
	/// Falls back to 0 while no visited user model is loaded.
	/// </summary>
	public int VisitAvatarId
    {
		get
		{ 
			if(_visitUserModel == null)
				return 0;
			else
				return _visitUserModel.avataId;
		}
	}

    public VisitFriendType VisitFriendType
    {
		get 
		{ 
			return _visitFriendType;
		}	
	}
	
	public HopEnvStatus VisitBackStatus
    {
		get 
		{
			return _visitBackStatus;
		}
		set
		{
			_visitBackStatus = value;
		}
	}

    public void SetFakeSkinKey(string key)
    {
        _fakeSkinKey = key;
    }
	
	public HopEnvStatus LastStatus
    {
		get 
		{
			return _lastStatus;
		}	
	}
	
	public bool IsActivityStatus
    {
		get 
		{
			return Status == HopEnvStatus.BeachPartyMap || Status == HopEnvStatus.HalloweenMap || Status == HopEnvStatus.TimeLimitedDecorMap;
		}
	}
	
	/// <summary>
	/// Any assignment, even to the same value, overwrites LastStatus, reconfigures the header,
	/// recomputes operability and raises StatusUpdateEvent, in that order.
	/// </summary>
	public HopEnvStatus Status
    {
		get 
		{
			return _status;
		}
		set
		{
			_lastStatus = _status;
			_status = value;
			if(UserInfo.Current != null)
            {
				// Visit and Cutscene clear the header base. Time-limited decor uses the normal
				// setup, the other activity maps use the activity setup, and everything else uses
				// the normal setup.
				if(_status == HopEnvStatus.Visit || _status == HopEnvStatus.Cutscene)
					UserInfo.Current.SetBase(null);
                else if(IsActivityStatus)
                {
                    if(_status == HopEnvStatus.TimeLimitedDecorMap)
                    {
                        UserInfo.Current.SetBase(_userInfoParams);
                    }
                    else
                    {
                        UserInfo.Current.SetBase(_activityUserInfoParams);
                    }
                }
				else
					UserInfo.Current.SetBase(_userInfoParams);
            }

			// Run before the event so listeners already see the new camera and pause state.
			UpdateOperable();
			
			EventManager.ExecuteEvent<HopEnvStatus>(StatusUpdateEvent, _status);
		}
	}
	
	public void UpdateEditerSkin(string id, SkinCustomizePanelEntry entry, int selectedIndex, bool allowCancel){
		_editerSkinId = id;

		UpdateOperable();
	}
	
	public void OnUIBoxOverlayInfoChangedEvent()
	{
		if(GameManager.Instance.IsActiveMapScene())
		{
			UpdateOperable();
		}
	}

	public void OnTuorialStart(string tutorialId)
	{
		if(GameManager.Instance.IsActiveMapScene())
		{
			UpdateOperable();
		}
	}
	
	/// <summary>
	/// The camera is operable only with no overlay box, no blocking cutscene and no tutorial, and
	/// only in Normal, Visit, an activity status, or Editer with no skin selected. The map pauses
	/// whenever the status is neither Normal nor an activity status, or a box is open. Visit
	/// therefore leaves the camera usable but the map paused.
	/// </summary>
	public            void UpdateOperable()
	{
		bool tmpValue = !UIBoxOverlay.HasBox () && !CutsceneManager.Current.Has(CutsceneStartType.Block) && TutorialManager.Current.Tutorial == null;
		if(tmpValue)
			tmpValue = Status == HopEnvStatus.Normal ||
			Status == HopEnvStatus.Visit ||
				IsActivityStatus ||
				( Status == HopEnvStatus.Editer && _editerSkinId == string.Empty);
		mapCamera.Operable = tmpValue;

		MapManager tmpMap = MapManager.Current;
		if(tmpMap != null){
			tmpMap.SetPause(Status != HopEnvStatus.Normal && !IsActivityStatus|| UIBoxOverlay.HasBox());
		}
	}

	/// <summary>
	/// With false it only hides the two UI canvases. With true it derives the status from the
	/// current map and wires UI, sound and the map, then registers the startup actions with
	/// OrderActionManager.
	/// </summary>
	public void InitScene(bool value)
	{
		uiRoot.gameObject.SetActive(value);
		uiOverlayRoot.gameObject.SetActive(value);

		if(value)
        {
			if(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap == MapType.BeachParty)
			{
				Status = HopEnvStatus.BeachPartyMap;
			}
			else if(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap == MapType.Halloween)
			{
				Status = HopEnvStatus.HalloweenMap;
			}
			else if(IsTimeLimitedDecorMap())
			{
				Status = HopEnvStatus.TimeLimitedDecorMap;
			}
			else
			{
				Status = HopEnvStatus.Normal;
			}

            FPSHelper.Instance.StartEventRecord(SceneType.MapScene.ToString());

            QuabeRex.Singleton<UIManager>.Instance.SetCanvas(uiRoot);
            QuabeRex.Singleton<UIManager>.Instance.GetHolderByType(UIHolderType.HUD).SetBubbleParent(uiRoot);
            
            SoundManager.Instance.PlayMapBGM(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap);
			
			// Re-parents the loaded map to the scene root before Init, because at startup LoadMap
			// placed it under this controller.
			TransformUtil.AddChild(null, MapManager.Current.transform, false);
            MapManager.Current.Init ();
			EventManager.ExecuteEvent(InitFinishedEvent);

			QuabeRex.Singleton<MaintenanceWatcher>.Instance.UpdateState();
			OrderActionManager.RegisterAction(new OrderActionFacebookConnectAward());
			OrderActionManager.RegisterAction(new OrderActionPurchaseNotice());			
			OrderActionManager.RegisterAction(QuabeRex.Singleton<ActivityManager>.Instance);
			OrderActionManager.RegisterAction(new OrderActionUnlockProp());
			OrderActionManager.RegisterAction(new OrderActionTaskUpdateShow());
			OrderActionManager.RegisterAction(new OrderActionEvaluationBox());
			OrderActionManager.RegisterAction(new OrderActionVersonUpdateMailBox());
			OrderActionManager.RegisterAction(new OrderActionDailyBonus());
			OrderActionManager.RegisterAction(new OrderActionUserSyncChoose());
			OrderActionManager.RegisterAction(new OrderActionDeepLinkAward());
			OrderActionManager.RegisterAction(QuabeRex.Singleton<PromotionManager>.Instance);
			OrderActionManager.RegisterAction(new OrderActionImportantMsg());
			OrderActionManager.RegisterAction(CrossMapTaskManager.Instance);
			OrderActionManager.RegisterAction(new OrderActionChristmasOverCutscene());
			OrderActionManager.RegisterAction(new OrderActionUnlockPropUnlimited());
			OrderActionManager.RegisterAction(new OrderActionEditSkin());
			OrderActionManager.RegisterAction(BirdLoginController.Instance);		
			OrderActionManager.RegisterAction(new OrderActionValentineColdDownAward());
		}
    }

    public void OnLoadingFinished(bool changeScene)
    {
        EventManager.ExecuteEvent<bool>(AfterEnterMapAnimEvent, changeScene);
    }

    /// <summary>
    /// MapChangeFinishedEvent is raised only for in-scene map switches (changeScene false), before
    /// the operability refresh.
    /// </summary>
    public void OnLoadingFinishedBeforeAnim(bool changeScene)
    {
        EventManager.ExecuteEvent<bool>(BeforeEnterMapAnimEvent, changeScene);
        if(!changeScene)
            EventManager.ExecuteEvent(MapChangeFinishedEvent);
		UpdateOperable();
    }



    /// <summary>
    /// The action type set here makes LeaveMapTrack and EnterMapTrack report a map change.
    /// Enum.Parse throws ArgumentException when mapName is not a MapType name.
    /// </summary>
    public void ChangeMap(string mapName, System.Action callBack = null)
    {
		QuabeRex.Singleton<GameManager>.Instance.MapChangeActionType = TrackChangeMapActionType.MapChange;
    	MapType tmpMapType = (MapType) Enum.Parse(typeof(MapType), mapName);
    	GotoMap(callBack, tmpMapType);
    }

    public void GotoMapWithLoadingAnim(System.Action callBack = null, MapType mapType = MapType.House)
    {
        LoadingTips.Instance.Show(true, () => {
            GotoMap(callBack, mapType);
        }, LoadingAnimBase.LoadingAnimType.MapSwitchAnim);
    }

    /// <summary>
    /// The order matters. OnProcess starts with progress reset to 0, and UnLoadMap runs while
    /// CurrentMap still names the old map so the leave tracking reports it. Only then is CurrentMap
    /// switched and loading started.
    /// </summary>
    public void GotoMap(System.Action callBack = null, MapType mapType = MapType.House)
    {
        EventManager.ExecuteEvent(MapChangeStartEvent);
        _loadMapProcess = 0;
        StartCoroutine(OnProcess(callBack));
        UnLoadMap(mapType);
        QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap = mapType;
        StartCoroutine(LoadMap(false));
    }

    /// <summary>
    /// Without a loading panel the coroutine ends at once and nothing below runs, callBack
    /// included. Otherwise it pushes each changed progress value to the panel once per frame until
    /// the value reaches 1.
    /// </summary>
    private IEnumerator OnProcess(System.Action callBack)
    {
        if(LoadingTips.Instance == null)
            yield break;
        float lastProcess = _loadMapProcess;
        while (lastProcess < 1f)
        {
            if (_loadMapProcess.CompareTo(lastProcess) != 0)
            {
                LoadingTips.Instance.SetProgress(_loadMapProcess);
                lastProcess = _loadMapProcess;
            }
            yield return null;
        }

        LoadingTips.Instance.SetProgress(1f);
        // callBack and the after-animation event are deferred to the panel's hide completion. The
        // map Init and the before-animation event run right after the Hide call.
        LoadingTips.Instance.Hide(() => {
            if(callBack != null)
                callBack();
            OnLoadingFinished(false);
        });

		MapManager.Current.Init();
		UpdateOperable();
        OnLoadingFinishedBeforeAnim(false);
    }

    public IEnumerator LoadMap(bool isInit = false, System.Action onLoadedCallback = null)
    {
        // Yielding a frame on each side of UnloadUnusedAssets lets the destroyed old map leave the
        // scene before the unused assets are released.
        yield return null;
        Resources.UnloadUnusedAssets();
        yield return null;

        // On the first load after the launcher, the saved LastMap is restored if it can be
        // entered, otherwise House.
        if (isInit && QuabeRex.Singleton<GameManager>.Instance.LastSceneType == SceneType.LauncherScene)
        {
            if(!CanEnterMap(QuabeRex.Singleton<GameManager>.Instance.User.LastMap.ToString()))
            {
                QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap = MapType.House;
            }
            else
            {
                QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap = QuabeRex.Singleton<GameManager>.Instance.User.LastMap;
            }
        }
		// An event map whose activity period fails IsStarted2TimeUp is replaced by CurrentTopMap,
		// and by House if that cannot be entered either. The halloween branch below follows the
		// same rule.
		if(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap == MapType.BeachParty)
		{
			ActivityPeriod period = QuabeRex.Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.Summer_Event_A);
			if(!ActivityManager.IsStarted2TimeUp(period))
			{
				QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap = QuabeRex.Singleton<GameManager>.Instance.User.CurrentTopMap();
				if(!CanEnterMap(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap.ToString())){
					QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap = MapType.House;
				}
			}
		}
        else if (QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap == MapType.Halloween)
        {
            ActivityPeriod period = QuabeRex.Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.Halloween_Event_A);
            if (!ActivityManager.IsStarted2TimeUp(period))
            {
                QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap = QuabeRex.Singleton<GameManager>.Instance.User.CurrentTopMap();
                if (!CanEnterMap(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap.ToString()))
                {
                    QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap = MapType.House;
                }
            }
        }
		else if(IsTimeLimitedDecorMap())
		{
			TimeLimitedDecorHouseUserDataModel model = QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
			string curEntrance = QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap.ToString();
			if(!model.CanEnterHouseScene(curEntrance)){
				QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap = QuabeRex.Singleton<GameManager>.Instance.User.CurrentTopMap();
				if(!CanEnterMap(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap.ToString()))
				{
					QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap = MapType.House;
				}
			}
		}
        else if(!CanEnterMap(QuabeRex.Singleton<GameManager>.Instance.User.LastMap.ToString()))
        {
            QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap = QuabeRex.Singleton<GameManager>.Instance.User.CurrentTopMap();
        }
        EnterMapTrack(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap.ToString());

        string currentMapName = QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap.ToString();
        // The prefab path is built from the resolved map name, so each MapType needs a matching
        // HopEnv prefab folder.
        GameObject mapMGO = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/HopEnv/Default/"+ currentMapName + "Default/HopEnv.prefab", true, true, true);
        mapMGO.name = "HopEnv";
        // A later switch puts the map at the scene root and starts its music. The initial load
        // parents it under this controller; InitScene moves it and starts the music later.
        if (!isInit)
        {
            TransformUtil.AddChild(null, mapMGO.transform, false);
            SoundManager.Instance.PlayMapBGM(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap);
        }
        else
        {
            TransformUtil.AddChild(this.transform, mapMGO.transform, false);
        }

        _mapManager = mapMGO.GetComponent<MapManager>();
        // During a visit the new map shows the visited user's data instead of the player's.
        if (_status == HopEnvStatus.Visit && _visitUserModel != null)
        {
            _mapManager.User = _visitUserModel;
        }
        else
        {
            _mapManager.User = QuabeRex.Singleton<GameManager>.Instance.User;
        }

        _mapManager.mapCamera = mapCamera;

        // Progress reaches OnProcess or the loading scene through SetProcess. onLoadedCallback is
        // only passed on the initial load, from Awake.
        yield return _mapManager.LoadResouce(SetProcess, onLoadedCallback);
    }

    /// <summary>
    /// Scene source is "1" after ChangeMap and "0" otherwise. Reading CurrMapTimeCount folds in the
    /// running time, and the reset that follows restarts timing for the next map.
    /// </summary>
    public void LeaveMapTrack(string mapType)
    {
        string sceneSource = "0";
		switch(QuabeRex.Singleton<GameManager>.Instance.MapChangeActionType)
		{
		case TrackChangeMapActionType.MapChange:
			sceneSource = "1";
			break;
		default:
			sceneSource = "0";
			break;
		}
        Tracker.Instance.TrackLeavelMap(CurrMapTimeCount, sceneSource, mapType);

        SetMapTimeStatus(-1);
    }
    /// <summary>
    /// Login reports "0", ChangeMap reports "2" and anything else "1". These codes differ from the
    /// ones LeaveMapTrack uses.
    /// </summary>
    public void EnterMapTrack(string mapType)
    {
        string currSceneSource = "0";
        switch (QuabeRex.Singleton<GameManager>.Instance.MapChangeActionType)
        {
            case TrackChangeMapActionType.Login:
                currSceneSource = "0";
                break;
            case TrackChangeMapActionType.MapChange:
                currSceneSource = "2";
                break;
            default:
                currSceneSource = "1";
                break;
        }
        Tracker.Instance.TrackEnterMap(currSceneSource, mapType);
    }

    /// <summary>
    /// A locked area fails first, and lockTipCallBack runs only when popUpAlert is set. An unlocked
    /// area fails next if its unlock assets are missing, showing the download box only with
    /// popUpAlert.
    /// </summary>
    public bool CanEnterMap(string mapType, bool popUpAlert = false, System.Action lockTipCallBack = null)
    {
        if (!IsMapAreaUnlock(mapType))
        {
            if (popUpAlert && lockTipCallBack != null)
            {
                lockTipCallBack();
            }
            return false;
        }
        AreaItem tmpLockedAreaItem = AreaConfig.Current.mapEntrance[mapType];
        if (tmpLockedAreaItem.HasUnlockMissingAsset())
        {
            if (popUpAlert)
            {
                PopupPanelManager.Current.ShowResourcesDownloadBox();
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// True only when the map has an entrance entry and that area is active for the player's own
    /// user, even during a visit.
    /// </summary>
    public bool IsMapAreaUnlock(string mapType)
    {
        // 目前入口中键都和area中的key一样
        if (!AreaConfig.Current.mapEntrance.ContainsKey(mapType))
            return false;
        AreaItem tmpLockedAreaItem = AreaConfig.Current.mapEntrance[mapType];

        if (!tmpLockedAreaItem.IsActive(QuabeRex.Singleton<GameManager>.Instance.User))
            return false;

        return true;
    }

    /// <summary>
    /// With a loading scene, progress fills the upper part of that scene's bar, for example 0.5
    /// becomes 0.6 + 0.4 × 0.5 = 0.8. Otherwise it is stored for OnProcess.
    /// </summary>
    void SetProcess(float progress)
    {
        if(QuabeRex.Singleton<GameManager>.Instance.HasLoadingScene)
            LoadingTips.Instance.SetProgress(0.6f + (1f - 0.6f) * progress);
        else
            _loadMapProcess = progress;
    }

    /// <summary>
    /// Tracking runs first so time and source are reported for the map being left. Music is stopped
    /// even when no map was loaded.
    /// </summary>
    public void UnLoadMap(MapType nextMapType)
    {
        LeaveMapTrack(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap.ToString());
        if (_mapManager != null && _mapManager.gameObject != null)
        {
            // Before moving to an activity map, each area of the current map is told to cache its
            // game object ahead of the destroy.
            if (AreaConfig.IsActivityMap(nextMapType))
            {
                foreach(var m in MapManager.Current.mapArea)
                {
                    m.Value.CashGameObject();
                }
            }
			CutsceneManager.Current.StopAllCutScene();
            Destroy(_mapManager.gameObject);
            MapManager.Current = null;
            _mapManager = null;
        }
        SoundManager.Instance.StopBGMusic();
    }
}
