using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// The player's save: currencies, lives, level, props, tasks, skins, maps, settings, friends and the
/// data models listed in ReflectionType. The current user (CurrUser) is the local player, written to
/// user.db; other instances hold a visited player's data and raise no events.
/// </summary>
public class UserModel
{
    public const string FRIEND_LIST_CHANGE_EVENT = "UserModel.FRIEND_LIST_CHANGE_EVENT";    // <UserModel>
    public const string FACEBOOK_TAG_CHANGED = "UserModel.FACEBOOK_TAG_CHANGED";
    public const string ServerOverriderEvent = "UserModel.ServerOverriderEvent";
    public const string DEVIDChangeEvent = "UserModel.DEVIDChangeEvent";                    // <string> new device id
    public const string USER_MODEL_RESET_EVENT = "UserModel.USER_MODEL_RESET_EVENT";        // <UserModel>

    /// <summary>
    /// Version of the save format this client writes; data of a higher version can't be shown.
    /// </summary>
    public const int CURRENT_DATA_VERSION = 1;

    private const string KEY_DATA_MODEL_TYPES = "dataModelTypes";

    private static readonly UserDataSerializeType[] LocalDataModelTypes =
    {
        UserDataSerializeType.Local, UserDataSerializeType.LocalCache, UserDataSerializeType.Full, UserDataSerializeType.S3
    };

    private static readonly UserDataSerializeType[] ServerDataModelTypes =
    {
        UserDataSerializeType.ServerFull, UserDataSerializeType.S3
    };

    private bool _currUser;
    private int _dataVersion;
    private string _devId = string.Empty;
    private int _installTime;
    private string _fbId = string.Empty;
    private string _fbName = string.Empty;
    private int _avataId;
    private long _lastLogoutTime;

    private int _cash;
    private StarInfo _starInfo;
    private EnergyStatus _energyStatus;
    private LevelStatus _levelStatus;
    private Dictionary<PropsType, int> _props = new Dictionary<PropsType, int>();
    private Dictionary<StartPropType, int> _startProps = new Dictionary<StartPropType, int>();

    /// <summary>
    /// Boosters picked in the start box for the level being entered; the level takes them from here.
    /// </summary>
    public List<StartPropType> activeStartProps = new List<StartPropType>();
    public List<StartPropType> activeUnlimitedStartProps = new List<StartPropType>();

    private Dictionary<string, TaskInfo> _tasks = new Dictionary<string, TaskInfo>();
    private List<string> _taskOrder = new List<string>();
    private bool _newTaskAvailable;
    public TaskLastAndNewState taskLastAndNewState;

    private Dictionary<string, SkinStatus> _skinStatuses = new Dictionary<string, SkinStatus>();
    private Dictionary<string, string> _objectNames = new Dictionary<string, string>();

    private MapType _currentMap = MapType.House;
    private MapType _lastMap = MapType.House;

    public HopDailyBonusModel dailybonus = new HopDailyBonusModel();
    public VideoAdsModel videoAdsModel;
    private PlayerRateStatus _rateStatus = new PlayerRateStatus();
    public LoadingTipsStatus loadingTipsStatus = new LoadingTipsStatus();

    private bool _soundEnabled = true;
    private bool _musicEnabled = true;
    private int _tutorIndex;
    private List<int> _completedTutorialIds = new List<int>();
    private List<string> _versionRewardsList = new List<string>();
    private bool _got1stConnGift;

    private Dictionary<string, FriendModel> _friends = new Dictionary<string, FriendModel>();

    private int _adViewCount;
    public bool adsPaid;
    public bool adsPaid1;
    private int _firstPaidLevel = -1;
    private Dictionary<AdsPosition, AdsPlatform> _adsPlatforms = new Dictionary<AdsPosition, AdsPlatform>();

    private List<PurchaseRecord> _purchaseRecords = new List<PurchaseRecord>();
    private Dictionary<string, List<string>> _gotSales = new Dictionary<string, List<string>>();

    private List<IDataModel> _dataModels = new List<IDataModel>();
    private Dictionary<Type, IDataModel> _dataModelsByType = new Dictionary<Type, IDataModel>();

    private static Dictionary<object, object> _subtypeBoxes = new Dictionary<object, object>();
    private static readonly object NoSubtype = 0;

    private UserModel(bool currUser)
    {
        _currUser = currUser;
        _starInfo = new StarInfo(this);
        _energyStatus = new EnergyStatus(this);
        _levelStatus = new LevelStatus(this, 1, LevelGroupType.Main);
        taskLastAndNewState = new TaskLastAndNewState(this);
        videoAdsModel = new VideoAdsModel(this);
        CreateDataModels();
    }

    /// <summary>
    /// Makes a user: a new player when json is null, else the one json holds (a save or a visited
    /// player's data).
    /// </summary>
    public static UserModel Create(bool currUser, MTJSONObject json, UserDataDeserializeType type)
    {
        UserModel user = new UserModel(currUser);
        user.InitNewUser();
        if (json != null)
        {
            user.DeserializeFromJson(json, type);
        }
        return user;
    }

    #region Identity

    public bool CurrUser
    {
        get { return _currUser; }
    }

    public int DataVersion
    {
        get { return _dataVersion; }
    }

    public string devId
    {
        get { return _devId; }
        set
        {
            if (_devId == value)
            {
                return;
            }
            _devId = value;
            for (int i = 0; i < _dataModels.Count; i++)
            {
                _dataModels[i].ChangeUID();
            }
            if (_currUser)
            {
                EventManager.ExecuteEvent<string>(DEVIDChangeEvent, _devId);
                MarkSyncDirty();
            }
        }
    }

    /// <summary>
    /// UTC seconds of the first start of the game on this device.
    /// </summary>
    public int InstallTime
    {
        get { return _installTime; }
    }

    public string fbId
    {
        get { return _fbId; }
        set
        {
            string newId = value ?? string.Empty;
            if (_fbId == newId)
            {
                return;
            }
            _fbId = newId;
            if (_currUser)
            {
                EventManager.ExecuteEvent(FACEBOOK_TAG_CHANGED);
                MarkSyncDirty();
            }
        }
    }

    public string FbName
    {
        get { return _fbName; }
        set { _fbName = value ?? string.Empty; }
    }

    public int avataId
    {
        get { return _avataId; }
        set
        {
            _avataId = value;
            MarkSyncDirty();
        }
    }

    /// <summary>
    /// The player's name as the story calls it (object P0).
    /// </summary>
    public string PlayerName
    {
        get { return GetObjectName(GameConfig.PLAY_NAME_KEY, this); }
    }

    public bool SyncIsDirty { get; set; }

    #endregion

    #region Currencies

    public int Cash
    {
        get { return _cash; }
    }

    /// <summary>
    /// The coin balance as saved, which the promotion rules compare with their thresholds.
    /// </summary>
    public int CashBase
    {
        get { return _cash; }
    }

    public void AddCash(int num, TrackGotSource source)
    {
        if (num == 0)
        {
            return;
        }
        _cash = Math.Max(0, _cash + num);
        OnPropChanged(ModelPropKey.UserCash, num);
        MarkSyncDirty();
    }

    public void ReduceCash(int num, UseCashSourceType source, string detail = null)
    {
        int reduced = Math.Min(Math.Max(num, 0), _cash);
        if (reduced == 0)
        {
            return;
        }
        _cash -= reduced;
        OnPropChanged(ModelPropKey.UserCash, -reduced);
        MarkSyncDirty();
    }

    public StarInfo StarInfo
    {
        get { return _starInfo; }
    }

    public EnergyStatus EnergyStatus
    {
        get { return _energyStatus; }
    }

    #endregion

    #region Level

    /// <summary>
    /// The main level the player plays next.
    /// </summary>
    public LevelStatus LevelStatus
    {
        get { return _levelStatus; }
    }

    /// <summary>
    /// The highest main level passed, 0 before the first.
    /// </summary>
    public int CurrMaxLevel
    {
        get { return _levelStatus.Level - 1; }
    }

    #endregion

    #region Props

    /// <summary>
    /// Count of a prop; the stock includes the copies a new player starts with, and without
    /// includeInit those are left out.
    /// </summary>
    public int GetProp(PropsType type, bool includeInit)
    {
        int num;
        _props.TryGetValue(type, out num);
        if (!includeInit)
        {
            num = Math.Max(0, num - PropConfig.Current.GetPropInitNum(type));
        }
        return num;
    }

    public void AddProp(PropsType type, int num, TrackGotSource source)
    {
        _props[type] = Math.Max(0, GetProp(type, true) + num);
        OnPropChanged(ModelPropKey.UserProps, type);
        MarkSyncDirty();
    }

    public void ReduceProp(PropsType type, int num, TrackGotSource source)
    {
        _props[type] = Math.Max(0, GetProp(type, true) - num);
        OnPropChanged(ModelPropKey.UserProps, type);
        MarkSyncDirty();
    }

    public int GetStartProp(StartPropType type, bool includeInit)
    {
        int num;
        _startProps.TryGetValue(type, out num);
        if (!includeInit)
        {
            num = Math.Max(0, num - PropConfig.Current.GetPropInitNum(type));
        }
        return num;
    }

    public void AddStartProp(StartPropType type, int num, TrackGotSource source)
    {
        _startProps[type] = Math.Max(0, GetStartProp(type, true) + num);
        OnPropChanged(ModelPropKey.UserStartProps, type);
        MarkSyncDirty();
    }

    public void ReduceStartProp(StartPropType type, int num, TrackGotSource source)
    {
        _startProps[type] = Math.Max(0, GetStartProp(type, true) - num);
        OnPropChanged(ModelPropKey.UserStartProps, type);
        MarkSyncDirty();
    }

    public UnlimitedStartPropModel.UnlimitedItemModel GetStartPropUnlimitedModel(StartPropType type)
    {
        return GetDataModel<UnlimitedStartPropModel>().GetItem(type);
    }

    public void ClearSelectedStartProp()
    {
        activeStartProps.Clear();
        activeUnlimitedStartProps.Clear();
    }

    #endregion

    #region Awards

    public void GetAward(List<SystemAwardItem> awards)
    {
        for (int i = 0; i < awards.Count; i++)
        {
            GetAward(awards[i], awards[i].trackSource);
        }
    }

    /// <summary>
    /// Gives one reward to the player. Level-start bombs belong to the level that hands them out
    /// and are not kept here.
    /// </summary>
    public void GetAward(SystemAwardItem award, TrackGotSource source)
    {
        if (award == null)
        {
            return;
        }
        award.trackSource = source;
        switch (award.type)
        {
            case SysteItemType.Diamond:
                AddCash(award.num, source);
                break;
            case SysteItemType.Energy:
                _energyStatus.AddEnergy(award.num, source);
                break;
            case SysteItemType.UnlimitEnergy:
                _energyStatus.AddUnLimitTime(award.num, source);
                break;
            case SysteItemType.Star:
                _starInfo.AddStar(award.num, source);
                break;
            case SysteItemType.Prop:
                AddProp((PropsType)award.subType, award.num, source);
                break;
            case SysteItemType.StartProp:
                AddStartProp((StartPropType)award.subType, award.num, source);
                break;
            case SysteItemType.UnlimitedStartProp:
                GetDataModel<UnlimitedStartPropModel>().AddTime((StartPropType)award.subType, award.num);
                OnPropChanged(ModelPropKey.UserStartProps, award.subType);
                MarkSyncDirty();
                break;
            case SysteItemType.Skin:
                GetSkin(award.subType.ToString(), source, true);
                break;
            case SysteItemType.BeachActivityEnergy:
                {
                    BeachActivityUserModel beach = Singleton<ActivityManager>.Instance.GetUserModel<BeachActivityUserModel>(ActivityType.Summer_Event_A);
                    if (beach != null)
                    {
                        beach.energyLeft += award.num;
                    }
                }
                break;
            case SysteItemType.HalloweenActivityEnergy:
                {
                    HalloweenActivityUserModel halloween = Singleton<ActivityManager>.Instance.GetUserModel<HalloweenActivityUserModel>(ActivityType.Halloween_Event_A);
                    if (halloween != null)
                    {
                        halloween.energyLeft += award.num;
                    }
                }
                break;
            case SysteItemType.TimeLimitedDecorActivityInspiration:
                GetDataModel<TimeLimitedDecorHouseUserDataModel>().AddInspiration(award.num, AddInspirationSource.Award);
                break;
        }
    }

    /// <summary>
    /// Id of a kind of item for tracking: "type" or "type-subType" with the numbers of both, as the
    /// front of a mail attachment.
    /// </summary>
    public static string GetSystemId(SysteItemType type, object subType = null)
    {
        if (subType == null)
        {
            return ((int)type).ToString();
        }
        string subTypeText = subType is Enum ? Convert.ToInt32(subType).ToString() : subType.ToString();
        return string.Format("{0}-{1}", (int)type, subTypeText);
    }

    /// <summary>
    /// The sub kind named by text (a name or a number) for a kind of item: PropsType, StartPropType
    /// or AutoStartPropType for props, the skin key for skins and 0 for the rest. The same sub kind
    /// always gives the same object.
    /// </summary>
    public static object GetSystemItemSubtype(SysteItemType type, string subType)
    {
        string text = subType == null ? string.Empty : subType.Trim();
        object value;
        switch (type)
        {
            case SysteItemType.Prop:
                value = ParseSubtype(text, PropsType.None);
                break;
            case SysteItemType.StartProp:
            case SysteItemType.UnlimitedStartProp:
                value = ParseSubtype(text, StartPropType.None);
                break;
            case SysteItemType.AutoStartProp:
                value = ParseSubtype(text, AutoStartPropType.EMPTY);
                break;
            case SysteItemType.Skin:
                return string.Intern(text);
            default:
                return NoSubtype;
        }
        object box;
        if (!_subtypeBoxes.TryGetValue(value, out box))
        {
            box = value;
            _subtypeBoxes.Add(value, box);
        }
        return box;
    }

    private static T ParseSubtype<T>(string text, T fallback) where T : struct
    {
        T value;
        if (text.Length > 0 && Enum.TryParse(text, true, out value))
        {
            return value;
        }
        return fallback;
    }

    #endregion

    #region Tasks

    /// <summary>
    /// Progress of a task; a task never reached is Lock.
    /// </summary>
    public TaskInfo GetTaskInfo(string taskId)
    {
        TaskInfo info;
        if (!_tasks.TryGetValue(taskId, out info))
        {
            info = new TaskInfo(this, taskId);
            _tasks.Add(taskId, info);
        }
        return info;
    }

    /// <summary>
    /// Ids of the tasks in any of the given states, in the order they were reached.
    /// </summary>
    public List<string> GetTasks(params TaskStatus[] statuses)
    {
        List<string> result = new List<string>();
        for (int i = 0; i < _taskOrder.Count; i++)
        {
            TaskInfo info = _tasks[_taskOrder[i]];
            if (Array.IndexOf(statuses, info.Status) >= 0)
            {
                result.Add(info.Id);
            }
        }
        return result;
    }

    /// <summary>
    /// Whether a condition holds: an empty one always does, else the task it names is finished.
    /// </summary>
    public bool IsActive(string task)
    {
        if (string.IsNullOrEmpty(task))
        {
            return true;
        }
        TaskInfo info;
        return _tasks.TryGetValue(task, out info) && info.Status == TaskStatus.Finish;
    }

    /// <summary>
    /// Whether every condition holds; the ones that don't are added to notActive.
    /// </summary>
    public bool IsAllActive(List<string> conditions, List<string> notActive)
    {
        bool all = true;
        if (conditions == null)
        {
            return all;
        }
        for (int i = 0; i < conditions.Count; i++)
        {
            if (!IsActive(conditions[i]))
            {
                all = false;
                if (notActive != null)
                {
                    notActive.Add(conditions[i]);
                }
            }
        }
        return all;
    }

    /// <summary>
    /// Set when new tasks reach the task row, cleared once the player has looked at them.
    /// </summary>
    public bool NewTaskAvailable
    {
        get { return _newTaskAvailable; }
        set { _newTaskAvailable = value; }
    }

    /// <summary>
    /// Called by TaskInfo when a task leaves Lock, to keep the order tasks were reached in.
    /// </summary>
    internal void OnTaskReached(string taskId)
    {
        if (!_taskOrder.Contains(taskId))
        {
            _taskOrder.Add(taskId);
        }
    }

    internal void OnTaskChanged(TaskInfo info)
    {
        if (_currUser)
        {
            OnPropChanged(ModelPropKey.UserTask, info.Id);
            MarkSyncDirty();
        }
    }

    #endregion

    #region Skins

    public SkinStatus GetSkinStatus(string skinId, bool create)
    {
        SkinStatus status;
        if (!_skinStatuses.TryGetValue(skinId, out status) && create)
        {
            status = new SkinStatus(this, skinId);
            _skinStatuses.Add(skinId, status);
        }
        return status;
    }

    public Dictionary<string, SkinStatus> GetAllSkinStatuss()
    {
        return _skinStatuses;
    }

    /// <summary>
    /// Gives the skin of key "id_index" to the player.
    /// </summary>
    public void GetSkin(string skinKey, TrackGotSource source, bool notice)
    {
        string skinId;
        int index;
        SkinInfoItem.GetIdAndIndex(skinKey, out skinId, out index);
        if (string.IsNullOrEmpty(skinId))
        {
            return;
        }
        GetSkinStatus(skinId, true).GotSkin(index, source, notice);
    }

    /// <summary>
    /// The styles of an object the player may choose from: those open from the start and those
    /// unlocked by visits or owned, by index.
    /// </summary>
    public List<SkinInfoItem> GetUnlockSkins(string skinId)
    {
        List<SkinInfoItem> result = new List<SkinInfoItem>();
        SkinStatus status = GetSkinStatus(skinId, false);
        foreach (KeyValuePair<int, SkinInfoItem> pair in SkinConfig.Current.GetSkinInfoItemsBySkinID(skinId))
        {
            if (!pair.Value.CanUnlockByVisit() || (status != null && status.GetStatus(pair.Key) != SkinStatusType.Lock))
            {
                result.Add(pair.Value);
            }
        }
        result.Sort((a, b) => a.index.CompareTo(b.index));
        return result;
    }

    /// <summary>
    /// Called on a visited player's data: styles this player uses that are unlocked by visits are
    /// unlocked for the visitor, marked as new.
    /// </summary>
    public void UpdateNoticeSkin(UserModel visitor)
    {
        foreach (KeyValuePair<string, SkinStatus> pair in _skinStatuses)
        {
            int index = pair.Value.GetRealCurrSkinIndex();
            if (index < 0)
            {
                continue;
            }
            SkinInfoItem info;
            if (!SkinConfig.Current.GetSkinInfoItemsBySkinID(pair.Key).TryGetValue(index, out info) || !info.CanUnlockByVisit())
            {
                continue;
            }
            SkinStatus visitorStatus = visitor.GetSkinStatus(pair.Key, true);
            if (visitorStatus.GetStatus(index) == SkinStatusType.Lock)
            {
                visitorStatus.UnlockSkin(index, true);
            }
        }
    }

    /// <summary>
    /// A visit made up on the device: a copy of user's progress whose furniture shows random
    /// styles, at most VisitingGeneratedRandomLockSkinMaxCount of them ones the visitor has not
    /// unlocked; fakeSkinKey ("id_index"), when given, is shown for sure.
    /// </summary>
    public UserModel GenerateVisit(UserModel user, string fakeSkinKey)
    {
        UserModel visit = new UserModel(false);
        visit.InitNewUser();
        visit.DeserializeFromJson(user.SerializeToJson(UserDataSerializeType.ServerFull), UserDataDeserializeType.Local);
        visit._fbId = string.Empty;
        visit._fbName = string.Empty;

        int lockedLeft = CommonConfig.VisitingGeneratedRandomLockSkinMaxCount;
        foreach (KeyValuePair<string, SkinStatus> pair in visit._skinStatuses)
        {
            if (pair.Value.GetRealCurrSkinIndex() < 0)
            {
                continue;
            }
            List<int> open = new List<int>();
            List<int> locked = new List<int>();
            SkinStatus userStatus = user.GetSkinStatus(pair.Key, false);
            foreach (KeyValuePair<int, SkinInfoItem> info in SkinConfig.Current.GetSkinInfoItemsBySkinID(pair.Key))
            {
                bool unlocked = !info.Value.CanUnlockByVisit()
                    || (userStatus != null && userStatus.GetStatus(info.Key) != SkinStatusType.Lock);
                if (unlocked)
                {
                    open.Add(info.Key);
                }
                else
                {
                    locked.Add(info.Key);
                }
            }
            if (locked.Count > 0 && lockedLeft > 0 && UnityEngine.Random.Range(0, 2) == 0)
            {
                pair.Value.CurrSkin = locked[UnityEngine.Random.Range(0, locked.Count)];
                lockedLeft--;
            }
            else if (open.Count > 0)
            {
                pair.Value.CurrSkin = open[UnityEngine.Random.Range(0, open.Count)];
            }
        }

        if (!string.IsNullOrEmpty(fakeSkinKey))
        {
            string skinId;
            int index;
            SkinInfoItem.GetIdAndIndex(fakeSkinKey, out skinId, out index);
            if (!string.IsNullOrEmpty(skinId))
            {
                visit.GetSkinStatus(skinId, true).CurrSkin = index;
            }
        }
        return visit;
    }

    #endregion

    #region Maps

    public MapType CurrentMap
    {
        get { return _currentMap; }
        set
        {
            if (_currentMap == value)
            {
                return;
            }
            _currentMap = value;
            if (AreaConfig.IsNormalMap(value))
            {
                _lastMap = value;
            }
            if (_currUser)
            {
                OnPropChanged(ModelPropKey.CurrentMap, value);
            }
        }
    }

    /// <summary>
    /// The last normal (not event) map the player was on; event maps return there.
    /// </summary>
    public MapType LastMap
    {
        get { return _lastMap; }
    }

    public bool IsInNormalMap()
    {
        return AreaConfig.IsNormalMap(_currentMap);
    }

    /// <summary>
    /// The furthest normal map whose entrance the player has unlocked, House if none.
    /// </summary>
    public MapType CurrentTopMap()
    {
        MapType top = MapType.House;
        foreach (MapType map in Enum.GetValues(typeof(MapType)))
        {
            if (map <= top || !AreaConfig.IsNormalMap(map))
            {
                continue;
            }
            AreaItem entrance;
            if (AreaConfig.Current.mapEntrance.TryGetValue(map.ToString(), out entrance) && entrance.IsActive(this))
            {
                top = map;
            }
        }
        return top;
    }

    #endregion

    #region Names and pictures

    /// <summary>
    /// The name the player gave an object, else the language key of its current name, which
    /// follows the player's finished tasks.
    /// </summary>
    public string GetObjectName(string objectId)
    {
        string name;
        if (objectId != null && _objectNames.TryGetValue(objectId, out name))
        {
            return name;
        }
        return ObjectNameConfig.Current.GetNameKey(objectId, this);
    }

    /// <summary>
    /// The player names an object (P0 is the player).
    /// </summary>
    public void SetObjectName(string objectId, string name)
    {
        _objectNames[objectId] = name;
        MarkSyncDirty();
    }

    /// <summary>
    /// Text of an object's current name for user.
    /// </summary>
    public static string GetObjectName(string objectId, UserModel user)
    {
        return LangConfig.Current.GetLangByKey(user.GetObjectName(objectId));
    }

    public Sprite GetPicture(string facebookId, Tracker.GetFacebookPicLocation location)
    {
        return FacebookHelper.Instance.GetPicture(facebookId, location);
    }

    #endregion

    #region Settings and progress flags

    public bool SoundEnabled
    {
        get { return _soundEnabled; }
        set
        {
            _soundEnabled = value;
            OnPropChanged(ModelPropKey.UserSound, value);
        }
    }

    public bool MusicEnabled
    {
        get { return _musicEnabled; }
        set
        {
            _musicEnabled = value;
            OnPropChanged(ModelPropKey.UserMusic, value);
        }
    }

    public PlayerRateStatus RateStatus
    {
        get { return _rateStatus; }
    }

    /// <summary>
    /// Step of the running tutorial.
    /// </summary>
    public int TutorIndex
    {
        get { return _tutorIndex; }
        set { _tutorIndex = value; }
    }

    public bool HasCompletedTutorialId(int id)
    {
        return _completedTutorialIds.Contains(id);
    }

    public void AddCompletedTutorialId(int id)
    {
        if (!_completedTutorialIds.Contains(id))
        {
            _completedTutorialIds.Add(id);
            MarkSyncDirty();
        }
    }

    /// <summary>
    /// Game versions whose update reward the player has taken.
    /// </summary>
    public List<string> VersionRewardsList
    {
        get { return _versionRewardsList; }
    }

    /// <summary>
    /// Whether the reward for the first Facebook login is still to be given.
    /// </summary>
    public bool CouldReward1stConnGift()
    {
        return !_got1stConnGift;
    }

    public void MarkGot1stConnGift()
    {
        _got1stConnGift = true;
        MarkSyncDirty();
    }

    #endregion

    #region Friends

    public FriendModel GetFriendModel(string uid)
    {
        FriendModel friend;
        _friends.TryGetValue(uid ?? string.Empty, out friend);
        return friend;
    }

    /// <summary>
    /// Friends of any of the given kinds to whom action can be done now (all of them for None).
    /// </summary>
    public List<FriendModel> GetFriendsByType(FriendActionType action, FriendType type)
    {
        List<FriendModel> result = new List<FriendModel>();
        foreach (FriendModel friend in _friends.Values)
        {
            if (friend.isFriendType(type) && friend.CanDo(action))
            {
                result.Add(friend);
            }
        }
        return result;
    }

    public int GetFriendCount()
    {
        return _friends.Count;
    }

    public int GetFBFriendCount()
    {
        return GetFriendsByType(FriendActionType.None, FriendType.Facebook).Count;
    }

    public void ClearFriendModels()
    {
        _friends.Clear();
        OnFriendsChanged();
    }

    /// <summary>
    /// Takes friend records from the server: with replaceFacebookFriends the full list of Facebook
    /// friends, which replaces the old ones, else records to add or update. The game's own friends
    /// and the send and ask times of known friends are kept.
    /// </summary>
    public void UpdateFriendModels(List<MTJSONObject> friends, bool replaceFacebookFriends)
    {
        Dictionary<string, FriendModel> result = new Dictionary<string, FriendModel>();
        foreach (FriendModel old in _friends.Values)
        {
            if (!replaceFacebookFriends || !old.isFriendType(FriendType.Facebook))
            {
                result[old.uid] = old;
            }
        }
        if (friends != null)
        {
            for (int i = 0; i < friends.Count; i++)
            {
                FriendModel friend = new FriendModel(friends[i]);
                if (string.IsNullOrEmpty(friend.uid))
                {
                    continue;
                }
                FriendModel old;
                if (_friends.TryGetValue(friend.uid, out old))
                {
                    friend.lastSendTime = old.lastSendTime;
                    friend.lastAskTime = old.lastAskTime;
                }
                result[friend.uid] = friend;
            }
        }
        _friends = result;
        OnFriendsChanged();
    }

    private void OnFriendsChanged()
    {
        if (_currUser)
        {
            EventManager.ExecuteEvent<UserModel>(FRIEND_LIST_CHANGE_EVENT, this);
        }
    }

    #endregion

    #region Ads and purchases

    public int Ad_viewCount
    {
        get { return _adViewCount; }
        set { _adViewCount = value; }
    }

    /// <summary>
    /// Which network shows interstitials at a place, as the server's ads info says.
    /// </summary>
    public AdsPlatform GetAdsPlatformAtPosition(AdsPosition position)
    {
        AdsPlatform platform;
        return _adsPlatforms.TryGetValue(position, out platform) ? platform : AdsPlatform.None;
    }

    /// <summary>
    /// Takes the server's ads info: the network per place, e.g. {"LevelWin": "AppLovin"}.
    /// </summary>
    public void UpdateAdsInfo(MTJSONObject ads)
    {
        _adsPlatforms.Clear();
        if (ads == null || !ads.isDict)
        {
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> pair in ads.dict)
        {
            AdsPosition position;
            AdsPlatform platform;
            if (Enum.TryParse(pair.Key, out position) && Enum.TryParse(pair.Value.s, out platform))
            {
                _adsPlatforms[position] = platform;
            }
        }
    }

    /// <summary>
    /// Whether a place has an interstitial network, once the level played has reached the first
    /// level at which the video ads config opens ads.
    /// </summary>
    public bool HasInterstitialNeadToPlay()
    {
        if (CurrMaxLevel + 1 < VideoAdsConfig.Current.minUnlockLevel)
        {
            return false;
        }
        foreach (AdsPlatform platform in _adsPlatforms.Values)
        {
            if (platform != AdsPlatform.None)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Records a payment for the ads rules of the first unlock level: paid before reaching it.
    /// </summary>
    public void userPaid()
    {
        OnPaid();
        if (CurrMaxLevel + 1 < VideoAdsConfig.UNLOCK_LEVEL)
        {
            adsPaid = true;
        }
    }

    /// <summary>
    /// Records a payment for the ads rules of the second unlock level.
    /// </summary>
    public void userPaid1()
    {
        OnPaid();
        if (CurrMaxLevel + 1 < VideoAdsConfig.UNLOCK_LEVEL1)
        {
            adsPaid1 = true;
        }
    }

    private void OnPaid()
    {
        if (_firstPaidLevel < 0)
        {
            _firstPaidLevel = CurrMaxLevel + 1;
        }
        MarkSyncDirty();
    }

    /// <summary>
    /// Whether the first payment was made while playing a level below level.
    /// </summary>
    public bool UserPaidBeforeLevel(int level)
    {
        return _firstPaidLevel >= 0 && _firstPaidLevel < level;
    }

    public bool HasPurchased()
    {
        return _firstPaidLevel >= 0 || _purchaseRecords.Count > 0;
    }

    public void AddPurchaseRecord(PurchaseRecord record)
    {
        _purchaseRecords.Add(record);
        OnPaid();
        EventManager.ExecuteEvent(PurchaseRecord.PurchaseRecordUpdateEvent);
    }

    public bool HasPurchasedIAPKey(string iapKey)
    {
        for (int i = 0; i < _purchaseRecords.Count; i++)
        {
            if (_purchaseRecords[i].IapKey == iapKey)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// IAP key of the dearest purchase made from startTime to endTime (UTC seconds), null if none.
    /// </summary>
    public string GetExpensivestPurchaseRecord(int startTime, int endTime)
    {
        PurchaseRecord best = null;
        for (int i = 0; i < _purchaseRecords.Count; i++)
        {
            PurchaseRecord record = _purchaseRecords[i];
            if (record.Time < startTime || record.Time > endTime)
            {
                continue;
            }
            if (best == null || record.Price > best.Price)
            {
                best = record;
            }
        }
        return best == null ? null : best.IapKey;
    }

    /// <summary>
    /// Whether gift giftIndex of sale theme themeId has been bought.
    /// </summary>
    public bool HasGotSale(string themeId, string giftIndex)
    {
        List<string> gifts;
        return _gotSales.TryGetValue(themeId, out gifts) && gifts.Contains(giftIndex);
    }

    public void UpdateHasGotSale(string themeId, List<string> giftIndexes)
    {
        _gotSales[themeId] = new List<string>(giftIndexes);
        MarkSyncDirty();
    }

    #endregion

    #region Login

    /// <summary>
    /// The player is back in the game (launch or resume): lives refill for the time away.
    /// </summary>
    public void OnUserLogin(bool launch)
    {
        _energyStatus.RecoverLife(true);
    }

    /// <summary>
    /// The player leaves the game, or the day ends while playing.
    /// </summary>
    public void OnUserLogout(bool dayEnd)
    {
        _lastLogoutTime = TimeUtil.GetUTCTimestamp();
    }

    #endregion

    #region Data models

    public T GetDataModel<T>() where T : IDataModel
    {
        IDataModel model;
        _dataModelsByType.TryGetValue(typeof(T), out model);
        return (T)model;
    }

    private void CreateDataModels()
    {
        foreach (Type type in ReflectionType.InterfaceTypes[typeof(IDataModel)])
        {
            IDataModel model = (IDataModel)Activator.CreateInstance(type);
            model.SetUserModel(this);
            _dataModels.Add(model);
            _dataModelsByType.Add(type, model);
        }
        // Stable, so models of one priority keep the listed order.
        List<IDataModel> sorted = new List<IDataModel>();
        foreach (DataModelPriority priority in Enum.GetValues(typeof(DataModelPriority)))
        {
            for (int i = 0; i < _dataModels.Count; i++)
            {
                if (_dataModels[i].GetPriority() == priority)
                {
                    sorted.Add(_dataModels[i]);
                }
            }
        }
        _dataModels = sorted;
    }

    private static UserDataDeserializeType ToDeserializeType(UserDataSerializeType type, UserDataDeserializeType fallback)
    {
        switch (type)
        {
            case UserDataSerializeType.LocalCache:
                return UserDataDeserializeType.LocalCache;
            case UserDataSerializeType.Full:
                return UserDataDeserializeType.Full;
            case UserDataSerializeType.S3:
                return UserDataDeserializeType.S3;
            case UserDataSerializeType.Save:
                return UserDataDeserializeType.Serializable;
            default:
                return fallback;
        }
    }

    #endregion

    #region Reset and (de)serialization

    /// <summary>
    /// Back to a new player's state on this device (the device id is kept).
    /// </summary>
    public void Reset()
    {
        InitNewUser();
        if (_currUser)
        {
            EventManager.ExecuteEvent<UserModel>(USER_MODEL_RESET_EVENT, this);
            MarkSyncDirty();
        }
    }

    private void InitNewUser()
    {
        _dataVersion = CURRENT_DATA_VERSION;
        if (string.IsNullOrEmpty(_devId))
        {
            _devId = Guid.NewGuid().ToString("N");
        }
        _installTime = (int)TimeUtil.GetUTCTimestamp();
        _fbId = string.Empty;
        _fbName = string.Empty;
        _avataId = 1;
        _lastLogoutTime = 0;

        _cash = CommonConfig.initCash;
        _starInfo.Reset();
        _starInfo.SetStar(CommonConfig.initStar);
        _energyStatus.Reset();
        _energyStatus.Energy = _energyStatus.MaxEnergy;
        _energyStatus.LastEnergyTime = TimeUtil.GetUTCTimestamp();
        _levelStatus.Reset(1);

        _props.Clear();
        for (int i = (int)PropsType.None + 1; i < (int)PropsType.Count; i++)
        {
            _props[(PropsType)i] = PropConfig.Current.GetPropInitNum((PropsType)i);
        }
        _startProps.Clear();
        for (int i = (int)StartPropType.None + 1; i < (int)StartPropType.Count; i++)
        {
            _startProps[(StartPropType)i] = PropConfig.Current.GetPropInitNum((StartPropType)i);
        }
        ClearSelectedStartProp();

        _tasks.Clear();
        _taskOrder.Clear();
        _newTaskAvailable = false;
        taskLastAndNewState.Reset();
        ActivateReadyTasks();

        _skinStatuses.Clear();
        _objectNames.Clear();
        _currentMap = MapType.House;
        _lastMap = MapType.House;

        dailybonus.Reset();
        videoAdsModel.Reset();
        _rateStatus.Reset();
        loadingTipsStatus.Reset();
        _soundEnabled = true;
        _musicEnabled = true;
        _tutorIndex = 0;
        _completedTutorialIds.Clear();
        _versionRewardsList.Clear();
        _got1stConnGift = false;
        _friends.Clear();
        _adViewCount = 0;
        adsPaid = false;
        adsPaid1 = false;
        _firstPaidLevel = -1;
        _adsPlatforms.Clear();
        _purchaseRecords.Clear();
        _gotSales.Clear();

        for (int i = 0; i < _dataModels.Count; i++)
        {
            _dataModels[i].Reset();
        }
    }

    /// <summary>
    /// Opens every locked task whose required tasks are all finished, as finishing the last of them
    /// does: for a new user the first tasks of the story, for a save also the tasks an updated task
    /// table adds after tasks it has finished.
    /// </summary>
    private void ActivateReadyTasks()
    {
        foreach (KeyValuePair<string, TaskItem> pair in TaskConfig.Current.items)
        {
            if (IsAllFinished(pair.Value) && GetTaskInfo(pair.Key).Status == TaskStatus.Lock)
            {
                GetTaskInfo(pair.Key).SetStatus(TaskStatus.Active, false);
            }
        }
    }

    /// <summary>
    /// Whether every task the config row requires (activeTaskArr) is finished.
    /// </summary>
    internal bool IsAllFinished(TaskItem item)
    {
        if (item == null || item.activeTaskArr == null)
        {
            return item != null;
        }
        for (int i = 0; i < item.activeTaskArr.Count; i++)
        {
            if (!IsActive(item.activeTaskArr[i]))
            {
                return false;
            }
        }
        return true;
    }

    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        bool local = type != UserDataSerializeType.ServerFull;
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Set("dataVersion", CURRENT_DATA_VERSION);
        json.Set("devId", _devId);
        json.Set("installTime", _installTime);
        json.Set("fbId", _fbId);
        json.Set("fbName", _fbName);
        json.Set("avataId", _avataId);

        json.Set("cash", _cash);
        json.Set("starInfo", _starInfo.SerializeToJson());
        json.Set("energyStatus", _energyStatus.SerializeToJson());
        json.Set("levelStatus", _levelStatus.SerializeToJson(type));

        MTJSONObject props = MTJSONObject.CreateDict();
        foreach (KeyValuePair<PropsType, int> pair in _props)
        {
            props.Set(pair.Key.ToString(), pair.Value);
        }
        json.Set("props", props);
        MTJSONObject startProps = MTJSONObject.CreateDict();
        foreach (KeyValuePair<StartPropType, int> pair in _startProps)
        {
            startProps.Set(pair.Key.ToString(), pair.Value);
        }
        json.Set("startProps", startProps);

        MTJSONObject tasks = MTJSONObject.CreateList();
        for (int i = 0; i < _taskOrder.Count; i++)
        {
            tasks.Add(_tasks[_taskOrder[i]].SerializeToJson());
        }
        json.Set("tasks", tasks);

        MTJSONObject skins = MTJSONObject.CreateDict();
        foreach (KeyValuePair<string, SkinStatus> pair in _skinStatuses)
        {
            skins.Set(pair.Key, pair.Value.SerializeToJson());
        }
        json.Set("skins", skins);
        json.Set("objectNames", _objectNames);

        json.Set("currentMap", _currentMap.ToString());
        json.Set("lastMap", _lastMap.ToString());
        json.Set("dailyBonus", dailybonus.SerializeToJson());
        json.Set("tutorIndex", _tutorIndex);
        json.Set("completedTutorialIds", _completedTutorialIds);
        json.Set("versionRewards", _versionRewardsList);
        json.Set("got1stConnGift", _got1stConnGift);
        json.Set("adsPaid", adsPaid);
        json.Set("adsPaid1", adsPaid1);
        json.Set("firstPaidLevel", _firstPaidLevel);

        MTJSONObject purchases = MTJSONObject.CreateList();
        for (int i = 0; i < _purchaseRecords.Count; i++)
        {
            purchases.Add(_purchaseRecords[i].SerializeToJson());
        }
        json.Set("purchaseRecords", purchases);
        MTJSONObject sales = MTJSONObject.CreateDict();
        foreach (KeyValuePair<string, List<string>> pair in _gotSales)
        {
            sales.Set(pair.Key, pair.Value);
        }
        json.Set("gotSales", sales);

        if (local)
        {
            json.Set("lastLogoutTime", _lastLogoutTime);
            json.Set("soundEnabled", _soundEnabled);
            json.Set("musicEnabled", _musicEnabled);
            json.Set("newTaskAvailable", _newTaskAvailable);
            json.Set("taskLastAndNewState", taskLastAndNewState.SerializeToJson());
            json.Set("videoAds", videoAdsModel.SerializeToJson());
            json.Set("rateStatus", _rateStatus.SerializeToJson());
            json.Set("loadingTips", loadingTipsStatus.SerializeToJson());
            json.Set("adViewCount", _adViewCount);
            MTJSONObject adsPlatforms = MTJSONObject.CreateDict();
            foreach (KeyValuePair<AdsPosition, AdsPlatform> pair in _adsPlatforms)
            {
                adsPlatforms.Set(pair.Key.ToString(), pair.Value.ToString());
            }
            json.Set("adsPlatforms", adsPlatforms);
            MTJSONObject friends = MTJSONObject.CreateList();
            foreach (FriendModel friend in _friends.Values)
            {
                friends.Add(friend.SerializeToJson());
            }
            json.Set("friends", friends);
            if (_currUser)
            {
                json.Set("mail", MailManager.current.SerializeToJson());
                json.Set("promotionDaily", PromotionDaily.Instance.SerializeToJson(UserDataSerializeType.Save));
            }
        }

        // Each data model is written once, in the first storage kind it keeps something for, and
        // that kind is noted so it is read back the same way.
        UserDataSerializeType[] modelTypes = local ? LocalDataModelTypes : ServerDataModelTypes;
        MTJSONObject usedTypes = MTJSONObject.CreateDict();
        for (int i = 0; i < _dataModels.Count; i++)
        {
            IDataModel model = _dataModels[i];
            MTJSONObject data = null;
            UserDataSerializeType usedType = modelTypes[0];
            for (int t = 0; t < modelTypes.Length; t++)
            {
                MTJSONObject candidate = model.SerializeToJson(modelTypes[t]);
                if (candidate == null)
                {
                    continue;
                }
                if (data == null || (data.count == 0 && candidate.count > 0))
                {
                    data = candidate;
                    usedType = modelTypes[t];
                }
                if (candidate.count > 0)
                {
                    break;
                }
            }
            if (data != null)
            {
                json.Set(model.GetMainKey(), data);
                usedTypes.Set(model.GetMainKey(), (int)usedType);
            }
        }
        json.Set(KEY_DATA_MODEL_TYPES, usedTypes);
        return json;
    }

    /// <summary>
    /// Loads json over this user. With ServerOverride the server's copy replaces the progress while
    /// the device's own settings stay, and ServerOverriderEvent tells the game.
    /// </summary>
    public void DeserializeFromJson(MTJSONObject json, UserDataDeserializeType type)
    {
        if (json == null)
        {
            return;
        }
        bool serverOverride = type == UserDataDeserializeType.ServerOverride;
        int oldCash = _cash;
        int oldStar = _starInfo.Star;

        _dataVersion = json.GetInt("dataVersion", CURRENT_DATA_VERSION);
        if (!serverOverride || _currUser == false)
        {
            _devId = json.GetString("devId", _devId);
        }
        _installTime = json.GetInt("installTime", _installTime);
        _fbId = json.GetString("fbId", string.Empty);
        _fbName = json.GetString("fbName", string.Empty);
        _avataId = json.GetInt("avataId", 1);

        _cash = json.GetInt("cash", _cash);
        MTJSONObject part;
        if (json.TryGet("starInfo", out part))
        {
            _starInfo.DeserializeFromJson(part);
        }
        if (json.TryGet("energyStatus", out part))
        {
            _energyStatus.DeserializeFromJson(part);
        }
        if (json.TryGet("levelStatus", out part))
        {
            _levelStatus.DeserializeFromJson(part, type);
        }
        if (json.TryGet("props", out part))
        {
            foreach (KeyValuePair<string, MTJSONObject> pair in part.dict)
            {
                PropsType prop;
                if (Enum.TryParse(pair.Key, out prop))
                {
                    _props[prop] = pair.Value.i;
                }
            }
        }
        if (json.TryGet("startProps", out part))
        {
            foreach (KeyValuePair<string, MTJSONObject> pair in part.dict)
            {
                StartPropType prop;
                if (Enum.TryParse(pair.Key, out prop))
                {
                    _startProps[prop] = pair.Value.i;
                }
            }
        }

        if (json.TryGet("tasks", out part) && part.isList)
        {
            _tasks.Clear();
            _taskOrder.Clear();
            for (int i = 0; i < part.count; i++)
            {
                string taskId = part[i].GetString("id", string.Empty);
                if (taskId.Length > 0)
                {
                    GetTaskInfo(taskId).DeserializeFromJson(part[i]);
                }
            }
            ActivateReadyTasks();
        }
        if (json.TryGet("skins", out part))
        {
            _skinStatuses.Clear();
            foreach (KeyValuePair<string, MTJSONObject> pair in part.dict)
            {
                GetSkinStatus(pair.Key, true).DeserializeFromJson(pair.Value);
            }
        }

        if (json.TryGet("objectNames", out part) && part.isDict)
        {
            _objectNames.Clear();
            foreach (KeyValuePair<string, MTJSONObject> pair in part.dict)
            {
                _objectNames[pair.Key] = pair.Value.s;
            }
        }

        _currentMap = ParseMap(json.GetString("currentMap", null), _currentMap);
        _lastMap = ParseMap(json.GetString("lastMap", null), _lastMap);
        if (json.TryGet("dailyBonus", out part))
        {
            dailybonus.DeserializeFromJson(part);
        }
        _tutorIndex = json.GetInt("tutorIndex", _tutorIndex);
        if (json.TryGet("completedTutorialIds", out part) && part.isList)
        {
            _completedTutorialIds.Clear();
            for (int i = 0; i < part.count; i++)
            {
                _completedTutorialIds.Add(part[i].i);
            }
        }
        if (json.TryGet("versionRewards", out part) && part.isList)
        {
            _versionRewardsList.Clear();
            for (int i = 0; i < part.count; i++)
            {
                _versionRewardsList.Add(part[i].s);
            }
        }
        _got1stConnGift = json.GetBool("got1stConnGift", _got1stConnGift);
        adsPaid = json.GetBool("adsPaid", adsPaid);
        adsPaid1 = json.GetBool("adsPaid1", adsPaid1);
        _firstPaidLevel = json.GetInt("firstPaidLevel", _firstPaidLevel);
        if (json.TryGet("purchaseRecords", out part) && part.isList)
        {
            _purchaseRecords.Clear();
            for (int i = 0; i < part.count; i++)
            {
                PurchaseRecord record = new PurchaseRecord();
                record.DeserializeFromJson(part[i]);
                _purchaseRecords.Add(record);
            }
        }
        if (json.TryGet("gotSales", out part))
        {
            _gotSales.Clear();
            foreach (KeyValuePair<string, MTJSONObject> pair in part.dict)
            {
                List<string> gifts = new List<string>();
                for (int i = 0; i < pair.Value.count; i++)
                {
                    gifts.Add(pair.Value[i].s);
                }
                _gotSales[pair.Key] = gifts;
            }
        }

        if (!serverOverride)
        {
            _lastLogoutTime = json.GetLong("lastLogoutTime", _lastLogoutTime);
            _soundEnabled = json.GetBool("soundEnabled", _soundEnabled);
            _musicEnabled = json.GetBool("musicEnabled", _musicEnabled);
            _newTaskAvailable = json.GetBool("newTaskAvailable", _newTaskAvailable);
            if (json.TryGet("videoAds", out part))
            {
                videoAdsModel.DeserializeFromJson(part);
            }
            if (json.TryGet("rateStatus", out part))
            {
                _rateStatus.DeserializeFromJson(part);
            }
            if (json.TryGet("loadingTips", out part))
            {
                loadingTipsStatus.DeserializeFromJson(part);
            }
            _adViewCount = json.GetInt("adViewCount", _adViewCount);
            if (json.TryGet("adsPlatforms", out part))
            {
                UpdateAdsInfo(part);
            }
            if (json.TryGet("friends", out part) && part.isList)
            {
                _friends.Clear();
                for (int i = 0; i < part.count; i++)
                {
                    FriendModel friend = new FriendModel(part[i]);
                    if (!string.IsNullOrEmpty(friend.uid))
                    {
                        _friends[friend.uid] = friend;
                    }
                }
            }
            if (_currUser)
            {
                if (json.TryGet("mail", out part))
                {
                    MailManager.current.DeserializeFromJson(part);
                }
                if (json.TryGet("promotionDaily", out part))
                {
                    PromotionDaily.Instance.DeserializeFromJson(part, UserDataDeserializeType.Serializable);
                }
            }
        }
        // Without a saved state the last finished task is cleared, as a server copy has none.
        taskLastAndNewState.DeserializeFromJson(json.Get("taskLastAndNewState"), type);

        MTJSONObject usedTypes = json.Get(KEY_DATA_MODEL_TYPES);
        for (int i = 0; i < _dataModels.Count; i++)
        {
            IDataModel model = _dataModels[i];
            MTJSONObject data;
            if (!json.TryGet(model.GetMainKey(), out data))
            {
                continue;
            }
            UserDataDeserializeType modelType = type;
            MTJSONObject usedType;
            if (usedTypes != null && usedTypes.TryGet(model.GetMainKey(), out usedType))
            {
                modelType = ToDeserializeType((UserDataSerializeType)usedType.i, type);
            }
            if (serverOverride && modelType != UserDataDeserializeType.ServerOverride)
            {
                model.Reset();
            }
            model.DeserializeFromJson(data, modelType);
        }

        if (serverOverride && _currUser)
        {
            // The counters and the level show the loaded copy at once.
            OnPropChanged(ModelPropKey.UserCash, _cash - oldCash);
            OnPropChanged(ModelPropKey.UserStar, _starInfo.Star - oldStar);
            OnPropChanged(ModelPropKey.UserEnergy, null);
            OnPropChanged(ModelPropKey.UserLevel, null);
            EventManager.ExecuteEvent(ServerOverriderEvent);
        }
    }

    private static MapType ParseMap(string text, MapType fallback)
    {
        MapType map;
        if (!string.IsNullOrEmpty(text) && Enum.TryParse(text, out map))
        {
            return map;
        }
        return fallback;
    }

    #endregion

    private void OnPropChanged(ModelPropKey key, object value)
    {
        if (_currUser)
        {
            ModelBinder.OnPropChanged(key.ToString(), value);
        }
    }

    /// <summary>
    /// Asks the game to send the current user's data to the server soon; other users and a user
    /// still being built are skipped.
    /// </summary>
    internal void MarkSyncDirty()
    {
        if (_currUser && GameManager.Instance != null && GameManager.Instance.User == this)
        {
            GameManager.Instance.MarkUserDataSyncIsDirty();
        }
    }
}
