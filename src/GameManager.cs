using System;
using QuabeRex.Utils;
using QuabeRex.Actions;
using QuabeRex;
using LevelEditor;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using QuabeRex.Purchase;

public enum GameResult
{
	Win,
	Lose,
	Quit
}

public enum FacebookConnectAwardStatus
{
    None,
    Waitting,
    Done
}

public class GameManager : QuabeRex.Singleton<GameManager>, QuabeRex.MTCheatListener
{
    public bool viewAllSkins = false;

    // Bundle资源是否成功加载，初始化时置为false，成功加载内置资源或者下载好的资源后置为true。
    private bool _isLaunched = false;
    public delegate void OnLaunchComplete();
    public event OnLaunchComplete LaunchComplete;

    public bool isLaunched
    {
        get { return _isLaunched; }
    }
    private UserModel _user = null;
    public UserModel User
    {
        get { return _user; }
    }

    public bool IsActivityMap()
    {
        if (User == null)
        {
            return false;
        }
        return AreaConfig.IsActivityMap(User.CurrentMap);
    }

    public bool IsTimeLimitedDecorMap()
    {
        if (User == null)
        {
            return false;
        }
        return AreaConfig.IsTimeLimitedDecorMap(User.CurrentMap);
    }

    private GameResult _gameResult = GameResult.Quit;

    /// <summary>
    /// 本次游戏是否是新安装的用户
    /// </summary>
    private bool _newInstallUser = false;
    public bool NewInstallUser
    {
        get { return _newInstallUser; }
    }

    private bool _currUserModelTaskChanged = true;

    // 标记场景切换的入口是什么，用于tracker的上报
    public TrackChangeMapActionType MapChangeActionType;

    /// <summary>
    /// Adjust是游戏的分析统计库
    /// </summary>
    private AdjustHelper _adjustHelper = null;
    public AdjustHelper AdjustHelper
    {
        get { return _adjustHelper; }
    }

    /// <summary>
    /// 初始化AdjustHelper
    /// </summary>
    public void InitAdjustHelper()
    {
        if (_adjustHelper == null)
        {
            _adjustHelper = gameObject.AddComponent<AdjustHelper>();
        }
    }

    void Awake()
    {
        QuabeRex.EventManager.RegisterEvent<UserModel>(UserModel.FRIEND_LIST_CHANGE_EVENT, OnUserFriendListChanged);
        QuabeRex.EventManager.RegisterEvent(UserModel.FACEBOOK_TAG_CHANGED, OnFaceBookTagChanged);
        QuabeRex.EventManager.RegisterEvent(UserModel.ServerOverriderEvent, UpdateCharactorAssetDownloader);

        EventManager.RegisterEvent(NetworkStatus.ConnectivityChange, UpdateDownloadResourceStatus);
        EventManager.RegisterEvent(NetworkStatus.ConnectTypeChange, UpdateDownloadResourceStatus);
        EventManager.RegisterEvent<AssetDownloader.ErrorType, AssetInfo, string>("AssetBundleManager.DownloadMissingAssetFailed", OnAssetDownloadFailed);
        EventManager.RegisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnAssetDownloadComplete);
        EventManager.RegisterEvent<AssetDownloader.ErrorType>("AssetBundleManager.DownloadMissingAssetsFailed", (AssetDownloader.ErrorType error) =>
        {
            UpdateDownloadResourceStatus();
        });
        EventManager.RegisterEvent<string>(FPSHelper.EVENT_RECORD_FINISH, OnFPSEventRecordFinish);

        // 初始化场景管理
        SetSceneTimeStatus(-1);

        // 初始化气泡对应资源路径
        BubbleExtension.RegisterBubbleResoucePath<ImaginationBubble>("Bubbles/" + "ImaginationBubble");
        BubbleExtension.RegisterBubbleResoucePath<SpeechBubble>("Bubbles/" + "SpeechBubble");
        BubbleExtension.RegisterBubbleResoucePath<NoticeBubble>("Bubbles/" + "NoticeBubble");

        GameServerHelper gameServerHelper = gameObject.AddComponent<GameServerHelper>();
        gameServerHelper.signKey = "YOUR_SIGN_KEY";
        gameServerHelper.version = 1;
        gameServerHelper.urlCommon = "https://hop-api.gameservice.example";
        gameServerHelper.urlTestCommon = "https://hop-test.gameservice.example";
        gameServerHelper.urlGeneral = "https://g-api.gameservice.example";
     
        InitAdjustHelper();

        FacebookHelper fHelper = gameObject.AddComponent<FacebookHelper>();
        fHelper.active = true;
        fHelper.appId = "YOUR_FACEBOOK_APP_ID";
        fHelper.nameSpaceName = "matchingtonmansion";
        fHelper.appUrlLink = "https://applink.gameservice.example/app";

        fHelper.localCachePicMaxCount = 20;
        fHelper.picTempMaxCount = 25;
        fHelper.picMaxDownloadCount = 15;

        
    }

    void OnUserFriendListChanged(UserModel usermodel)
    {
        if (usermodel != null && usermodel == _user)
        {
            UpdateMapResouceAssetsDownloaderByFriends();
        }
    }

    void OnFaceBookTagChanged()
    {
        UpdateMapResouceAssetsDownloaderByFriends();
    }

    private void OnPurchaseFinished(string iapId, MTPurchaseResult result, string message)
    {
        if (string.IsNullOrEmpty(iapId))
        {
            return;
        }

        if (result == MTPurchaseResult.Cancel || result == MTPurchaseResult.Failed)
        {
            IAPItem item = IAPConfig.Current.GetIAPItemByID(iapId);
            Tracker.Instance.TrackPayFailed(MTPurchaseManager.Instance.PurchaseSourceVia(iapId), iapId, item.iapKey, result, message);
        }
    }

    private void OnPurchaseInitEvent(MTPurchaseInitEvent e, string message)
    {
        Tracker.Instance.TrackPurchaseInitEvent(e.ToString(), message);
    }

    private void OnPurchasePurchaseEvent(MTPurchasePurchaseEvent e, string iapId, string message)
    {
        Tracker.Instance.TrackPurchasePurchaseEvent(e.ToString(), iapId, message);
    }

    private void OnPurchaseBillingItemAdd(PurchaseBillingItem item)
    {
        Tracker.Instance.TrackPayCheck(item, "0", 0);
    }

    private void OnPurchaseBillingItemCheckStart(PurchaseBillingItem item)
    {
        Tracker.Instance.TrackPayCheck(item, "1", 0);
    }

    private void OnPurchaseBillingItemCheckEnd(PurchaseBillingItem item, int result)
    {
        Tracker.Instance.TrackPayCheck(item, "2", result);
    }

    private void OnPurchaseResultEvent(PurchaseResult result)
    {
        if (result.code == 0 && !string.IsNullOrEmpty(result.iapKey))
        {
            int priceCents;
            string currency = "USD";

            MTPurchaseManager.Instance.PriceCentsAndCurrencyOfItem(result.iapKey, out priceCents, out currency);

            FacebookHelper.Instance.TrackPay(priceCents / 100.0f, currency);

            if (User != null)
            {
                User.userPaid();
                User.userPaid1();
            }
        }
    }

    public void Launch()
    {
        if (_isLaunched)
        {
            return;
        }
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.LoadAB);
        QuabeRex.Singleton<AssetBundleManager>.Instance.Init("d", GameConfig.CurrABPolicy(), GameConfig.ServerAssetsUrl, null, delegate(int value)
        {
            if (value != 0)
            {
                MTDebug.LogError("[GameManager]Launch: AssetBundleManager.Init Failed! code = " + value);
            }
            else
            {
                QuabeRex.Singleton<AssetBundleManager>.Instance.maxAssetDownloaders = 1;
                LoadConfigs();
            }
        });
    }

    private void LoadConfigs()
    {
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.LoadConfig);

        GameConfig config = QuabeRex.Singleton<GameConfig>.Instance;
        Tracker.Instance.confVersion = config.confVersion;

        config.LoadComplete += new GameConfig.OnLoadComplete(OnConfigsLoaded);
        config.Load();
    }

    void OnConfigsLoaded()
    {
        QuabeRex.Singleton<GameConfig>.Instance.LoadComplete -= new GameConfig.OnLoadComplete(OnConfigsLoaded);
        if (Application.isPlaying)
        {
            StartCoroutine(InitGame());
        }
    }

    IEnumerator InitGame()
    {
        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitGame);

        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitSoundManager);
        SoundManager.InitInstance();
        yield return null;

        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitPathHolder);
        QuabeRex.Singleton<PathHolder>.Instance.Init();
        yield return null;

        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitCheat);
        InitCheat();
        yield return null;

        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitUser);
        InitUser();
        yield return null;

        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitTutorManager);
        TutorManager.Instance.Init();
        yield return null;

        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitPurchaseSystem);
        InitPurchaseSystem();
        yield return null;

        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitBanCheck);
        InitBanChecker();
        yield return null;


        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitUpdateABAssetsOrder);
        UpdateABResouceAssetsOrder();
        yield return null;

        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitTimeManager);
        TimeManager.Instance.Init();
        yield return null;

        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitActivityManager);
        ActivityManager.Instance.OnGameInited();
        yield return null;

        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitSocial);
        UnitySocial.Instance.Init();
        yield return null;


        Tracker.Instance.TrackGameLaunchStep(GameLaunchStep.InitPromotionManager);
        PromotionManager.Instance.Init();
        yield return null;


        _isLaunched = true;
        if (LaunchComplete != null)
        {
            LaunchComplete();
        }
        UpdateDownloadResourceStatus();
    }  

    public void OnUserDataUpdated()
    {
        SaveData();
    }

    private void InitPurchaseSystem()
    {
        PurchaseBillingHelper purchaseBillingHelper = gameObject.AddComponent<PurchaseBillingHelper>();
        purchaseBillingHelper.appId = "YOUR_BILLING_APP_ID";
        purchaseBillingHelper.signKey = "YOUR_SIGN_KEY";
        purchaseBillingHelper.baseUrl = "https://b-api.gameservice.example/api";

        EventManager.RegisterEvent<PurchaseBillingItem>(MTPurchaseBillingHelper.PurchaseBillingItem_AddEvent, OnPurchaseBillingItemAdd);
        EventManager.RegisterEvent<PurchaseBillingItem>(MTPurchaseBillingHelper.PurchaseBillingItem_CheckStartEvent, OnPurchaseBillingItemCheckStart);
        EventManager.RegisterEvent<PurchaseBillingItem, int>(MTPurchaseBillingHelper.PurchaseBillingItem_CheckEndEvent, OnPurchaseBillingItemCheckEnd);
        EventManager.RegisterEvent<PurchaseResult>(MTPurchaseBillingHelper.PurchaseResultEvent, OnPurchaseResultEvent);
        EventManager.RegisterEvent<MTPurchaseInitEvent, string>(MTPurchaseManager.InitEvent, OnPurchaseInitEvent);
        EventManager.RegisterEvent<MTPurchasePurchaseEvent, string, string>(MTPurchaseManager.PurchaseEvent, OnPurchasePurchaseEvent);

        MTPurchaseManager purchaseManager = gameObject.AddComponent<MTPurchaseManager>();
        purchaseManager.waitServerCheckTimeLength = 30;
        purchaseManager.debugInfo = true;

        MTIPurchasePlatformInfo platformInfo = new MTIPurchasePlatformInfo();
        platformInfo.version = 0;
        IAPConfig config = IAPConfig.Current;
        foreach (IAPItem item in config.items)
        {
            if (item.isFree)
            {
                continue;
            }
            platformInfo.items.Add(item.iapID, new MTIPurchasePlatformItem(item.iapID, item.defaultPrice, (MTIPurchasePlatformItemType)item.type));
        }

        List<SRIAP> listIAP = SrDataConfig.Instance.GetIapList();
        foreach (SRIAP v in listIAP)
        {
            if (v.isFree)
            {
                continue;
            }
            platformInfo.items.Add(v.iapID, new MTIPurchasePlatformItem(v.iapID, v.defaultPrice, (MTIPurchasePlatformItemType)v.type));
        }
        purchaseManager.Init(platformInfo);

        EventManager.RegisterEvent<string, MTPurchaseResult, string>(MTPurchaseManager.PurchaseFinished, OnPurchaseFinished);
    }

    private const string mtcryKey = "YOUR_SAVE_DATA_KEY";

    void InitUser()
    {
        byte[] userDBData = FileUtil.SafeReadAllBytes(Application.persistentDataPath + "/user.db");
        if (userDBData != null && userDBData.Length > 0)
        {
            string decryptJsonStr = MTXxtea.MTXXTea.DecryptToString(userDBData, mtcryKey);
            MTJSONObject objc = StringUtil.DeserializeFromStringToMTJson(decryptJsonStr);
            if (objc == null)
            {
                AlertInfo alertinfo = new AlertInfo();
                alertinfo.content = LangConfig.Current.GetLangByKey("common.userDataException");
                PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_UserDataException, alertinfo, AlertType.OK);
            }
            _user = UserModel.Create(true, objc, UserDataDeserializeType.Local);
           
        }
        else
        {
            // 本机没有维度的数据存档
            _newInstallUser = true;
            _user = UserModel.Create(true, null, UserDataDeserializeType.Local);

            // 上报安装跟踪,第一次游戏的时候发送
            Tracker.Instance.TrackInstall();
            Tracker.Instance.TrackDeviceInfo();

            // reset ad related data
            _user.videoAdsModel.InitUnlockLimit();
            _user.videoAdsModel.RandomAdsConfigIndex();
            _user.videoAdsModel.Reset();
        }
        Tracker.Instance.TrackDebugASTC();
        Tracker.Instance.CheckTrackChangeId();

        _user.OnUserLogin(true);
        FacebookHelper.Instance.InitUserInfo();
        if (!FacebookHelper.Instance.IsLoggedIn)
        {
            GameServerHelper.Instance.GetFriendList(false);
            int fbFriendCount = _user.GetFBFriendCount();
            Tracker.Instance.FriendsCount(fbFriendCount, QuabeRex.Singleton<GameManager>.Instance.User.GetFriendCount() - fbFriendCount);
        }
    }

    public bool IsBan()
    {
        return _banChecker && _banChecker.IsBan();
    }

    void InitBanChecker()
    {
        // 因为国家漫威说明的问题，不需要屏蔽某些国家的数据了。
    }

    private QuabeRex.BanChecker _banChecker;

    public FacebookConnectAwardStatus connectFacebookAwardStatus;

    private LevelStatus _currLevelStatus = null;
    public int currLevel
    {
        get
        {
            if (_currLevelStatus == null)
                return -1;

            return _currLevelStatus.Level;
        }
    }

    public LevelStatus CurrLevelStatus
    {
        get
        {
            return _currLevelStatus;
        }
        set
        {
            _currLevelStatus = value;
        }
    }

    public GameResult GameResult
    {
        get
        {
            return _gameResult;
        }
        set
        {
            if (_gameResult == value)
            {

                ++_gameResultCount;
            }
            else
            {
                _gameResult = value;

                _gameResultCount = 0;
            }
        }
    }

    /// <summary>
    /// 游戏结果计数的方法稍微改进，记录连续胜利或失败的计数，
    /// 如果当前游戏结果由 胜到败 或 败到胜 则计数 归0
    /// </summary>
    private ulong _gameResultCount = 0;
    public ulong GameResultCount
    {
        get
        {
            return _gameResultCount;
        }
    }

    // 进入地图的次数
    public ulong intoMapCount = 0;

	// 是否允许在运营商网络情况下下载资源,true表示允许，否则不允许
	private bool _canDownloadAtCarrierData = false;
	public bool CanDownloadAtCarrierData
	{
        get
        {
            return _canDownloadAtCarrierData;
        }
        set
        {
            _canDownloadAtCarrierData = value;
            UpdateDownloadResourceStatus();
        }
	}

    public void OnAssetDownloadFailed(AssetDownloader.ErrorType error, AssetInfo info, string errorMessage)
    {
        Tracker.Instance.TrackADDownloadResult((int)(error), info, errorMessage);
    }

    public void OnAssetDownloadComplete(AssetInfo info)
    {
        Tracker.Instance.TrackADDownloadResult(0, info, null);
        UpdateDownloadResourceStatus();
    }

    public void MarkUpdateMapResouceAssetsDownloaderByCurrUser()
    {
        _currUserModelTaskChanged = true;
    }

	public void UpdateABResouceAssetsOrder()
	{
        // 首先降低全部关卡资源下载的优先级
        AreaConfig areaconf = AreaConfig.Current;
        for (int i = areaconf.items.Count - 1; i > -1; --i)
        {
            areaconf.items[i].SetMissingAssetsHighestPriority();
        }

        // 对所配置的默认下载资源设置优先级
        for (int i = 0; i < GameConfig.AUTO_DOWNLOAD_AB.Length; i++)
        {
            GameConfig.AUTO_DOWNLOAD_AB[i] = GameConfig.AUTO_DOWNLOAD_AB[i].ToLower();
            if (!QuabeRex.Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, GameConfig.AUTO_DOWNLOAD_AB[i]))
            {
                continue;
            }
            QuabeRex.Singleton<AssetBundleManager>.Instance.SetMissingAssetsHighestPriority(true, GameConfig.AUTO_DOWNLOAD_AB[i]);
            QuabeRex.Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, GameConfig.AUTO_DOWNLOAD_AB[i]);
        }

        foreach (KeyValuePair<string, string[]> areaNames in RoomAbInfo.AB_ALL_NESSARY_NAMES)
        {
            AreaItem ai = AreaConfig.Current.mapEntrance[areaNames.Key];
            if (!ai.IsActive(this.User))continue;
            for (int i = 0; i < areaNames.Value.Length; i++)
            {
                areaNames.Value[i] = areaNames.Value[i].ToLower();
                if (!QuabeRex.Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, areaNames.Value[i]))
                {
                    continue;
                }
                QuabeRex.Singleton<AssetBundleManager>.Instance.SetMissingAssetsHighestPriority(true, areaNames.Value[i]);
                QuabeRex.Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, areaNames.Value[i]);
            }
        }

        if (BirdLoginController.Instance.GetUserModel().purchaseGift &&
            QuabeRex.Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, "valentinesale.ab"))
        {
            QuabeRex.Singleton<AssetBundleManager>.Instance.SetMissingAssetsHighestPriority(true, "valentinesale.ab");
            QuabeRex.Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, "valentinesale.ab");
        }
        
        UpdateCharactorAssetDownloader();

        for (int i = 0; i < RoomAbInfo.AB_SMALL_NECESSARY_NAMES.Length; i++)
        {
            RoomAbInfo.AB_SMALL_NECESSARY_NAMES[i] = RoomAbInfo.AB_SMALL_NECESSARY_NAMES[i].ToLower();
            if (!QuabeRex.Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, RoomAbInfo.AB_SMALL_NECESSARY_NAMES[i]))
            {
                continue;
            }
            QuabeRex.Singleton<AssetBundleManager>.Instance.SetMissingAssetsHighestPriority(true, RoomAbInfo.AB_SMALL_NECESSARY_NAMES[i]);
            QuabeRex.Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, RoomAbInfo.AB_SMALL_NECESSARY_NAMES[i]);
        }
	}

    /// <summary>
    /// 设置已解锁的角色资源最优优先级
    /// </summary>
    public void UpdateCharactorAssetDownloader()
    {
        if (User != null)
        {
            CharacterInfoUserModel characterInfoUserModel = User.GetDataModel<CharacterInfoUserModel>();
            foreach (KeyValuePair<string, CharacterInfoUserModel.CharacterItemModel> kv in characterInfoUserModel.unlockedCharacters)
            {
                string charactorAsset = kv.Key.ToLower();
                string charactorAB = charactorAsset + ".ab";

                if (!QuabeRex.Singleton<AssetBundleManager>.Instance.HasAssetInfo(true, charactorAB))
                    continue;

                if (QuabeRex.Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, charactorAB))
                {
                    QuabeRex.Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, charactorAB);
                }

                if (RoomAbInfo.CHARACTER_MODEL_NAMES.ContainsKey(charactorAsset))
                {
                    string charactorModel = RoomAbInfo.CHARACTER_MODEL_NAMES[charactorAsset];
                    if (QuabeRex.Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, charactorModel))
                    {
                        QuabeRex.Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, charactorModel);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 刷新好友地图资源，视产品需求一般会下载各个好友最大房间的资源 
    /// </summary>
    public void UpdateMapResouceAssetsDownloaderByFriends()
    {
        if (_user == null)
            return;

        // 获取Fb（强关系）好友所在的房间列表
        List<FriendModel> faceBookFriends = _user.GetFriendsByType(FriendActionType.None, FriendType.Facebook);
        if (faceBookFriends == null || faceBookFriends.Count == 0)
            return;

        HashSet<string> fbFriendRooms = new HashSet<string>();
        foreach (FriendModel model in faceBookFriends)
        {
            fbFriendRooms.Add(model.MaxRoom);
        }

        // 设置每个好友的最大房间的下载优先级
        foreach (string maxAreaId in fbFriendRooms)
        {
            UpdateMapResouceAssetsDownloader(maxAreaId, 0);
        }
    }

    /// <summary>
    /// 按照最大房间的Id和优先级来设置下载的优先级
    /// </summary>
    /// <param name="maxAreaId">最大房间Id</param>
    /// <param name="preNum">偏移个数</param>
    public void UpdateMapResouceAssetsDownloader(string maxAreaId, int preNum = 0)
    {
        if (string.IsNullOrEmpty(maxAreaId))
            return;

        // 确保不会出现负偏移
        preNum = Math.Max(0, preNum);

        // 标记是否找到最大房间，是否减计数
        int findMaxArea = -1;

        // 按顺序设置资源优先级
        AreaConfig areaConfig = AreaConfig.Current;
        foreach (AreaItem item in areaConfig.items)
        {
            string areaPath = item.UnlockResourcePath();

            // 下载房间第一层图集
            item.DownLoadMissingAsset();

            // 如果到达最大房间
            if (item.id == maxAreaId)
            {
                findMaxArea = 0;
            }
            else if (findMaxArea >= 0)
            {
                // 找到最大房间后每个房间加1计数
                findMaxArea++;
            }

            // 如果达到偏移个数，就跳出
            if (preNum == findMaxArea)
                break;
        }
    }

    /// <summary>
    /// 按照玩家最大的房间，下载玩家到最大房间前
    /// </summary>
    /// <param name="user">玩家</param>
    /// <param name="preNum">偏移的个数</param>
    public void UpdateMapResouceAssetsDownloader(UserModel user, int preNum = 0)
    {
        if (user == null)
            return;

        // 确保不会出现负偏移
        preNum = Math.Max(0, preNum);

        // 标记是否找到最大房间，是否减计数
        int findMaxArea = -1;

        AreaConfig areaConfig = AreaConfig.Current;
        foreach (AreaItem item in areaConfig.items)
        {
            string areaPath = item.UnlockResourcePath();

            // 下载房间第一层图集
            item.DownLoadMissingAsset();

            // 如果到达第一个未开启的房间
            if (findMaxArea < 0 && !item.IsActive(user))
            {
                findMaxArea = 0;
            }
            else if (findMaxArea >= 0)
            {
                // 找到之后每个房间加1计数
                findMaxArea++;
            }

            // 如果达到偏移个数，就跳出
            if (preNum == findMaxArea)
                break;
        }
    }

    private bool _hasDownloadNecessaryAssetBundle = false;
    /// <summary>
    /// 游戏启动的关键资源Change回调，这个会调用UpdateDownloadResourceStatus函数
    /// </summary>
    public bool HasDownloadNecessaryAssetBundle
    {
        set 
        {
            _hasDownloadNecessaryAssetBundle = value; 
            UpdateDownloadResourceStatus();
        }
        get
        {
            return _hasDownloadNecessaryAssetBundle;
        }
    }

    public bool IsLowDiskSpace()
    {
        long freeSpace = NativeUtil.GetFreeDiskSpace();
        long missingSpace = QuabeRex.Singleton<AssetBundleManager>.Instance.GetMissingAssetsBytesTotal();
        return freeSpace < 10000000 + missingSpace;
    }

    private float _lastUpdateDownloadResourceStatusTime;
    void UpdateDownloadResourceStatus()
    {
        if (!_isLaunched)
            return;

        _lastUpdateDownloadResourceStatusTime = Time.time;

        bool needStopDownloader = true;

        bool isDownloading = QuabeRex.Singleton<AssetBundleManager>.Instance.isDownloadingMissingAssets;

        if (!HasDownloadNecessaryAssetBundle)
        {// 当前游戏的必须资源没有全部下载好，需要启动下载器
            needStopDownloader = false;
        }
        else if (QuabeRex.Singleton<NetworkStatus>.Instance.IsConnectivity)
        {// 网络连接可用
            NetworkStatusConnectType connectType = QuabeRex.Singleton<NetworkStatus>.Instance.ConnectType;
            if (connectType == NetworkStatusConnectType.Wifi)
            {// wifi状态下就启动资源下载器
                needStopDownloader = false;
            }
            else
            {
                if (CanDownloadAtCarrierData)
                {// 网络是移动运营商网络，但是游戏中又强制要求下载资源
                    needStopDownloader = false;
                }
            }
        }

        if(!needStopDownloader)
        {//如果设备磁盘空间不足，停止下载资源
            if(IsLowDiskSpace())
            {
				needStopDownloader = true;
            }
        }

        // 符合下载器的状态需求，就停止个启动
        if (needStopDownloader == isDownloading)
        {
            if (needStopDownloader)
            {
                QuabeRex.Singleton<AssetBundleManager>.Instance.StopDownloadMissingAssets(false);
            }
            else
            {
                QuabeRex.Singleton<AssetBundleManager>.Instance.StartDownloadMissingAssets(true);
            }
        }

        EventManager.ExecuteEvent(ResourceDownloadStatusChange);
    }

    // 当前下载资源的状态发生了变化, 状态参数可以通过类型的isDownloading来获取
    public static string ResourceDownloadStatusChange = "GameManagerResourceDownloadStatusChange";

    /// <summary>
    /// 记录FPS计数，并发送上报
    /// </summary>
    /// <param name="eventType">time2load或者gameplay</param>
    public void OnFPSEventRecordFinish(string eventType)
    {
        FPSHelper fpspHelper = FPSHelper.Instance;
        Tracker.Instance.TrackFPS(eventType, fpspHelper.EventAverageFPS(), fpspHelper.EventWarnFPSCount, fpspHelper.EventErrorFPSCount, fpspHelper.EventTimeCount);
    }

    //---------------------- 场景的切换管理 ---------------------
    private SceneType _lastSceneType = SceneType.LauncherScene;
    private SceneType _currSceneType = SceneType.LauncherScene;
    public SceneType CurrSceneType
    {
        get
        {
            return _currSceneType;
        }
        private set
        {
            _lastSceneType = _currSceneType;
            _currSceneType = value;
        }
    }

    public SceneType LastSceneType
    {
        get
        {
            return _lastSceneType;
        }
    }

    /// <summary>
    /// 当前是否进入了加载场景（房间加场景、或者加载场景往新场景切等）
    /// </summary>
    private bool _hasLoadingScene = false;
    public bool HasLoadingScene
    {
        get
        {
            return _hasLoadingScene;
        }
    }

    /// <summary>
    /// 当前场景的停留时间，使用utc时间戳做的记录（毫秒），这个时间是相对于电量和流量的耗费时间
    /// </summary>
    private long _currSceneTimeStart = 0;
    private long _currSceneTimeCount = 0;
    public long CurrSceneTimeCount
    {
        get
        {
            if (_currSceneTimeStart > 0)
            {
                SetSceneTimeStatus(1);
            }
            return _currSceneTimeCount;
        }
    }

    // 是否编码本地保存的数据存档字段，如果需要编辑本地存档就置为false
    bool isEncry = true;

    // 切场景时缓存的对象
    private Dictionary<string, GameObject> _cashObject = new Dictionary<string, GameObject>();
    public GameObject GetCashObject(string key)
    {
        GameObject go;
        if (_cashObject.TryGetValue(key, out go))
        {
            go.SetActive(true);
            _cashObject.Remove(key);
        }
        return go;
    }

    public bool AddCashObject(string key, GameObject value)
    {
        if (_cashObject.ContainsKey(key))
            return false;

        _cashObject.Add(key, value);
        value.transform.SetParent(transform, true);
        value.SetActive(false);
        return true;
    }

    public void SetSceneTimeStatus(int value)
    {
        long nowTimeStamp = QuabeRex.Utils.TimeUtil.GetUTCTimestamp(true);
        if (value < 0)
        { // 重置
            _currSceneTimeCount = 0;
            _currSceneTimeStart = nowTimeStamp;
        }
        else if (value == 0)
        { // 暂停
            // 统计从时刻记录开始到此处暂停所经过的时长
            if (_currSceneTimeStart > 0)
            {
                _currSceneTimeCount += nowTimeStamp - _currSceneTimeStart;
            }
            // 在此计数上做上暂停标记，避免下次重续继续累加
            _currSceneTimeStart = 0;
        }
        else
        { // 继续
            // 统计从时刻记录开始到继续运行所经过的时长
            if (_currSceneTimeStart > 0)
            {
                _currSceneTimeCount += nowTimeStamp - _currSceneTimeStart;
            }
            // 打上继续标记记录当前的时刻，以便下次的暂停使用
            _currSceneTimeStart = nowTimeStamp;
        }
    }

    public void OnLoadingSceneFinish()
    {
        _hasLoadingScene = false;
    }

    public void GotoLevelEditorScene(int level = 0)
    {
        // 记录从资源编辑器进入功能编辑器的主题资源是什么
        MapChangeActionType = TrackChangeMapActionType.LevelEditor;

        ExitScene();
        TutorManager.Instance.active = true;
        LevelEditor.LevelEditorController.editLevel = level;
        ChangeScene(SceneType.LevelEditorScene, true);
    }

    public void TestLevelSeed(int level, int seed, QuabeRex.Utils.MTJSONObject levelData)
    {
        LevelEditor.LevelEditorController.testLevelConf = new LevelConfig(levelData.dict);
        LevelEditor.LevelEditorController.testLevelSeed = seed;

        TutorManager.Instance.active = false;
        GamePlayTracker.Instance.active = false;

        GotoLevelScene(level);

        ActivityManager.Instance.OnLevelStart(QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus);
    }

    public void GotoMapScene(TrackChangeMapActionType actionType = TrackChangeMapActionType.Invalid)
    {
        // 记录从哪个来源进入主题资源
        if (actionType != TrackChangeMapActionType.Invalid)
            MapChangeActionType = actionType;

        if (IsBan())
        {
            Tracker.Instance.Track("ban", UnityEngine.Application.systemLanguage.ToString(), _banChecker.CurrCountryCode);
            return;
        }

        // 如果是来自关卡编辑器的测试关卡，那么还是回到关卡编辑器
        if (LevelEditor.LevelEditorController.testLevelConf != null)
        {

            GotoLevelEditorScene();
            return;
        }

        ExitScene();

        QuabeRex.Singleton<GameConfig>.Instance.CheckUpdate();

        intoMapCount++;

        // 隐藏启动界面，并且销毁启动场景
        if (isLauncherScene())
        {
            // 加载地图场景
            CurrSceneType = SceneType.MapScene;
            SoundManager.Instance.OnSceneSwitched(SceneType.MapScene);
            LoadLevelBefore();
            HopEnvController.Current.InitScene(true);

            // 透明到背景相机
            Camera.main.gameObject.SetActive(false);

            // 关闭启动场景
            StartCoroutine(OnUnloadSceneAsync(SceneManager.UnloadSceneAsync(SceneType.LauncherScene.ToString())));

            // 激活TA
            DeepLink.Instance.Activate();
        }
        else
        {
            ChangeScene(SceneType.MapScene, true);
        }
    }
    System.Collections.IEnumerator OnUnloadSceneAsync(AsyncOperation async)
    {
        while (!async.isDone)
        {
            yield return null;
        }
        Resources.UnloadUnusedAssets();
    }

    public void GotoLauncherScene()
    {
        // 记录从哪个位置回到了启动场景，用于Tracker的记录
        MapChangeActionType = TrackChangeMapActionType.Login;

        ExitScene();
        ChangeScene(SceneType.LauncherScene, false);
    }

    public LevelStatus GetLevelStatus(int level)
    {
        LevelStatus levelStatus = null;

        // 测试数据，优先取进入的关卡的配置项
        if (LevelEditor.LevelEditorController.testLevelConf == null)
        {
            // 优先取当前玩家关卡状态
            if (level == User.LevelStatus.Level)
            {
                levelStatus = User.LevelStatus;
            } // 然后验证是不是Bonus关卡状态
            else if (level == BonusDataManager.Instance.BonusLevelStatus.Level)
            {
                levelStatus = BonusDataManager.Instance.BonusLevelStatus;
            } // 请求活动的关卡状态信息
            else
            {
                levelStatus = QuabeRex.Singleton<ActivityManager>.Instance.GetLevelStatus(level);
            }
        }

        // 如果上面的搜索不到，就自己创建一个
        if (levelStatus == null)
        {
            levelStatus = new LevelStatus(User, level, LevelGroupType.Other);
        }

        return levelStatus;
    }

    public void GotoLevelScene(int level)
    {
        MapChangeActionType = TrackChangeMapActionType.Level;

        ExitScene();
        GameServerHelper.Instance.GetAdsInfo();

        _currLevelStatus = GetLevelStatus(level);        

        ChangeScene(SceneType.LevelScene, true);
    }

    public bool isLauncherScene()
    {
        return CurrSceneType == SceneType.LauncherScene;
    }

    public bool isLevelScene()
    {
        return CurrSceneType == SceneType.LevelScene;
    }

    public bool isLevelEditorScene()
    {
        return CurrSceneType == SceneType.LevelEditorScene;
    }

    public bool isMapScene()
    {
        return CurrSceneType == SceneType.MapScene;
    }

    public bool IsMainMapScene()
    {
        return isMapScene() && User != null && User.IsInNormalMap();
    }

    public bool IsActiveMapScene()
    {
        return !_hasLoadingScene && CurrSceneType == SceneType.MapScene;
    }

    public bool IsActiveMainMapScene()
    {
        return IsActiveMapScene() && IsMainMapScene();
    }

    void ExitScene()
    {
        FPSHelper.Instance.EndEventRecord();

        if (isLevelScene())
        {
            TutorManager.UnRegist("level");
            _currLevelStatus.IsLastPass = _currLevelStatus.IsPass;
            if (_currLevelStatus.IsPass)
            {
                int nextLevel = -1;
                // 玩家的游戏进度到这里才会发生变化。下一关是极速模式或者Bonus关卡，在进入游戏之前就会判断，下一关就不需要Reset了
                if (_currLevelStatus == User.LevelStatus)
                {
                    nextLevel = _currLevelStatus.Level + 1;
                }
                else if (_currLevelStatus == BonusDataManager.Instance.BonusLevelStatus)
                {
                    nextLevel = BonusDataManager.Instance.GetBonusLevel();
                }
                else
                {
                    nextLevel = QuabeRex.Singleton<ActivityManager>.Instance.GetNextLevelId(_currLevelStatus.type);
                }

                _currLevelStatus.Reset(nextLevel);
            }

            _currLevelStatus = null;
        }
        else if (isMapScene())
        {
            TutorManager.UnRegist("map");
        }

		OrderActionManager.ClearActions();
    }

    void ChangeScene(SceneType type, bool loading)
    {
        CurrSceneType = type;
        if (loading)
        {
            _hasLoadingScene = true;
            FPSHelper.Instance.StartEventRecord(SceneType.LoadingScene.ToString());

            LoadingAnimBase.LoadingAnimType animType = LoadingAnimBase.LoadingAnimType.LoadingAnim;
            if (User != null && User.CurrentMap == MapType.Halloween)
            {
                animType = LoadingAnimBase.LoadingAnimType.HalloweenAnim;
            }

            LoadingTips.Instance.Show(true, ChangeSceneLoadingShowFinished, animType);
        }
        else
        {
            LoadLevelBefore();
            SceneManager.LoadScene(type.ToString());
        }
    }

    void ChangeSceneLoadingShowFinished()
    {
        LoadLevelBefore();
        if (IsCheat && LastSceneType == SceneType.LevelScene && CurrSceneType == SceneType.LevelEditorScene)
        {
            QuabeRex.Singleton<MTActionManager>.Instance.RemoveAllActions();
        }
        SceneManager.LoadScene(SceneType.LoadingScene.ToString());
    }

    void LoadLevelBefore()
    {
        if (LastSceneType == SceneType.MapScene)
        {
            foreach (KeyValuePair<string, MapArea> item in MapManager.Current.mapArea)
            {
                item.Value.CashGameObject();
            }
        }

        SetSceneTimeStatus(-1);
        SaveData();

        PopupPanelManager.Current.Reset();
        UIManager.Instance.ResetUIHierarchy();
        UserInfo.Current.Reset();
    }

    void Update()
    {
        if (!_isLaunched)
            return;

        if (_adjustHelper != null)
        {
            _adjustHelper.Login(User.InstallTime);
        }

        if (_currUserModelTaskChanged && _user != null)
        {
            _currUserModelTaskChanged = false;
            UpdateMapResouceAssetsDownloader(_user, 1);
        }

        if (_user != null)
        {
            if (_userDataSyncIsDirty)
            {
                if (GameServerHelper.Instance.SyncCurrUserData())
                    _userDataSyncIsDirty = false;
            }

            _user.EnergyStatus.RecoverLife(false);

            if (QuabeRex.Utils.TimeUtil.IsDayEnd(DateTime.Now))
            {
                _user.OnUserLogout(true);
            }
        }


        if (!HasDownloadNecessaryAssetBundle && !QuabeRex.Singleton<AssetBundleManager>.Instance.isDownloadingMissingAssets)
        {
            if (Time.time - _lastUpdateDownloadResourceStatusTime > 5)
            {// 5s未重置状态，将状态刷新
                UpdateDownloadResourceStatus();
            }
        }

        if (LockShowNoticeBoxFrameCount > 0) { LockShowNoticeBoxFrameCount--; }
        if (_lockShowNoticeBoxTimeLength > 0)
        {
            _lockShowNoticeBoxTimeLength -= Time.deltaTime;
            if (_lockShowNoticeBoxTimeLength <= 0)
            {
                // 延迟几帧再显示提示框，避免交叉动作的发生
                _lockShowNoticeBoxTimeLength = -1;
                LockShowNoticeBoxFrameCount = Math.Max(LockShowNoticeBoxFrameCount, 3);
            }
        }

        if (CanShowNoticeBox() && TutorialManager.Current.Tutorial == null)
        {
            OrderActionManager.ExecuteActions();
        }
    }

    // 有数据变化时调用标记，用来迅速同步服务器的数据
    private bool _userDataSyncIsDirty = false;
    public void MarkUserDataSyncIsDirty()
    {
        _userDataSyncIsDirty = true;

        _user.SyncIsDirty = true;
    }

    public void MarkSyncUserData()
    {
        _userDataSyncIsDirty = true;
    }

    public void SaveData()
    {
        if (_user == null || CheatPanel.saveUserData == false)
            return;

        string userFilePath = Application.persistentDataPath + "/user.db";
        string str = _user.SerializeToJson(UserDataSerializeType.Local).ToString();

        if (isEncry == true)
        {
            byte[] data = MTXxtea.MTXXTea.Encrypt(str, mtcryKey);
            FileUtil.SafeWriteAllBytes(userFilePath, data);
        }
        else
        {
            FileUtil.SafeWriteAllText(userFilePath, str);
        }
    }

    private void OnApplicationPause(bool pause)
    {
        QuabeRex.EventManager.ExecuteEvent(EVENT_APP_PAUSE, pause);

        if (pause)
        {
            MarkSyncUserData();
            SetSceneTimeStatus(0);
            if (HopEnvController.Current != null)
            {
                HopEnvController.Current.SetMapTimeStatus(0);
            }
            if (_user != null)
            {
                _user.OnUserLogout(false);
            }
            SaveData();
        }
        else
        {
            SetSceneTimeStatus(1);
            if (HopEnvController.Current != null)
            {
                HopEnvController.Current.SetMapTimeStatus(1);
            }
            if (_user != null)
            {
                _user.OnUserLogin(false);
            }
        }
    }

    private void OnApplicationQuit()
    {
        QuabeRex.EventManager.ExecuteEvent(EVENT_APP_WILL_QUIT);

        if (_user != null)
        {
            _user.OnUserLogout(false);
        }
        SaveData();
    }

    public static string EVENT_APP_PAUSE = "GameManager.EVENT_APP_PAUSE";
    public static string EVENT_APP_WILL_QUIT = "GameManager.EVENT_APP_WILL_QUIT";

    public bool IsCheat
    {
        get
        {
            return QuabeRex.MTCheat.Instance != null && QuabeRex.MTCheat.Instance.Authorized;
        }
    }

    private void InitCheat()
    {
        QuabeRex.MTCheat cheat = gameObject.AddComponent<QuabeRex.MTCheat>();
        cheat.baseUrl = "http://ct.gameservice.example/cheat";
        cheat.appId = "YOUR_CHEAT_APP_ID";
        cheat.UserId = Tracker.Instance.TrackId.id;
        cheat.TryLocalGetAuth();
        cheat.AddListener(this);
        Cheat.Current.UpdateActive();
    }

    // 相关监听的处理函数

    #region = Cheat ==========

    // 处理cheat模块中是否获取了认证
    void MTCheatListener.OnAuthorChanged(bool beforeAuthorized, bool newAuthorized)
    {
        Cheat.Current.UpdateActive();
        if (newAuthorized != beforeAuthorized)
        {
            // 一旦认证发生改变将弹出警告，然后玩家就会退出游戏
            if(newAuthorized)
            {// 跟踪开启cheat的情况
                Tracker.Instance.TrackCheatOpen();
            }
            GameConfig.useCheatServer = true;
            QuitGameWithAlert(PopupPanelType.Alert_CheatAuthChanged, "Cheat Changed!");
        }
    }

    #endregion

    // 玩家通过公告栏选择前往Apps Store
    public void GotoStore()
    {
#if UNITY_IOS
        Application.OpenURL(string.Format("https://itunes.apple.com/app/id{0}", GameConfig.AppId));
#elif UNITY_ANDROID
        Application.OpenURL(string.Format("market://details?id={0}", Application.identifier));
#endif
    }

	public void ReloadingMapSceneWithAlert()
	{
        PopupPanelManager.Current.ShowAreaResourcesReadyBox();
	}

	public void QuitGameWithAlert(PopupPanelType type, string info)
	{
        AlertInfo alertInfo = new AlertInfo();
		alertInfo.content = info;
        alertInfo.escapeEvent = alertInfo.onCancel = alertInfo.onClose = alertInfo.onEnsure = QuitGame;
		PopupPanelManager.Current.ShowAlert(type, alertInfo, AlertType.Close);
	}

	private static bool _gameIsActive = true;
	public static bool GameIsActive { get { return GameManager._gameIsActive; } }
	public static void QuitGame()
	{
        _gameIsActive = false;
		EventManager.ExecuteEvent("Application_Will_Quit");
		Application.Quit();
	}

    int _defultResultionW = -1;
    int _defultResultionH = -1;
    public int DefultResultionW
    {
        get 
        {
            return _defultResultionW;
        }
    }
    public int DefultResultionH
    {
        get 
        {
            return _defultResultionH;
        }
    }
    bool _currIsDefultResultion = true;
    public void ChangeResolution()
    {
        if (_defultResultionW == -1)
        {
            _defultResultionW = Screen.currentResolution.width;
            _defultResultionH = Screen.currentResolution.height;
        }
     
        if ( _currIsDefultResultion)
        {
           
            int screenWidth = Screen.currentResolution.width;
            int screenHigth = Screen.currentResolution.height;

            int targetWidth = 1728;
            int targetHigth = 972;


            float target = (float)targetWidth / (float)targetHigth;
            float now = (float)screenWidth / (float)screenHigth;
            if (target < now)
            {
                targetWidth = Mathf.FloorToInt(targetHigth * now);
            }
            else if (target > now)
            {
                targetHigth = Mathf.FloorToInt(targetWidth / now);
            }


            float scale = (float)targetWidth / (float)screenWidth;
            if (scale < 1)
            {
                Screen.SetResolution(targetWidth, targetHigth, true);
                _currIsDefultResultion = false;
            }
            
        }
        else
        {
            Screen.SetResolution(_defultResultionW, _defultResultionH, true);
            _currIsDefultResultion = true;
        }
      
    }

    public bool ShowVersionLow()
    {
        if (_showVersionLowCount != 0 || !CanShowNoticeBox()) 
            return false;

        _showVersionLowCount += 1;
        AlertInfo alertinfo = new AlertInfo();
        alertinfo.content = LangConfig.Current.GetLangByKey("notice.sync.disable");
        alertinfo.escapeEvent = alertinfo.onCancel = alertinfo.onClose = alertinfo.onEnsure = this.GotoStore;
        PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_UserDataDisSyncable, alertinfo, AlertType.Close);
        return true;
    }
    uint _showVersionLowCount = 0;

    float _lockShowNoticeBoxTimeLength = 1.0f;
    public void SetLockShowNoticeBoxTimeLength(float timeLength)
    {
        _lockShowNoticeBoxTimeLength = timeLength;
    }
    public int LockShowNoticeBoxFrameCount
    {
        get;
        set;
    }
    public bool CanShowNoticeBox()
    {
        if (_lockShowNoticeBoxTimeLength > 0 || LockShowNoticeBoxFrameCount > 0)
        {// 如果外界设置了时间或者距离，则临时性锁住弹出公告框
            return false;
        }

        if (UIBoxOverlay.HasBox())
        {// 当前正显示着提示框，提供UIBox的时候会发消息通知
            return false;
        }

        if (ConnectingServerCanvas.instance != null && ConnectingServerCanvas.instance.IsShowing)
        {
            return false;
        }

        if (LoadingTips.Instance != null && LoadingTips.Instance.isLoading)
        {
            return false;
        }

        if (CurrSceneType == SceneType.LauncherScene)
        {
            return isLaunched && Launcher.active;
        }
        else if (CurrSceneType == SceneType.MapScene)
        {
            return (HopEnvController.Current.Status == HopEnvStatus.Normal || HopEnvController.Current.IsActivityStatus)
                && MapManager.Current != null && !HopEnvController.Current.IsVisitAction && CutsceneManager.Current != null && !CutsceneManager.Current.Has(CutsceneStartType.Block);
        }
        return false;
    }
}
