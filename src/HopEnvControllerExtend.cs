/*
 * Wires the map controller into the scene lifecycle and runs its two multi-step flows. Awake
 * registers event handlers, starts the first LoadMap and keeps UI hidden until OnMapLoadFinished;
 * OnDestroy unregisters them and reports leaving the map. A friend visit is a step machine in
 * _visitStep: StartVisit and FinishedVisit set entry steps, TryVisitNextStep advances through
 * loading-panel callbacks, and OnVisitInitEnd fills the visited user from the server reply and
 * resumes the machine if it is waiting. Skin preview records original skins, applies preview skins
 * after a delay and restores them when the preview UI closes. SetMapTimeStatus keeps the per-map
 * time counter.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

using QuabeRex.Utils;
using QuabeRex;

public partial class HopEnvController : MonoBehaviour
{
	/// <summary>
	/// Current is published before anything else, so handlers and the load started here can reach
	/// it. The UI stays hidden until OnMapLoadFinished decides whether to show it.
	/// </summary>
	void Awake () {
		_current = this;
		
		EventManager.RegisterEvent<MTJSONObject>(GameServerHelper.VisitFinishedEvent, OnVisitInitEnd);

		EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
		EventManager.RegisterEvent<string, SkinCustomizePanelEntry, int, bool>(SkinCustomizePanel.UpdateEditerSkinEvent, UpdateEditerSkin);
		EventManager.RegisterEvent<string>(TaskInfo.NewTaskEvent, OnNewTaskEvent);
		EventManager.RegisterEvent<string>(TutorialManager.TutorialStartEvent, OnTuorialStart);
		
		EventManager.RegisterEvent<string>(CutsceneManager.EventCutsceneTrigger, OnEventCutSceneTrigger);
		EventManager.RegisterEvent<bool>(SkinPreviewUI.ActiveUpdateEvent, OnPreviewActived);
		
		StartCoroutine(LoadMap(true, OnMapLoadFinished));

		// Starts timing the first map from zero.
		SetMapTimeStatus(-1);
		
		InitScene(false);
	}

    /// <summary>
    /// Every registration from Awake is removed here. The cast to UnityEngine.Object makes the null
    /// test use Unity's check, which also treats a destroyed manager as null.
    /// </summary>
    void OnDestroy()
    {
		EventManager.UnregisterEvent<MTJSONObject>(GameServerHelper.VisitFinishedEvent, OnVisitInitEnd);

		EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
		EventManager.UnregisterEvent<string, SkinCustomizePanelEntry, int, bool>(SkinCustomizePanel.UpdateEditerSkinEvent, UpdateEditerSkin);
		EventManager.UnregisterEvent<string>(TaskInfo.NewTaskEvent, OnNewTaskEvent);
		EventManager.UnregisterEvent<string>(TutorialManager.TutorialStartEvent, OnTuorialStart);
		
		EventManager.UnregisterEvent<string>(CutsceneManager.EventCutsceneTrigger, OnEventCutSceneTrigger);

		EventManager.UnregisterEvent<bool>(SkinPreviewUI.ActiveUpdateEvent, OnPreviewActived);
        
        if((UnityEngine.Object)QuabeRex.Singleton<GameManager>.Instance != null && QuabeRex.Singleton<GameManager>.Instance.User!= null)
	        LeaveMapTrack(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap.ToString());
	}
	
	    /// <summary>
	    /// When coming from the launcher scene, MapScene is made the active scene and the UI stays
	    /// hidden, with no friend-list request. Mail is requested with !isLoadingScene in both
	    /// cases.
	    /// </summary>
	    private void OnMapLoadFinished()
    {
        bool isLoadingScene = true;
        if(QuabeRex.Singleton<GameManager>.Instance.isLauncherScene())
        {
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(SceneType.MapScene.ToString()));
            isLoadingScene = false;
        }
        InitScene(isLoadingScene);
	    
	    if(isLoadingScene) GameServerHelper.Instance.GetFriendList(false); 
        GameServerHelper.Instance.GetFavoriteFriend();
        
		MailManager.current.RequestMailList(!isLoadingScene);   
		MailManager.current.canShowMsg = true;
		if(QuabeRex.Singleton<GameManager>.Instance.IsCheat){
			QuabeRex.Singleton<ResourceCheckManager>.Instance.CheckTextureInMemory();
		}
    }
	
	public string newOpenMap = string.Empty;
	/// <summary>
	/// Records the MapType of the first map entrance opened by the new task; newOpenMap keeps its
	/// old value when no entrance matches.
	/// </summary>
	void OnNewTaskEvent (string task)
	{
		foreach(KeyValuePair<string, AreaItem> areaItem in AreaConfig.Current.mapEntrance)
		{
			if(areaItem.Value.activeTask == task)
			{
				newOpenMap = areaItem.Value.MapType;
				break;
			}
		}
	}

	/// <summary>
	/// Applies the event config's character and fun-fact unlock lists to the player's character
	/// data model.
	/// </summary>
	private void OnEventCutSceneTrigger(string eventCutsceneName)
	{
		EventConfigItem item = EventConfig.Current.GetConfigItem(eventCutsceneName);
		if(item.unlockCharactors.Length >= 0)
		{
			QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<CharacterInfoUserModel>().UnlockCharactors(item.unlockCharactors);
		}
		if(item.unlockFacts.Length >= 0)
		{
			QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<CharacterInfoUserModel>().UnlockFunFacts(item.unlockFacts);
		}
	}
	
	void CheckAddAutoShowStartCallOnce()
	{
	}
	
	/// <summary>
	/// Each call acts on the current step. Step 1 only proceeds once _visitUserModel exists; if the
	/// server reply is late, OnVisitInitEnd calls back in. Step 0's callback moves to 1 only if the
	/// step is still 0, so a failure (-2) set meanwhile is not overwritten.
	/// </summary>
	void TryVisitNextStep( )
	{
        if(_visitStep == 0)
        {
            GameServerHelper.Instance.CurrUserVisit(_visitId);
            LoadingTips.Instance.Show(false, delegate{
                if(_visitStep == 0)
                {
                    _visitStep = 1;
                }
                TryVisitNextStep();
            }, LoadingAnimBase.LoadingAnimType.LoadingAnim);
        }
        else if(_visitStep == -2)
        {
            _visitStep = -3;
            LoadingTips.Instance.Hide(TryVisitNextStep);
        }
        else if(_visitStep == -3)
        {
            if(_visitHightDataVersion)
            {
                PopupPanelManager.Current.ShowUpdateGameBox();   
            }
            else
            {
                PopupPanelManager.Current.ShowNetworkDisconnectivityBox();   
            }
            ResetVisitInfo();
        }
        else if(_visitStep == 1)
        {
            if(_visitUserModel != null)
            {
                _visitStep = 2;
                MapManager.Current.User = _visitUserModel;
                if(_visitFriendType == VisitFriendType.FacebookFriend)
                {
                    GameManager.Instance.UpdateMapResouceAssetsDownloader(_visitUserModel, 0);   
                }
                Status = HopEnvStatus.Visit;
                UserInfo.Current.Show(_visitUserInfoParams);
                LoadingTips.Instance.Hide(null);
                SoundManager.Instance.PlaySocialBGM();
                if (string.IsNullOrEmpty(_fakeSkinKey))
                {
                    mapCamera.ViewViewPoint(MapManager.Current.visitMapCameraViewPoint);
                }
            }
        }
        else if(_visitStep == 3)
        {
            _visitStep = 4;
            LoadingTips.Instance.Show(false, TryVisitNextStep, LoadingAnimBase.LoadingAnimType.LoadingAnim);
        }
        else if(_visitStep == 4)
        {
            MapManager.Current.User = QuabeRex.Singleton<GameManager>.Instance.User;
            
            // Normal as back status means returning to LastStatus, the status that the Visit
            // assignment replaced.
            if(_visitBackStatus == HopEnvStatus.Normal)
            {
                Status = LastStatus;
            }
            else
            {
                Status = _visitBackStatus;
            }
            
            UserInfo.Current.Hide(_visitUserInfoParams);
			mapCamera.SetOrthographicSizeToDefault();
			if (string.IsNullOrEmpty(_fakeSkinKey))
			{
				// The camera refocuses on the character keyed "C1" in the map's character table,
				// unless a fake skin key is set.
				mapCamera.ViewPosition(MapManager.Current.Charactors["C1"].transform.position, -1f);
			}
			LoadingTips.Instance.Hide(null);
			ResetVisitInfo();
			SoundManager.Instance.PlayMapBGM(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap);
		}
	}
	
	/// <summary>
	/// _visitId, the Facebook id and the name are kept after the reset; only the step, model, flags
	/// and back status are cleared (the back status to Normal: back to the status before the visit).
	/// </summary>
	private void ResetVisitInfo()
	{
		_visitStep = -1;
        _fakeSkinKey = string.Empty;
		_visitBackStatus = HopEnvStatus.Normal;
		_visitUserModel = null;
		_visitHightDataVersion = false;
		// Game data is saved at every visit end, whether the visit succeeded or failed.
		QuabeRex.Singleton<GameManager>.Instance.SaveData();
    }
	
	/// <summary>
	/// Ignored while a visit is in progress. A non-empty id also needs network connectivity, while
	/// an empty id skips that check.
	/// </summary>
	public void StartVisit(string id)
	{
        if(_visitStep != -1 || (!string.IsNullOrEmpty(id) && !NetworkStatus.Instance.IsConnectivityWithFailedNotice()))
            return;
        _visitStep = 0;
        _visitId = id;
        TryVisitNextStep();
	}

    /// <summary>
    /// Resets the tracking fields, then delegates to the furniture or non-furniture path, which
    /// records original skins and schedules the preview. If a focus object is found, the camera
    /// jumps to it, the skins are tracked as "1" and the preview box opens. Returns false when the
    /// map is missing, a path refuses, or no focus object was found.
    /// </summary>
    public bool StartPreviewSkins(bool isFurniture, List<string> skins, System.Action callBack, string trackSource)
    {
		_previewSkinTrackSource = trackSource;
		_previewSkinEndCallback = callBack;
		_previewSkinTrackSkins = string.Empty;
        if(MapManager.Current == null)
        {
            MTDebug.LogError("StartPreviewSkins : MapManager.Current is null!");
            return false;
        }
        if(_previewOrigalSkins == null)
        {
            _previewOrigalSkins = new Dictionary<MapEnviromentObject, int>();
        }
        // Originals from any previous preview are dropped here and not in EndPreviewSkins.
        _previewOrigalSkins.Clear();
        MapEnviromentObject focusObj = null;
        if (isFurniture)
        {
			if(!PreviewFurniture(isFurniture, skins, callBack, trackSource, out focusObj))
            {
                return false;
            }
        }
        else
        {
			if(!PreviewNonFurniture(isFurniture, skins, callBack, trackSource, out focusObj))
            {
                return false;
            }	
        }
        if(focusObj != null)
        {
            if(mapCamera != null)
            {
                mapCamera.ViewPosition(focusObj.transform.position, 0f);
            }
            if(isFurniture)
			{
				for(int i = 0; i < skins.Count; ++ i)
				{
					string tmpId = string.Empty;
					int tmpValue = 0;
					// Each key is split into a skin id and a value. The tracking string joins them
					// as "id.value" separated by ";", for example "a.1;b.2"; keys with an unknown
					// skin are left out.
					SkinInfoItem.GetItemKeyByKey(skins[i], out tmpId, out tmpValue);
					SkinItem skinItem = SkinConfig.Current.GetSkinItem(tmpId);
					if(skinItem == null)
					{
						continue;
					}
					if( string.IsNullOrEmpty(_previewSkinTrackSkins))
					{
						_previewSkinTrackSkins = tmpId + "." + tmpValue;
					}
					else
					{
						_previewSkinTrackSkins += ";" + tmpId + "." + tmpValue;
					}
				}
			}
			else
			{
				for(int i = 0; i < skins.Count; ++ i)
				{
					if( string.IsNullOrEmpty(_previewSkinTrackSkins))
					{
						_previewSkinTrackSkins = skins[i];
					}
					else
					{
						_previewSkinTrackSkins = _previewSkinTrackSkins + ";"+ skins[i];
					}
				}
			}
            PopupPanelManager.Current.ShowSkinPreviewBox();
			Tracker.Instance.TrackSkinsPreview("1", _previewSkinTrackSource, _previewSkinTrackSkins);
        }
        else
        {
            return false;
        }
        _previewSkinEndCallback = callBack;
        return true;
    }

    /// <summary>
    /// Every skin key must resolve to a skin item with skin infos, or the preview aborts. If the
    /// skin's area lies on another map, the player is asked to switch. Confirming loads that map
    /// with the loading animation and reruns StartPreviewSkins there; cancelling runs callBack.
    /// Both cases return false.
    /// </summary>
    private bool PreviewFurniture(bool isFurniture, List<string> skins, System.Action callBack, string trackSource, out MapEnviromentObject focusObj)
    {
        focusObj = null;
        Dictionary<MapEnviromentObject, int> skinCenters = new Dictionary<MapEnviromentObject, int>();
        for(int i = 0; i < skins.Count; ++ i)
        {
            string skinId;
            int skinValue;
            SkinInfoItem.GetItemKeyByKey(skins[i], out skinId, out skinValue);
            SkinItem skinItem = SkinConfig.Current.GetSkinItem(skinId);
            if(skinItem == null)
            {
                MTDebug.LogError("StartPreviewSkins : skinItem = null, id : " + skinId);
                return false;
            }
            Dictionary<int, SkinInfoItem> skinInfos= SkinConfig.Current.GetSkinInfoItemsBySkinID(skinId);
            if(skinInfos.Count == 0)
            {
                MTDebug.LogError("StartPreviewSkins : skinInfos's count = 0, skinId : " + skinId + ", skininfoId :"+skinItem.skinInfoID);
                return false;
            }
            Dictionary<int, SkinInfoItem>.Enumerator skinInfoEnumerator = skinInfos.GetEnumerator();
            skinInfoEnumerator.MoveNext();
            // The area is taken from the location of the first skin info in the dictionary.
            AreaItem area = AreaConfig.Current.GetItem(skinInfoEnumerator.Current.Value.location);
            if(area != null && area.MapType != GameManager.Instance.User.CurrentMap.ToString())
            {
                AlertInfo info = new AlertInfo();
                info.content = string.Format(LangConfig.Current.GetLangByKey("Snowball_Preview_Confirmation"), LangConfig.Current.GetLangByKey("Name." + area.MapType));
                info.onEnsure = () =>
                {
                    MapType tmptype = MapConfig.Str2MapType(area.MapType);
                    if(tmptype != MapType.InValid)
                        GotoMapWithLoadingAnim(() => {
                            StartPreviewSkins(isFurniture, skins, callBack, trackSource);
                        }, tmptype);
                    else
                    {
                        MTDebug.LogError(string.Format("区域[{0}]的maptype:[{1}]配置错误！", area.id, area.MapType));
                    }
                };
                info.onCancel = () =>{
                    if(callBack != null)
                        callBack();
                };
                PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info, AlertType.YesAndNo);
                return false;
            }
            for(int j = 0; j < skinItem.objs.Count; ++ j)
            {
                MapEnviromentObject tmpTargetObj = MapManager.Current.GetMapEnviromentObject(skinItem.objs[j]);
                // Each object of the skin must exist and have a skin index of at least 0;
                // otherwise a lock tip is shown, its OK runs callBack, and the preview aborts.
                if( tmpTargetObj != null && tmpTargetObj.CurrentSkinIndex >= 0)
                {
                    // The original index is read from the user attached to the map, and the new
                    // value is applied later by DelayShowPreviewSkins.
                    int currIndex = MapManager.Current.User.GetSkinStatus(skinId, true).CurrSkin;
                    _previewOrigalSkins.Add(tmpTargetObj, currIndex);
                    skinCenters.Add(tmpTargetObj, skinValue);
                    if(focusObj == null)
                    {
                        focusObj = tmpTargetObj;
                    }
                    else
                    {
                        // ignored
                    }
                }
                else
                {
                    AlertInfo info = new AlertInfo();
                    if(area != null)
                    {
                        info.content = string.Format(LangConfig.Current.GetLangByKey("previewSkin_Lock_tips"), LangConfig.Current.GetLangByKey("Name." + area.id));
                    }
                    else
                    {
                        info.content = string.Format(LangConfig.Current.GetLangByKey("previewSkin_Lock_tips"),string.Empty);
                    }
                    info.onEnsure = () =>
                    {
                        if(callBack != null)
                            callBack();
                    };
                    PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info, AlertType.OK);
                    return false;
                }
            }
        }
        StartCoroutine(DelayShowPreviewSkins(skinCenters));
        return true;
    }

    /// <summary>
    /// Takes map object ids instead of skin keys, with the same other-map confirmation as the
    /// furniture path. Objects absent from the loaded map are skipped silently, and found objects
    /// are switched to skin value 1.
    /// </summary>
    private bool PreviewNonFurniture(bool isFurniture, List<string> objids, System.Action callBack, string trackSource, out MapEnviromentObject focusObj)
    {
        focusObj = null;
        Dictionary<MapEnviromentObject, int> skinCenters = new Dictionary<MapEnviromentObject, int>();
        for (int i = 0; i < objids.Count; i++)
        {
            MapObjectItem objItem = MapObjectConfig.Current.GetItem(objids[i]);
            if (objItem == null)
            {
                MTDebug.LogError("The mapObject is null!! id : " + objids[i]);
                return false;
            }
            AreaItem area = AreaConfig.Current.GetItem(objItem.areaId);
            if (area.MapType != GameManager.Instance.User.CurrentMap.ToString())
            {
                AlertInfo info = new AlertInfo();
                info.content = string.Format(LangConfig.Current.GetLangByKey("Snowball_Preview_Confirmation"), LangConfig.Current.GetLangByKey("Name." + area.MapType));
                info.onEnsure = () =>
                {
                    MapType tmptype = MapConfig.Str2MapType(area.MapType);
                    if (tmptype != MapType.InValid)
                        GotoMapWithLoadingAnim(() =>
                        {
							StartPreviewSkins(isFurniture, objids, callBack, trackSource);
                        }, tmptype);
                    else
                    {
                        MTDebug.LogError(string.Format("区域[{0}]的maptype:[{1}]配置错误！", area.id, area.MapType));
                    }
                };
                info.onCancel = () =>
                {
                    if (callBack != null)
                        callBack();
                };
                PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info, AlertType.YesAndNo);
                return false;
            }
            MapEnviromentObject tmpTargetObj = MapManager.Current.GetMapEnviromentObject(objids[i]);
            if (tmpTargetObj != null)
            {
                int currIndex = MapManager.Current.User.GetSkinStatus(objItem.skinId, true).CurrSkin;
                _previewOrigalSkins.Add(tmpTargetObj, currIndex);
                skinCenters.Add(tmpTargetObj, 1);
                if (focusObj == null)
                {
                    focusObj = tmpTargetObj;
                }
                else
                {
                    // ignored
                }
            }
        }
        StartCoroutine(DelayShowPreviewSkins(skinCenters));

        return true;
    }

    /// <summary>
    /// Waits delayTime (0.5 s by default), then sets each object's skin, marks it selected and
    /// plays its skin-change animation.
    /// </summary>
    private IEnumerator DelayShowPreviewSkins(Dictionary<MapEnviromentObject, int> skins, float delayTime = 0.5f)
    {
        if(skins == null)
            yield break;
        yield return new WaitForSeconds(delayTime);
        var skinEnum = skins.GetEnumerator();
        while(skinEnum.MoveNext())
        {
            var tmpObj = skinEnum.Current.Key;
            tmpObj.SetSkin(skinEnum.Current.Value);
            MapObjectSeletedEffect.Selected(tmpObj.CurrSkin);
            tmpObj.PlayChangeSkinAnim(false);
        }
    }

    /// <summary>
    /// Does nothing when no map is loaded or the map has no object with this id.
    /// </summary>
    public void SetIEntranceCloudVisiable(bool isActive)
    {
        string kDefaultCloudObjId = "IMEntrancecloud1";//入口处云的显示
        bool isInMapScene = _mapManager != null;
        if (!isInMapScene)
            return;
        bool hasCloudInCurScene = _mapManager.MapObjects != null && _mapManager.MapObjects.ContainsKey(kDefaultCloudObjId);
        if (!hasCloudInCurScene)
            return;
        _mapManager.MapObjects[kDefaultCloudObjId].gameObject.SetActive(isActive);
    }
    
    /// <summary>
    /// Only deactivation of the preview UI ends a preview; activation is ignored.
    /// </summary>
    private void OnPreviewActived(bool isActive)
    {
        if (!isActive)
            EndPreviewSkins();
    }

    /// <summary>
    /// Restores every recorded object to its original skin, skipping entries whose object has been
    /// destroyed, and removes the selection effect. It then runs the end callback and tracks the
    /// preview as "2".
    /// </summary>
    private void EndPreviewSkins()
    {
        if(_previewOrigalSkins != null)
        {
            var skinEnum = _previewOrigalSkins.GetEnumerator();
            while(skinEnum.MoveNext())
            {
                if(skinEnum.Current.Key == null)
                {
                    continue;
                }
                skinEnum.Current.Key.SetSkin(skinEnum.Current.Value);
                if(skinEnum.Current.Key != null)
                {
                    if(skinEnum.Current.Key.CurrSkin != null)
                    {
                        MapObjectSeletedEffect.Cancel(skinEnum.Current.Key.CurrSkin);
                    }
                }
            }
        }
        if(_previewSkinEndCallback != null)
        {
            _previewSkinEndCallback();
        }
		Tracker.Instance.TrackSkinsPreview("2", _previewSkinTrackSource, _previewSkinTrackSkins);
	}
	
	/// <summary>
	/// hasTryVisitNextAction records whether the machine is already waiting at step 1. If the reply
	/// arrives earlier, this only stores data and step 0's callback continues. A requested id with
	/// a null reply is a failure (-2).
	/// </summary>
	void OnVisitInitEnd(MTJSONObject json)
	{
		bool		hasTryVisitNextAction = _visitStep == 1;

		if(!string.IsNullOrEmpty(_visitId) && json == null)
		{
			_visitStep = -2;
			if(hasTryVisitNextAction)
				TryVisitNextStep();
		}
		else
		{
            _visitId = string.Empty;

            // The visited id comes from the reply's "vid" unless a fake skin key is set. An empty
            // result leads to a locally generated visit.
            if (string.IsNullOrEmpty(_fakeSkinKey) && json != null && json.count > 0)
			{
				_visitId = json.GetString("vid", string.Empty);
			}

			if(!string.IsNullOrEmpty(_visitId))
            {
				int dataVersion = json.GetInt("dataVersion", 0);
				_visitUserModel = UserModel.Create( false, json, UserDataDeserializeType.Local );
				// Data the client cannot represent fails the visit with the update flag set and
				// keeps the reply's "vfbId" in hightFriendFbid.
				if(HasHighVersionData(_visitUserModel, dataVersion))
				{
					_visitStep = -2;
					_visitHightDataVersion = true;
					hightFriendFbid = json.GetString("vfbId", string.Empty);
					if(hasTryVisitNextAction)
						TryVisitNextStep();
					return;
				}
				
				_visitFbId = json.GetString("vfbId", string.Empty);
				_visitFbName = json.GetString("vfbName", string.Empty);
                _visitUserModel.UpdateNoticeSkin(QuabeRex.Singleton<GameManager>.Instance.User);
				FriendModel friend = QuabeRex.Singleton<GameManager>.Instance.User.GetFriendModel(_visitId);
				// An id missing from the player's friend list counts as a server-random visit, an
				// MM-type friend as a default friend, and any other friend as a Facebook friend.
				if(friend == null)
					_visitFriendType = VisitFriendType.ServerRandom;
				else if (friend.isFriendType(FriendType.MM))
                {
					_visitFriendType = VisitFriendType.DefaultFriend;
                }
				else
					_visitFriendType = VisitFriendType.FacebookFriend;
			}
			else
			{
				_visitFriendType = VisitFriendType.LocalRandom;
                // A local random visit is generated from the player's own user model with the fake
                // skin key, and it has no Facebook id or name.
                _visitUserModel = QuabeRex.Singleton<GameManager>.Instance.User.GenerateVisit(QuabeRex.Singleton<GameManager>.Instance.User, _fakeSkinKey);
				_visitFbId = string.Empty;
				_visitFbName = string.Empty;
			}
			
			Tracker.Instance.TrackVisitFriends(_visitFriendType, !string.IsNullOrEmpty(_fakeSkinKey));
			
			if(hasTryVisitNextAction)
				TryVisitNextStep();
		}
	}
	
	/// <summary>
	/// True when the reply's data version is higher than the local one, for example 5 against 4.
	/// Otherwise it scans the visited skin statuses, skipping unset ones and skins without a group
	/// or without skin infos. It returns true as soon as a skin's current index has no skin info in
	/// the local config.
	/// </summary>
	bool HasHighVersionData(UserModel data, int dataVersion)
	{
		if(dataVersion > QuabeRex.Singleton<GameManager>.Instance.User.DataVersion)
		{
			return true;
		}

        Dictionary<string, SkinStatus> skinStatuss = data.GetAllSkinStatuss();
        var skinStatusEnum = skinStatuss.GetEnumerator();
            
        while (skinStatusEnum.MoveNext())
        {
            if(skinStatusEnum.Current.Value.GetRealCurrSkinIndex() < 0)
                continue;
            if(SkinConfig.Current.GetGroupIdBySkinId(skinStatusEnum.Current.Key) == null)
                continue;
            Dictionary<int, SkinInfoItem> skinInfos = SkinConfig.Current.GetSkinInfoItemsBySkinID(skinStatusEnum.Current.Key);
            if(skinInfos.Count == 0)
                continue;
            SkinItem skinItem = SkinConfig.Current.GetSkinItem(skinStatusEnum.Current.Key);
            SkinInfoItem skinInfo = SkinConfig.Current.GetSkinInfoItem(skinItem.skinInfoID, skinStatusEnum.Current.Value.CurrSkin);
            if(skinInfo == null)
                return true;
        }
		return false;
	}
	
	/// <summary>
	/// Jumps straight to step 3 whatever the current step is, starting the return flow.
	/// </summary>
	public void FinishedVisit()
	{
		_visitStep = 3;
		TryVisitNextStep();
	}
	
	/// <summary>
	/// A negative value resets the count and starts timing now. Zero folds the running interval
	/// into the count and pauses, for example start 100 and now 160 adds 60 and sets start to 0. A
	/// positive value folds any running interval and restarts timing from now.
	/// </summary>
	public void SetMapTimeStatus(int value)
	{
		long time = TimeUtil.GetUTCTimestamp(true);
		if(value < 0)
		{
			_currMapTimeCount = 0;
			_currMapTimeStart = time;
		}
		else if(value == 0)
		{
			if(_currMapTimeStart > 0)
				_currMapTimeCount += time - _currMapTimeStart;
			_currMapTimeStart = 0;
		}
		else
		{
			if(_currMapTimeStart > 0)
				_currMapTimeCount += time - _currMapTimeStart;
			_currMapTimeStart = time;
		}
	}
}
