/*
 * Holds a user's time-limited decor data: the inspiration balance, the list of house states and
 * the last visited house, saved under the key "tldHouseData". BuyHouseObj spends inspiration after
 * checking house, open state, object and balance in that order. The static EnterHouseScene and
 * ExitHouseScene switch maps behind a loading screen, while the map-entry events wired in
 * SetUserModel build or remove the activity HUD and the inspiration view that replaces the star
 * counter inside a house. Sync marking and tracking happen only when the owning user is the
 * current one.
 */
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

public class TimeLimitedDecorHouseUserDataModel : IDataModel
{
    /// <summary>
    /// Re-sorted by unlock timestamp after deserializing and after adding a new house.
    /// </summary>
    public List<TimeLimitedDecorHouseInfo> houseInfoList = new List<TimeLimitedDecorHouseInfo>();
    private int _inspiration;
    private string _lastVisitedHouseId;

    /// <summary>
    /// Created when entering the default house's map, destroyed on returning to the main map or
    /// entering a level.
    /// </summary>
    private TimeLimitedDecoActivityInspirationPropertyView _inspirationPropertyView = null;

    private UserModel _user;

    public MTJSONObject Data { get; set; }

    public int inspiration
    {
        get { return _inspiration; }
        // Only a real change notifies binders under "TLDActivity.Inspiration" and, for the current
        // user, marks user data for sync; it reads _user, so SetUserModel must come first.
        private set
        {
            if (_inspiration != value)
            {
                _inspiration = value;
                ModelBinder.OnPropChanged("TLDActivity.Inspiration", _inspiration);
                
                if(_user.CurrUser)
                    Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();
            }
        }
    }

    public string GetMainKey()
    {
        return "tldHouseData";
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    public void SetUserModel(UserModel user)
    {
        _user = user;

        // Handlers are wired only for the current user, each unregistered before registering so
        // repeated calls leave a single subscription.
        if (user.CurrUser)
        {
            EventManager.UnregisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent,
                OnReadyToEnterMapScene);
            EventManager.RegisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent,
                OnReadyToEnterMapScene);

            EventManager.UnregisterEvent<LevelStatus>("LoadingScene_LEVEL_SCENE_WALLPAPER_HIDED", OnReadyEnterLevelScene);
            EventManager.RegisterEvent<LevelStatus>("LoadingScene_LEVEL_SCENE_WALLPAPER_HIDED", OnReadyEnterLevelScene);
            
            EventManager.UnregisterEvent("TLDActivity.Closed", OnActivityClosed);
            EventManager.RegisterEvent("TLDActivity.Closed", OnActivityClosed);
        }
    }

    public string lastVisitedHouseId
    {
        get { return _lastVisitedHouseId; }
        set { _lastVisitedHouseId = value; }
    }

    /// <summary>
    /// ServerFull drops houses whose key is not yet got, and only local saves keep
    /// lastVisitedHouseId.
    /// </summary>
    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        Data = MTJSONObject.CreateDict();

        Data.Add("inspiration", inspiration);
        if (type == UserDataSerializeType.Local)
        {
            Data.Add("lastVisitedHouseId", _lastVisitedHouseId);
        }

        var houseInfosJson = MTJSONObject.CreateDict();
        Data.Add("houseInfos", houseInfosJson);
        for (var i = 0; i < houseInfoList.Count; i++)
        {
            var houseInfo = houseInfoList[i];
            if (type == UserDataSerializeType.ServerFull && !houseInfo.gotHouseKey)
            {
                continue;
            }

            houseInfosJson.Add(houseInfo.config.houseId, houseInfo.SerializeToJson(type));
        }


        return Data;
    }

    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        if (jsonData != null)
        {
            Data = jsonData;
            if (type == UserDataDeserializeType.Local)
            {
                _lastVisitedHouseId = jsonData.GetString("lastVisitedHouseId", string.Empty);
            }

            // Set on the field, so loading raises no property-change event and marks nothing for
            // sync.
            _inspiration = jsonData.GetInt("inspiration", 0);

            var mHouseInfosJson = jsonData.Get("houseInfos");
            if (mHouseInfosJson != null)
            {
                // A house not yet in the list is built from config and an id with no config is
                // skipped; houses already listed but absent from the JSON keep their state.
                foreach (var kp in mHouseInfosJson.dict)
                {
                    var houseId = kp.Key;
                    var mHouseInfoJson = kp.Value;
                    var houseInfo = GetHouseInfo(houseId);
                    if (houseInfo == null)
                    {
                        var houseConfig = TimeLimitedDecorActivityHouseConf.Instance.GetHouseConfById(houseId);
                        if (houseConfig != null)
                        {
                            houseInfo = new TimeLimitedDecorHouseInfo(houseConfig);
                            houseInfoList.Add(houseInfo);
                        }
                    }

                    if (houseInfo != null)
                    {
                        houseInfo.DeserializeFromJson(mHouseInfoJson, type);
                    }
                }
            }

            SortHouseInfoList();
        }
        else
        {
            //create new
            Reset();
        }
    }

    public void Reset()
    {
        // Does nothing until SetUserModel has supplied the current user.
        if (_user != null && _user.CurrUser)
        {
            houseInfoList.Clear();
            ClearInspiration();
            _lastVisitedHouseId = string.Empty;
            Data = MTJSONObject.CreateDict();
        }
    }

    public void ChangeUID()
    {
    }

#region house info

    private void SortHouseInfoList()
    {
        if (houseInfoList.Count > 1)
        {
            houseInfoList.Sort(
                delegate(TimeLimitedDecorHouseInfo houseA, TimeLimitedDecorHouseInfo houseB)
                {
                    // Compares the timestamp difference cast to int: timestamps 100 and 250 give
                    // -150, so the house unlocked at 100 sorts first.
                    return (int) (houseA.unlockedTimestamp - houseB.unlockedTimestamp);
                }
            );
        }
    }

#endregion

#region house map scene

    private void OnActivityClosed()
    {
        // Only hides the inspiration view; the object and the reference stay.
        if (_inspirationPropertyView != null)
        {
            _inspirationPropertyView.gameObject.SetActive(false);
        }
    }

    private void OnReadyToEnterMapScene(bool changeScene)
    {
        if (!_user.CurrUser)
            return;

        // Inside an activity house the HUD and inspiration view are built and the normal star
        // counter is hidden.
        if (IsInTimeLimitedDecorActivityHouse())
        {
            CreateMapUI();
            TryCreateInspirationPropertyView();
            if (UserInfo.Current != null)
            {
                UserInfo.Current.starPropertyView.gameObject.SetActive(false);
            }
            
            // Entry here is tracked only for a scene change coming from a level; other entries are
            // tracked in EnterHouseScene.
            if (changeScene && Singleton<GameManager>.Instance.LastSceneType == SceneType.LevelScene)
            {
                var timeLimitedDecorActivityController =
                    Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
                var houseInfo = timeLimitedDecorActivityController == null ? null : timeLimitedDecorActivityController.GetDefaultHouseInfo();
                int unlockedObjCount = houseInfo == null ? 0 : houseInfo.UnlockedObjCount();
                string houseId = houseInfo == null ? null : houseInfo.config.houseId;
                int leftTime = (int)Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.TimeLimitedDecor);
                Tracker.Instance.TrackMedonEnterMap(EnterTLDActivityHouseSource.LevelComplete, inspiration, unlockedObjCount, leftTime, houseId);
            }
        }
        else if (Singleton<GameManager>.Instance.IsMainMapScene())
        {
            // Back on the main map the inspiration view is removed.
            TryDestroyInspirationPropertyView();
        }
    }

    private void OnReadyEnterLevelScene(LevelStatus levelStatus)
    {
        TryDestroyInspirationPropertyView();
    }

    private void CreateMapUI()
    {
        // Skipped while a map UI instance already exists.
        if (TimeLimitedDecoActivityMapUI.Instance == null)
        {
            Singleton<UIManager>.Instance.AddToHolder(
                UIHolderType.HUD,
                AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedUINormal.prefab", true, true,
                        true).transform);
        }
    }

    public void TryCreateInspirationPropertyView()
    {
        if (_inspirationPropertyView == null)
        {
            var controller =
                Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(
                    ActivityType.TimeLimitedDecor, false);
            if (controller != null)
            {
                var mapId = Singleton<GameManager>.Instance.User.CurrentMap.ToString();
                var houseInfo = controller.GetDefaultHouseInfo();
                // Built only while the activity isn't closed and the current map is the default
                // house, compared ignoring case.
                if (houseInfo != null && !controller.GetUserModel().isClosed &&
                    mapId.Equals(houseInfo.config.houseId, System.StringComparison.OrdinalIgnoreCase))
                {
                    _inspirationPropertyView =
                        Object.Instantiate(Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(
                            "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedInspirationInfo.prefab"))
                            .GetComponent<TimeLimitedDecoActivityInspirationPropertyView>();
                    if (_inspirationPropertyView != null)
                    {
                        // Placed beside the star counter, reset to its parent's origin and moved
                        // last so it draws on top, then registered as the current star view, which
                        // the entry's popup reads.
                        _inspirationPropertyView.transform.SetParent(UserInfo.Current.starPropertyView.transform.parent);
                        _inspirationPropertyView.transform.localPosition = Vector3.zero;
                        _inspirationPropertyView.transform.localScale = Vector3.one;
                        _inspirationPropertyView.transform.localEulerAngles = Vector3.zero;
                        _inspirationPropertyView.GetComponent<RectTransform>().SetAsLastSibling();
                        UserInfo.Current.SetCurrStarPropertyView(_inspirationPropertyView);
                    }
                }
            }
        }
    }

    private void TryDestroyInspirationPropertyView()
    {
        if (UserInfo.Current != null)
        {
            // UserInfo's reference is cleared before the object is destroyed, even when no view
            // exists.
            UserInfo.Current.SetCurrStarPropertyView(null);
        }

        if (_inspirationPropertyView != null)
        {
            Object.Destroy(_inspirationPropertyView.gameObject);
            _inspirationPropertyView = null;
        }
    }

    public static bool IsInTimeLimitedDecorActivityHouse()
    {
        return IsTimeLimitedDecorActivityHouse(Singleton<GameManager>.Instance.User.CurrentMap);
    }

    public static bool IsTimeLimitedDecorActivityHouse(string houseId)
    {
        return TimeLimitedDecorActivityHouseConf.Instance.Contains(houseId);
    }

    public static bool IsTimeLimitedDecorActivityHouse(MapType mapType)
    {
        return TimeLimitedDecorActivityHouseConf.Instance.Contains(mapType);
    }

#endregion

#region inspiration

    public void AddInspiration(int count, AddInspirationSource source)
    {
        // Zero or negative amounts are ignored.
        if (count <= 0)
        {
            return;
        }

        inspiration += count;

        if (_user.CurrUser)
        {
            var controller =
                Singleton<ActivityManager>.Instance.GetController<TimeLimitedDecorActivityController>(ActivityType.TimeLimitedDecor, false);
            // The house id is empty when there is no controller or no default house.
            var defaultHouseInfo = controller != null ? controller.GetDefaultHouseInfo() : null;
            var houseId = defaultHouseInfo != null ? defaultHouseInfo.config.houseId : string.Empty;
            var activityConfigId = controller != null ? controller.GetConfig().Id : -1;

            // Cheat grants change the balance but are not tracked; without a controller the
            // configuration id is tracked as -1.
            if (source != AddInspirationSource.Cheat)
            {
                Tracker.Instance.TrackMedonGotInspiration(count, inspiration, houseId, activityConfigId, source);
            }
        }
    }

    public void UseInspiration(int count)
    {
        if (count <= 0)
        {
            return;
        }

        // Callers must check the balance first, as BuyHouseObj does before calling.
        inspiration -= count;
    }

    public void ClearInspiration()
    {
        inspiration = 0;
    }

#endregion

#region house

    public TimeLimitedDecorHouseInfo AddUnlockHouse(string unlockHouseId, long unlockedTimestamp)
    {
        var houseInfo = GetHouseInfo(unlockHouseId);
        // An existing house is returned unchanged with its own timestamp; only a new one takes
        // unlockedTimestamp and triggers a re-sort.
        if (houseInfo == null)
        {
            var houseConfig = TimeLimitedDecorActivityHouseConf.Instance.GetHouseConfById(unlockHouseId);
            houseInfo = new TimeLimitedDecorHouseInfo(houseConfig);
            houseInfo.unlockedTimestamp = unlockedTimestamp;
            houseInfoList.Add(houseInfo);
            SortHouseInfoList();
        }

        return houseInfo;
    }

    public void GotHouseKey(TimeLimitedDecorHouseInfo houseInfo)
    {
        // Acts only on the very object held in the list for that id and only once per house; it
        // also makes that house the last visited one.
        if (GetHouseInfo(houseInfo.config.houseId) == houseInfo && !houseInfo.gotHouseKey)
        {
            houseInfo.gotHouseKey = true;
            lastVisitedHouseId = houseInfo.config.houseId;

            if (_user.CurrUser)
            {
                EventManager.ExecuteEvent("TLDActivity.GotHouseKey", houseInfo.config.houseId);
                Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();
            }
        }
    }

    public BuyHouseObjResult BuyHouseObj(string houseId, string objId)
    {
        var houseInfo = GetHouseInfo(houseId);
        if (houseInfo == null)
        {
            return BuyHouseObjResult.HouseNotExist;
        }

        if (!houseInfo.isOpen)
        {
            return BuyHouseObjResult.HouseNotOpen;
        }

        if (!houseInfo.HasObj(objId))
        {
            return BuyHouseObjResult.ObjectNotExist;
        }

        if (houseInfo.IsObjUnlocked(objId))
        {
            return BuyHouseObjResult.ObjectAlreadyUnlocked;
        }

        // The cost is taken as an absolute value, so a configured cost of -30 or 30 both need and
        // spend 30.
        var cost = Mathf.Abs(houseInfo.GetObjCost(objId));
        if (inspiration < cost)
        {
            return BuyHouseObjResult.InspirationNotEnough;
        }


        UseInspiration(cost);
        houseInfo.AddUnlockObj(objId);

        // The bought event fires for any user; sync marking and tracking only for the current one.
        EventManager.ExecuteEvent("TLDActivity.BoughtHouseObj", houseId, objId);

        if (_user.CurrUser)
        {
            Singleton<GameManager>.Instance.MarkUserDataSyncIsDirty();

            var goingOnActivityId = Singleton<ActivityManager>.Instance.GetGoingOnActivityId(ActivityType.TimeLimitedDecor);
            Tracker.Instance.TrackMedonUseInspiration(cost, 0, objId, inspiration, houseId, goingOnActivityId);
            Tracker.Instance.TrackMedonUnlockFurniture(objId, houseInfo.UnlockedObjCount(), houseId, goingOnActivityId);

            if (houseInfo.UnlockedAllObjs())
            {
                Tracker.Instance.TrackMedonHouseComplete(houseInfo.UnlockedObjCount(), inspiration, houseId,
                                                         (int)Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.TimeLimitedDecor), goingOnActivityId);
            }
        }

        return BuyHouseObjResult.Success;
    }

    public TimeLimitedDecorHouseInfo GetHouseInfo(string houseId)
    {
        // Null or empty ids give null; otherwise a case-insensitive linear search over the list.
        if (string.IsNullOrEmpty(houseId))
        {
            return null;
        }
        for (int i = 0; i < houseInfoList.Count; i++)
        {
            if ((houseInfoList[i].config.houseId.Equals(houseId, System.StringComparison.OrdinalIgnoreCase)))
            {
                return houseInfoList[i];
            }
        }

        return null;
    }

    public TimeLimitedDecorHouseInfo GetLastVisitedHouseInfo()
    {
        return GetHouseInfo(_lastVisitedHouseId);
    }

    public bool CanEnterHouseScene(string houseId)
    {
        var houseInfo = GetHouseInfo(houseId);
        // Entry needs the house open or fully unlocked, the same rule EnterHouseScene applies.
        return houseInfo != null && (houseInfo.isOpen || houseInfo.UnlockedAllObjs());
    }

    public static bool EnterHouseScene(string houseId,EnterTLDActivityHouseSource enterMapSource)
    {
        // Uses the data model of the game's current user, not a particular instance.
        var houseDataModel = Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
        var houseInfo = houseDataModel.GetHouseInfo(houseId);
        return EnterHouseScene(houseInfo, enterMapSource);
    }

    public static bool EnterHouseScene(TimeLimitedDecorHouseInfo houseInfo, EnterTLDActivityHouseSource enterMapSource)
    {
        if (houseInfo == null)
        {
            return false;
        }

        if (houseInfo.isOpen || houseInfo.UnlockedAllObjs())
        {
            var houseDataModel = Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
            Tracker.Instance.TrackMedonEnterMap(enterMapSource, houseDataModel.inspiration, houseInfo.UnlockedObjCount(),
                                                (int) Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.TimeLimitedDecor),
                                                houseInfo.config.houseId);

            // Recorded before loading starts, so the target house is already the last visited one.
            houseDataModel._lastVisitedHouseId = houseInfo.config.houseId;
            string sceneName = houseInfo.config.houseId;
            LoadingTips.Instance.Show(true, delegate()
            {
                // Inside the loading screen's callback the status is set before ChangeMap, and the
                // house id serves as the scene name.
                HopEnvController.Current.Status = HopEnvStatus.TimeLimitedDecorMap;
                HopEnvController.Current.ChangeMap(sceneName);
            }, LoadingAnimBase.LoadingAnimType.MapSwitchAnim);
            return true;
        }

        return false;
    }

    public static bool ExitHouseScene()
    {
        // Outside an activity house nothing happens and false is returned; otherwise the
        // inspiration view is removed, normal status restored and the user's previous map loaded
        // behind the loading screen.
        if (IsInTimeLimitedDecorActivityHouse())
        {
            var houseDataModel = Singleton<GameManager>.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
            LoadingTips.Instance.Show(true,
                delegate
                {
                    houseDataModel.TryDestroyInspirationPropertyView();
                    HopEnvController.Current.Status = HopEnvStatus.Normal;
                    HopEnvController.Current.ChangeMap(Singleton<GameManager>.Instance.User.LastMap.ToString());
                },LoadingAnimBase.LoadingAnimType.MapSwitchAnim);
            return true;
        }

        return false;
    }

#endregion
}
