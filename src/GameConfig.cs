using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;

using QuabeRex.Utils;
using CinemaDirector;

public class GameConfig : QuabeRex.Singleton<GameConfig>
{
	public delegate void OnLoadComplete();
	public event OnLoadComplete LoadComplete;


    public static int CONF_DATA_VERSION = 1;

    #region Game Resolution param
    public const string BUILD_TAG = "[r30.1]190201m_nodebug_android_split (下7:45)";
    public const string APP_VERSION = "1.35.2";
    public const string APP_NAME = "Matchington Mansion";
    public const string APP_ID = "YOUR_APP_ID";
    public const string APP_KEY = "YOUR_APP_KEY";
    public const string APP_VERSION_NAME = "hop";
    public static readonly int[] CONF_VERSIONS = new int[] { 300000 };

	public const string UI_VIEW_SHOW_START = "UI_VIEW_SHOW_START";
	public const string UI_VIEW_SHOW_FINISHED = "UI_VIEW_SHOW_FINISHED";
	public const string MAP_OBJECT_ON_CLICK = "MAP_OBJECT_ON_CLICK";

	public static string[] AUTO_DOWNLOAD_AB = new string[]{"musics.ab", "timelimiteddecoractivity.ab"};

    //资源策略（d = 默认，s = 内存不足的下调策略）
    public const string AB_DEFAULT_POLICY = "d";
    public const string AB_SMALL_POLICY = "s";
    public static bool IsChinaUser
    {
        get
        {
            return LangConfig.Current.IsSimplifiedChinese();
        }
    }

    public static bool IsLowMemoryDevice()
    {
        return !SupportASTCFormat() && SystemInfo.graphicsMemorySize < 512;
    }

    public static bool SupportASTCFormat()
    {
        return SystemInfo.SupportsTextureFormat(TextureFormat.ASTC_RGBA_4x4);
    }

    public static string CurrABPolicy()
    {
        if (IsLowMemoryDevice())
        {
            return AB_SMALL_POLICY;
        }
        else
        {
            return AB_DEFAULT_POLICY;
        }
    }

	public static float DIR_INTERVAL = 20f;
	public static float HINT_INTERVAL = 5f;

	public static bool MATCH_FOURSQUARE = true;
	public static bool MATCH_DYE_BOMB = false;
	public static int HOP_TYPE = 0;

	public static string FormateString(string value, UserModel user)
	{
		if (!Application.isPlaying)
		{
			return value;
		}
		if (string.IsNullOrEmpty(value))
		{
			return value;
		}
		if (user == null)
		{
			user = QuabeRex.Singleton<GameManager>.Instance.User;
		}
		value.TrimStart(new char[0]);

		//replace
		string result = value.Replace("<" + GameConfig.PLAY_NAME_KEY + ">", UserModel.GetObjectName(GameConfig.PLAY_NAME_KEY, user));
        result = result.Replace("<C4>", UserModel.GetObjectName("C4", user));
        result = result.Replace("<C9>", UserModel.GetObjectName("C9", user));
		return result;
	}

	public const string VISITING_UNLOCK_TASK = "T_EntranceMeettheNeighbors";
    public const string WISHING_TREE_UNLOCK_TASK = "T_BedroomCleanWishtree";

    #endregion

    #region Max HP
    public static int GetMaxHP(AdditionType type)
    {
        switch (type)
        {
            case AdditionType.Tiles:
            case AdditionType.Cloud:
                return 3;
            case AdditionType.IceLayer:
                return 2;
            default:
                return 1;
        }
    }

    public static int GetMaxHP(ElementType type, int subType = 0)
    {
        switch (type)
        {
            case ElementType.Lawnmower:
                return 999;
            case ElementType.Table:
                return 8;
            case ElementType.Umbrella:
                return 7;
            case ElementType.Waffle:
                return 6;
            case ElementType.MiceBox:
                return 4;
            case ElementType.Treasure:
                return 5;
            case ElementType.Button:
                return 4;
            case ElementType.JamJar:
            case ElementType.PopcornBucket:
            case ElementType.BubbleNozzle:
            case ElementType.Statue:
            case ElementType.FireWork:
                return 3;
            case ElementType.Stone:
            case ElementType.Lamp:
            case ElementType.CuckooClock:
            case ElementType.FlyMob:
                return 2;
            case ElementType.AntiqueBox:
                return 5;
            case ElementType.Bomb:
                if (subType == 8)
                {
                    return 8;
                }
                break;
            case ElementType.Door:
                return 5;
            case ElementType.CupCake:
                return 3;
        }
        return 1;
    }

    public static int GetMaxHP(ObstacleType type)
    {
        switch (type)
        {
            case ObstacleType.Pretzel:
            case ObstacleType.IceBlock:
                return 2;
            case ObstacleType.Container:
                return 3;
            case ObstacleType.Chain:
                return 99;
            default:
                return 1;
        }
    }

    public static int GetSpawnNumber(ElementType type)
    {
        switch (type)
        {
            case ElementType.HoneyJar:
                return HONEYJAR_HONEY_COUNT;
            case ElementType.PopcornBucket:
            case ElementType.BubbleNozzle:
                return 3;
            case ElementType.JamJar:
                return 1;
            default:
                return 0;
        }
    }
    #endregion

    #region 新版配置中心服务地址
    public static bool useCheatServer
    {
        get
        {
            return PlayerPrefs.GetInt("GameConfigUseCheatServer", 0) == 1;
        }

        set
        {
            PlayerPrefs.SetInt("GameConfigUseCheatServer", value ? 1 : 0);
        }
    }
    public static string ServerAssetsUrl
    {
        get
        {
            string url = "http://assets.example/" + GameConfig.APP_ID;
            url = url + (useCheatServer ? "/test/" : "/production/") + platform + "/";

            return url;
        }
    }

    public static string platform
    {
        get
        {
            string name = "null";
#if UNITY_EDITOR
            name = BatchBuilder.androidPlatform;
#elif UNITY_ANDROID
            name = "Android";
#elif UNITY_IPHONE
            name = Application.platform == RuntimePlatform.IPhonePlayer ? "iStore" : "iPay"
#endif
;
            return name;
        }
    }
    public const string VERSION_SERVICE = "https://version.example/version";
    public const string VERSION_SERVICE_CHEAT = "https://version-beta.example/version";     //测试服
    #endregion

    #region MapEditor
    public const float MAP_EDITORHOLD_BASE = 0.2f;
    public const float MAP_EDITORHOLD_THRESHOLD = 0.5f;
	#endregion

	#region Tutorial cutscene
	public bool enableTutor = true;
	#endregion

	#region Gameplay param
    public const int WINDOW_BG_PER_LEVEL = 15;
    public const int WINDOW_BG_COUNT = 8;
	public const int FLYMOB_ROUND_MAX_FILL_NUM = 2;
	public const int HONEYJAR_HONEY_COUNT = 9;
    public const float COMPLEX_BORN_TIME = 0.3f;
	public const float HONEYJAR_EXPLODE_SPEED = 8f;
	public const float STRIPED_EXPLODE_SPEED = 19f;
	public const float STRIPED_EXPLODE_TIME = 0.4f;
    public const float SQUARE_STRIP_EXPLODE_DELAY = 0.2f;
	public const float COLOR_COLOR_EXPLODE_DELAY = 2.7f;
	public const float COLOR_COLOR_EXPLODE_DELAY_MAGIC_MIRROR = 0.6f;
	public const float COLOR_COLOR_EXPLODE_SPEED = 12f;
	public const float COLOR_COLOR_EXPLODE_TIME = 1.2f;
	public const float SQUARE_2ND_EXPLODE_DELAY = 0.3f;
	public const float VISIT_WAIT_SERVER_TIME_LENGTH = 7f;
    public const int SKINGROUP_INIT_COUNT = 3;

    public const string PLAY_NAME_KEY = "P0";
	public const string CONF_CRY_KEY = "YOUR_CONF_CRY_KEY";
	public const float PARTICLE_ZOREDER = -10;
	public const int DEFAULT_MAX_VISIBLE_ROWS = 9;
	public const int DEFAULT_MAX_VISIBLE_COLS = 12;
	public const float SWAP_TIME = 0.167f;
	public const float SWAP_SCALE = 1.3f;
    public const float COMPLEX_GATHER_TIME = 0.1f;
	public const float ELIMINATE_TIME = 0.334f;	
	public const float GIFT_ELIMINATE_TIME = 0;
	public const float COMPLEX_COMBIN_TIME = 0.7f;
    public const float COLOR_PROP_DELAY_TIME = 1.55f;    
	public const float COMPLEX_SQUAREMATCH_TIME = 0.18f;
    public const float SQUARE_EXPLODE_RECV_DELAY = 0.5f;
    public const float SNOW_BALL_EXPLODE_RECV_DELAY = 0.5f;
    public const float FLYMOB_RECV_DELAY = 0.35f;
    public const float MICEBOX_RECV_DELAY = 0.5f;
    public const float ANTIQUEBOX_RECV_DELAY = 0.35f;
    public const float FIREWORK_RECV_DELAY = 1.25f;
    public const float GIFT_GATHER_TIME = 0.15f;
	public const float SQUARE_STRIP_DELAY = 0.2f;
	public const float SPRAWL_JAM_INTERVAL = 0.1f;
	public const float STRIPED_EXPLODE_INTERVAL = 0.05f;

	public const float SQUARE_EXPLODE_TIME = 0.016666668f;
	public const float SQUARE_STRIP_EXPLODE_TIME = 0.016666668f;
	public const float BIG_SQUARE_EXPLODE_TIME = 0.016666668f;

	public const float COLOR_WITH_COLOR_INTERVAL = 0.03f;
	public const float COLOR_TRIGGER_INTERVAL = 0.2f;
	public const float COLOR_START_TRAIL_INTERVAL = 0.05f;
	public const float JAMMING_TIME_MAX_TRIGGER_INTERVAL = 0.7f;
	public const float JAMMING_TIME_MIN_TRIGGER_INTERVAL = 0.1f;
	public const float COLOR_TRAIL_FLY_TIME = 0.2f;
	public const float COLOR_EXPLODE_TIME = 0.2f;
	public const float COLOR_DELAY_TIME = 0.6f;
	public const float JAMMING_TIME_DURATION = 2.1f;

	public const float DYE_TRIGGER_INTERVAL = 0.05f;
	public const float DYE_BUBBLE_SPLASH_TIME = 0.5f;
	public const float DYE_EXPLODE_TIME = 0.2f;
	public const float DYE_DELAY_TIME = 0.1f;
	public const float FORM_BOMB_TIME = 0.167f;

	public const float MOVE_SPEED = 3.3f;
	public const float MOVE_SPEED_MAX = 18f;
	public const float MOVE_ACCELERATION = 28f;
	public const float BUBBLE_MOVE_SPEED = 4f;
	public const float MOVE_ACCELERATION_OUT_OF_VIEW = 8f;
	public const float ANIM_BUBBLE_MOVE_TIME = 0.467f;//7帧
	public const float CONVEYOR_MOVE_SPEED = 6f;
	public const float MOVE_END_CHECK_DELAY = 0.0833333358f;

	public const float ITEM_FLY_TO_TARGET = 0.8f;
	public const float PROP_SPOON_TIME = 1.3f;
	public const float PROP_CROSS_TIME = 0.8f;
	public const float PROP_COLOR_TIME = 0.4f;
	public const float PROP_ADD_5_MOVES = 0.1f;

    public const bool MATCH_TRIGGER_SIDEELIM = true;
    public const bool EXPLOSION_TRIGGER_SIDEELIM = true;
    public const bool DESTRUCT_TRIGGER_SIDEELIM = false;
    public const bool SPOON_TRIGGER_SIDEELIM = true;
    public const bool CRUSH_WHEN_ELIMINATED = true;
    public const bool CRUSH_WHEN_SIDEELIMED = false;
	public const bool DEBUG_MOVE_INFO = false;
	public const float BOMB_SQUARE_SECOND_DELAY = 0.3f;
    #endregion

    #region _Data/TileConfig.cs
	//任务开放区域2
	public const int OpenedMapZone = 2;
    #endregion

	#region _Data/Client/Designer/TaskDecorStageConfigData.cs
	public const int CrossBombArea = 2;
	#endregion

	#region floatingIcon
	public const int AVATAR_COUNT = 15;
	#endregion

	#region _Data/Configs/ConfigState.cs
	private Dictionary<int, LevelConfig> _levelsMap;
	private List<int> _levelIdList;
	public List<int> levelIdList { get { return _levelIdList; } }
	private Dictionary<int, LevelConfig> _sideLevelsMap;

    private bool _isLoaded;
    private bool _isUpdated;
    private string _newConfRootPath;
    private string _packConfRootPath;
    private string _confFilePath;
    private string _baseConfFilePath;
    private int _groupID = -1;
    private int _confVersion = -1;
    private Dictionary<string, int> _confRefDic = new Dictionary<string, int>();
    private Dictionary<string, int> _baseConfRefDic = new Dictionary<string, int>();

    private GameConfig()
    {
    }

    public int groupID
    {
        get
        {
            if (_groupID != -1)
            {
                return _groupID;
            }
            int groupCount = CONF_VERSIONS.Length;
            _groupID = ReadLocalGroupId();
            if (_groupID < 0 || _groupID >= groupCount)
            {
                string trackId = Tracker.Instance.TrackId.id;
                if (string.IsNullOrEmpty(trackId))
                {
                    _groupID = 0;
                }
                else
                {
                    ulong hash = Convert.ToUInt64(QuabeRex.MTSecurity.Md5Sum(trackId).Substring(0, 16), 16);
                    _groupID = (int)(hash % (ulong)groupCount);
                }
            }
            return _groupID;
        }
    }

    public int confVersion
    {
        get
        {
            if (_confVersion == -1)
            {
                _confVersion = CONF_VERSIONS[groupID];
                int newestVersion = -1;
                string newestFile = null;
                if (ReadLocalGroupId() == -1)
                {
                    string[] files = null;
                    if (Directory.Exists(_newConfRootPath))
                    {
                        files = Directory.GetFiles(_newConfRootPath, "*.dat");
                    }
                    if (files != null && files.Length > 0)
                    {
                        int version = -1;
                        for (int i = 0, count = files.Length; i < count; i++)
                        {
                            string fileName = Path.GetFileNameWithoutExtension(files[i]);
                            if (int.TryParse(fileName, out version) && version > newestVersion)
                            {
                                if (newestFile != null)
                                {
                                    File.Delete(newestFile);
                                }
                                newestVersion = version;
                                newestFile = files[i];
                            }
                            else
                            {
                                File.Delete(files[i]);
                            }
                        }
                    }
                }
                if (newestVersion != _confVersion && (newestVersion > _confVersion || Array.IndexOf(CONF_VERSIONS, newestVersion) != -1))
                {
                    _confVersion = newestVersion;
                    _confFilePath = newestFile;
                }
                else
                {
                    if (newestFile != null)
                    {
                        File.Delete(newestFile);
                    }
                    _confFilePath = Path.Combine(_packConfRootPath, "config" + groupID + ".dat");
                }
            }
            return _confVersion;
        }
    }

    public int ReadLocalGroupId()
    {
        string text = QuabeRex.Utils.FileUtil.ReadAllText(Application.persistentDataPath + "/group.db", null);
        if (text != null)
        {
            return Convert.ToInt32(text);
        }
        return -1;
    }

    public bool WriteLocalGroupId(int newGroupId)
    {
        return QuabeRex.Utils.FileUtil.WriteAllText(Application.persistentDataPath + "/group.db", newGroupId.ToString(), null);
    }
	#endregion

	#region LootBox
	public static Dictionary<string, QuabeRex.Utils.MTJSONObject> GetConfigCompeleteScene(string confName)
	{
		return GameConfig.Instance.GetConfig(confName).dict;
	}
	#endregion

    public static string GetEditorConfigPath(string configName)
    {
        return Application.dataPath + "/ConfCreator/Config/" + configName + ".conf";
    }

    public QuabeRex.Utils.MTJSONObject GetConfig(string name)
    {
        string confFile = null;
        int offset = -1;
        if (_confRefDic.TryGetValue(name, out offset))
        {
            confFile = _confFilePath;
        }
        else if (_baseConfRefDic.TryGetValue(name, out offset))
        {
            confFile = _baseConfFilePath;
        }
        else
        {
            MTDebug.LogErrorFormat("[GameConfig.GetConfig] Config {0} not exist!", new object[] { name });
            return null;
        }
        using (FileStream stream = File.OpenRead(confFile))
        {
            stream.Seek(offset, SeekOrigin.Begin);
            byte[] lengthBytes = new byte[4];
            stream.Read(lengthBytes, 0, lengthBytes.Length);
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(lengthBytes);
            }
            int dataLength = BitConverter.ToInt32(lengthBytes, 0);
            byte[] data = new byte[dataLength];
            stream.Read(data, 0, dataLength);
            byte[] decompressed = new QuabeRex.Utils.LZF().DecompressBytes(data, dataLength);
            return QuabeRex.Utils.MTJSON.Deserialize(QuabeRex.Utils.FileUtil.utf8NoBOM.GetString(decompressed), true);
        }
    }

    public Dictionary<string, QuabeRex.Utils.MTJSONObject> GetConfigDic(string confName)
    {
        QuabeRex.Utils.MTJSONObject json = GetConfig(confName);
        if (json == null)
        {
            MTDebug.LogError("[GameConfig]GetConfigDic: Config is null. confName = " + confName);
            return null;
        }
        Dictionary<string, QuabeRex.Utils.MTJSONObject> dic = json.dict;
        if (dic != null)
        {
            if (dic.Count != 1)
            {
                MTDebug.LogError("[GameConfig]GetConfigDic: Config Dic should has only one object. confName = " + confName);
                return null;
            }
            Dictionary<string, QuabeRex.Utils.MTJSONObject>.Enumerator enumerator = dic.GetEnumerator();
            enumerator.MoveNext();
            dic = enumerator.Current.Value.dict;
            if (dic.Count == 0)
            {
                MTDebug.LogError("[GameConfig]GetConfigDic: Config Dic has no items. confName = " + confName);
                return null;
            }
        }
        else
        {
            MTDebug.LogError("[GameConfig]GetConfigDic: Config Dic is null. confName = " + confName);
            return null;
        }
        return dic;
    }

    private void Awake()
    {
        _newConfRootPath = Path.Combine(Application.persistentDataPath, "Config");
        _packConfRootPath = Application.streamingAssetsPath;
        if (!Directory.Exists(_packConfRootPath))
        {
            _packConfRootPath = Path.Combine(Application.persistentDataPath, "PackConfig/" + QuabeRex.MTSecurity.Md5Sum(BUILD_TAG));
        }
    }

    public void Load()
    {
        if (!_isLoaded)
        {
            _isLoaded = true;
            StartCoroutine(LoadConfig());
        }
    }

    private IEnumerator LoadConfig()
    {
        if (_confFilePath == null)
        {
            _confVersion = confVersion;
        }
        bool loadSucc = true;
        _baseConfFilePath = Path.Combine(_packConfRootPath, "config0.dat");
        if (!File.Exists(_baseConfFilePath))
        {
            string parentPath = Directory.GetParent(_packConfRootPath).FullName;
            if (Directory.Exists(parentPath))
            {
                Directory.Delete(parentPath, true);
            }
            Directory.CreateDirectory(_packConfRootPath);
        }
        do
        {
            yield return null;
            loadSucc = true;
            for (int i = 0; i < CONF_VERSIONS.Length; i++)
            {
                string confFileName = "config" + i + ".dat";
                string confFileTo = Path.Combine(_packConfRootPath, confFileName);
                if (File.Exists(confFileTo))
                {
                    continue;
                }
                string confFileFrom = Path.Combine(Application.streamingAssetsPath, confFileName);
                string confFileFromURL = QuabeRex.Utils.AssetManager.GetFileURL(confFileFrom);
                using (WWW www = new WWW(confFileFromURL))
                {
                    yield return www;
                    if (!string.IsNullOrEmpty(www.error) || !QuabeRex.Utils.FileUtil.SafeWriteAllBytes(confFileTo, www.bytes))
                    {
                        loadSucc = false;
                    }
                }
                yield return null;
                if (!File.Exists(confFileTo))
                {
                    loadSucc = false;
                }
            }
        } while (!loadSucc);

        InitConfRefDic(_baseConfFilePath, _baseConfRefDic);
        yield return null;
        if (_confFilePath != _baseConfFilePath)
        {
            InitConfRefDic(_confFilePath, _confRefDic);
            yield return null;
        }
        CommonConfig.Instance.Init();
        yield return null;
        LevelSetConfig.Current.Init();
        yield return null;
        ParseLevels(GetConfig("levels"));
        yield return null;
        IAPConfig.Current.Init();
        yield return null;
        DiamondPayConfig.Current.Init();
        yield return null;
        SrDataConfig.Instance.Init();
        yield return null;
        LangConfig.Current.Init();
        yield return null;
        PropConfig.Current.Init();
        yield return null;
        HopDailyBonusConfig.Current.Init();
        yield return null;
        DailyBonusCutsceneConfig.instance.Init();
        yield return null;
        TaskConfig.Current.Init();
        yield return null;
        TalkConfig.Current.Init();
        yield return null;
        SkinConfig.Current.Init(false);
        yield return null;
        MapPointConfig.Current.Init();
        yield return null;
        ClickFeedbackConfig.Current.Init();
        yield return null;
        CloseupConfig.Current.Init();
        yield return null;
        CharactorConfig.Current.Init(false);
        yield return null;
        CharactorMoveAnimConfig.Current.Init();
        yield return null;
        MapObjectConfig.Current.Init(false);
        yield return null;
        EventConfig.Current.Init();
        yield return null;
        LevelSupplyConfig.Current.Init();
        yield return null;
        ObjectNameConfig.Current.Init();
        yield return null;
        HouseWishTreeConfig.Current.Init();
        yield return null;
        IslandWishTreeConfig.Current.Init();
        yield return null;
        FeedbackConfig.Current.Init();
        yield return null;
        VideoAdsConfig.Init();
        yield return null;
        AreaConfig.Current.Init(false);
        yield return null;
        LocalMailsConfig.Instance.Init(false);
        yield return null;
        AddMovesConfig.Instance.Init();
        yield return null;
        CharacterInfoConfig.Current.Init();
        yield return null;
        BonusDataManager.Instance.Init();
        yield return null;
        SwearWordsConfig.Current.Init();
        yield return null;
        AnimSoundConfig.Instance.Init();
        yield return null;
        BalloonActivityConfig.Current.Init();
        yield return null;
        LevelVideoTutorialConfig.Current.Init();
        yield return null;
        BeachActivityConfig.Current.Init();
        yield return null;
        ToyCarActivityConfig.Current.Init();
        yield return null;
        BakeActivityConfig.Current.Init();
        yield return null;
        HalloweenActivityConfig.Current.Init();
        yield return null;
        MapConfig.Current.Init();
        yield return null;
        BoardGameActivityConfig.Current.Init();
        yield return null;
        ChristmasLoginConfig.Instance.Init();
        yield return null;
        ChristmasLoginCommonConfig.Current.Init();
        yield return null;
        PlantConfig.Instance.Init();
        yield return null;
        SnowBallActivityConfig.Instance.Init();
        yield return null;
        TimeLimitedDecorActivityHouseConf.Instance.Init();
        yield return null;
        TimeLimitedDecorActivityObjConf.Instance.Init();
        yield return null;
        TimeLimitedDecorActivityCommonConf.Instance.Init();
        yield return null;
        TimeLimitedDecorActivityCutsceneConf.Instance.Init();
        yield return null;
        TimeLimitedDecorActivityFeedbackConf.Current.Init();
        yield return null;
        ActivityCommonConfig.Instance.Init();
        yield return null;
        GuitarStreakConfig.Instance.Init();
        yield return null;
        LuckyStreakConfig.Instance.Init();
        yield return null;
        FindDucksConfig.Instance.Init();
        yield return null;
        IcecreamConfig.Instance.Init();
        yield return null;
        ValentineSaleConfig.Instance.Init();
        yield return null;
        if (LoadComplete != null)
        {
            LoadComplete();
        }
    }

    private void InitConfRefDic(string confFile, Dictionary<string, int> confRefDic)
    {
        using (FileStream stream = File.OpenRead(confFile))
        {
            int nameLength;
            int dataLength;
            byte[] nameBytes = new byte[256];
            string confName = string.Empty;
            byte[] lengthBytes = new byte[4];
            while ((nameLength = stream.ReadByte()) > 0)
            {
                stream.Read(nameBytes, 0, nameLength);
                confName = QuabeRex.Utils.FileUtil.utf8NoBOM.GetString(nameBytes, 0, nameLength);
                stream.Read(lengthBytes, 0, lengthBytes.Length);
                if (!BitConverter.IsLittleEndian)
                {
                    Array.Reverse(lengthBytes);
                }
                dataLength = BitConverter.ToInt32(lengthBytes, 0);
                confRefDic.Add(confName, (int)stream.Position - 4);
                stream.Seek(dataLength, SeekOrigin.Current);
            }
        }
    }

    public void CheckUpdate()
    {
        if (!_isUpdated)
        {
            _isUpdated = true;
            StartCoroutine(UpdateFromServer());
        }
    }

    private IEnumerator UpdateFromServer()
    {
        UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
        int client = 2;
        Dictionary<string, object> postData = new Dictionary<string, object>
        {
            { "appId", APP_ID },
            { "app", APP_VERSION_NAME },
            { "uid", user.devId },
            { "client", client },
            { "binVersion", APP_VERSION },
            { "confVersion", confVersion },
            { "level", user.CurrMaxLevel },
            { "installTime", user.InstallTime }
        };
        string jsonStr = QuabeRex.Utils.MTJSON.Serialize(postData, true, false);
        byte[] postDataBytes = QuabeRex.Utils.FileUtil.utf8NoBOM.GetBytes(jsonStr);
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers["sign"] = QuabeRex.MTSecurity.Md5Sum(jsonStr + APP_KEY);
        headers["Content-Type"] = "application/json";
        string errStr = null;
        using (WWW verLoader = new WWW(useCheatServer ? VERSION_SERVICE_CHEAT : VERSION_SERVICE, postDataBytes, headers))
        {
            yield return verLoader;
            if (string.IsNullOrEmpty(verLoader.error))
            {
                string verStr = verLoader.text;
                QuabeRex.Utils.MTJSONObject verJSON = QuabeRex.Utils.MTJSON.Deserialize(verStr, true);
                if (verJSON != null && verJSON["components"] != null && verJSON["version"] != null)
                {
                    int newConfVersion = verJSON["version"].i;
                    verJSON = QuabeRex.Utils.MTJSON.Deserialize(verJSON["components"].s, true);
                    verJSON = verJSON[0];
                    string newConfURL = verJSON["url"].s;
                    if (newConfVersion != confVersion
                        && (newConfVersion > confVersion || Array.IndexOf(CONF_VERSIONS, newConfVersion) != -1)
                        && !string.IsNullOrEmpty(newConfURL))
                    {
                        using (WWW confLoader = new WWW(newConfURL))
                        {
                            yield return confLoader;
                            if (string.IsNullOrEmpty(confLoader.error))
                            {
                                byte[] confBytes = confLoader.bytes;
                                if (!Directory.Exists(_newConfRootPath))
                                {
                                    Directory.CreateDirectory(_newConfRootPath);
                                }
                                string tempPath = Path.Combine(_newConfRootPath, "temp.dat");
                                QuabeRex.Utils.FileUtil.WriteAllBytes(tempPath, confBytes);
                                QuabeRex.Utils.FileUtil.RenameFile(tempPath, newConfVersion + ".dat");
                            }
                            else
                            {
                                errStr = confLoader.error;
                            }
                        }
                    }
                }
                else
                {
                    errStr = "Invalid version data.\n" + verStr;
                }
            }
            else
            {
                errStr = verLoader.error;
            }
        }
        if (errStr != null)
        {
            _isUpdated = false;
        }
    }

    public bool IsStartPropUnlock(StartPropType curType, int curLv)
    {
        return PropConfig.Current.IsPropUnlock(curType, QuabeRex.Singleton<GameManager>.Instance.User.CurrMaxLevel);
    }

    public void ParseLevels(QuabeRex.Utils.MTJSONObject json)
    {
        Dictionary<string, QuabeRex.Utils.MTJSONObject> dic = json.dict;
        _levelsMap = new Dictionary<int, LevelConfig>();
        _levelIdList = new List<int>();
        List<QuabeRex.Utils.MTJSONObject> levels = dic["levels"].list;
        List<LevelConfig> bonusLevels = new List<LevelConfig>();
        for (int i = 0, count = levels.Count; i < count; i++)
        {
            LevelConfig levelConfig = new LevelConfig(levels[i].dict);
            if (levelConfig.id > 110000)
            {
                if (_sideLevelsMap == null)
                {
                    _sideLevelsMap = new Dictionary<int, LevelConfig>();
                }
                _sideLevelsMap.Add(levelConfig.id, levelConfig);
            }
            else if (levelConfig.id > 100000 && levelConfig.id <= 110000)
            {
                bonusLevels.Add(levelConfig);
            }
            else if (levelConfig.id <= LevelSetConfig.Current.MaxOpenedLevel)
            {
                _levelsMap.Add(levelConfig.id, levelConfig);
                _levelIdList.Add(levelConfig.id);
            }
        }
        bonusLevel = bonusLevels.ToArray();
        _levelIdList.Sort();
    }

	#region _Data/Configs/ConfigState.cs
    public LevelConfig GetLevel(int level)
    {
        if (_levelsMap != null && _levelsMap.ContainsKey(level))
        {
            return _levelsMap[level];
        }
        else if (_sideLevelsMap != null && _sideLevelsMap.ContainsKey(level))
        {
            return _sideLevelsMap[level];
        }
        else if (bonusLevel != null)
        {
            for (int i = bonusLevel.Length - 1; i >= 0; i--)
            {
                if (bonusLevel[i].id == level)
                {
                    return bonusLevel[i];
                }
            }
        }
        return null;
    }

    private LevelConfig[] bonusLevel;
    public LevelConfig[] GetBonusLevelList()
    {
        return bonusLevel;
    }

    public bool debugTutor;
	#endregion

	public  string GetSpineElementResName()
	{
		return "Level/Elements/SpineElements";
	}

	#region ABTest for starting props context menus

	public static BombType GetBombType(AutoStartPropType type)
	{
		switch(type)
		{
		case AutoStartPropType.ColorBomb:
			return BombType.Color;
		case AutoStartPropType.Line_H:
			return BombType.Horizontal;
		case AutoStartPropType.Line_V:
			return BombType.Vertical;
		case AutoStartPropType.Square:
			return BombType.Cross;
		default:
			return BombType.None;
		}
	}

	#endregion
}
