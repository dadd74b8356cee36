/// <summary>
/// Identifies each popup panel: alerts, shops, Facebook connect and login boxes, level start, retry
/// and failure boxes, purchase prompts, tutorial, mail, rating, language and sync dialogs, and the
/// main, intro, prompt and pre-open panels of seasonal and sale activities such as beach,
/// Halloween, toy car racing, baking, snowball, Christmas, Valentine and the combination sales.
/// Default is pinned at 0 and every later member takes the next integer, so Add5 is 1 and
/// Alert_DownloadFinishReloadMapScene is 2. Inserting or removing a member mid-list renumbers every
/// member after it.
/// </summary>
public enum PopupPanelType
{
    Default=0,
    Add5,
    Alert_DownloadFinishReloadMapScene,
    Alert_UserId,
    Alert_LevelLocked,
    Alert_UserDataException,
    Alert_ResetUserData,
    Alert_UserDataDisSyncable,
    Alert_CheatAuthChanged,
    Alert_ServerUrlChanged,
    Alert_GroupIdChanged,
    Alert_FBFailed,
    Alert_EnergyFull,
    Alert_RatingSendSucc,
    CheatPanel,
    CongratulationTip,
    DiamondShop,
    Endbox,
    Endboxwin,
    EnergyBox,
    FacebookConnectBox_Auto,
    FacebookConnectBox_Award,
    FacebookConnectBox_Got,
    FacebookLoginSucc,
    FacebookLoginFailed,
    FacebookLogout,
    LevelRequirePreview,
    Notifications,
    QuitConfirm,
    GameQuitComfirmBox,
    StartBox,
    RetryStartBox,
    PropBuyBox,
    PropClaimBox,
    PropBuyPromptBox,
    PurchasePromptBox_Succ,
    PurchasePromptBox_Failed,
    PurchasePromptBox_ServerError,
    PurchasePromptBox_Invalid,
    SendMessageBox,
    TutoBtn_Bottom_Panel,
    TutoBtn_Center_Panel,
    DailyBonus,
    Evaluation,
    OpenGiftView,
    AddStarBox,
    TimeSpeedUpBox,
    SettingBox,
    ChooseAvatarBox,
    MailBox,
    MailPaper,
    TaskUpdateUI,
    GameBonusBox,
    InputNameBox,
    CommingSoon,

    NetworkDisconnectivityBox,      // 无网络提示窗
    ResourcesDownloadBox,           // 下载数据包窗口
    NotEnoughStorageBox,            // 空间不足提示框

    UserSyncChooseBox,      //  数据同步选择框
    CharacterScreen,        // 角色卡包
    CharacterInfoBox,       // 半小时成长心情框
    RoomCompeleteBox,       // 房间解锁成就框

    LevelFailedPropBuyBox,  //闯关失败道具购买框
    FB1stLoginAwardBox,
    FacebookConnectedBox,

    UserSyncConfirmBox,

    RatingGameFeedbackBox,  //评分系统 反馈弹窗
    Alert_NoAds,
    VideoAdsRewardBox,

    CoinSaleGiftBox,        //星星促销活动礼包弹窗
    RatingTransistionPopup, //评分中间态弹窗

    LanguageSettingBox, // 语言设置弹窗
    LanguageSettingComfirmBox, //语言设置确认弹窗

    CoinSaleFeatureGiftBoxPop, //星星促销Tip界面
    Alert_FeatureGiftTip,//星星促销Continue弹窗

    AmazonGiftBox,
    Alert_AmazonGiftTip,

    HalloweenGiftPreOpenBox,//万圣节钻石商店开幕预告
    HalloweenGiftBox,//万圣节钻石商店开幕
    DayOfTheDeadGiftPreOpenBox,//亡灵节钻石商店开幕预告
    DayOfTheDeadGiftBox,//亡灵节钻石商店开幕
	FindDucksGiftBox, // 找鸭子活动中的限时钻石商店挡板

    FoodTruckActivityMainUI,//美食车活动主界面

    SaveMoneyActivityBox,
    ConfirmBox,
    BalloomPromptAddFive,

    BalloonActivityBox,     // 气球活动Popup

    WorldMapBox,//世界地图

    LuckyStreakActivityBox, //幸运之星活动Popup
    LuckyStreakPomptAddFive, //幸运之星活动AddFive Popup

    DeepLinkAwardErrorBox, //DeepLink错误弹窗

    BeachActivityChanceUI, //沙滩活动获得次数UI
    BeachActivityIntroUI, //沙滩活动介绍UI
    BeachActivityMainUI, //沙滩活动主ui
    BeachActivityStatusUI, //沙滩活动状态栏ui
    BeachActivityPromptQuitLevel, //沙滩活动提示关卡界面关闭
    ObstaclesIntroducePanel,
    Alert_BeachActivityClose, //沙滩活动结束时弹新面板
    
    FindDucksActivityMainUI,//找鸭子活动主ui
    FindDucksActivityMapEnergyUI,//地图外鸭子按钮点击后面板
    Alert_FindDucksActivityMaxDucks,//钻石商店找鸭子活动弹窗

    ToyCarRacingActivityIntroUI , // 玩具赛车活动介绍UI
    ToyCarRacingActivityMainUI , // 玩具赛车活动主界面UI
    ToyCarRacingActivitySelectTeamUI , //玩具赛车活动排行榜UI
    ToyCarRacingActivityStartRaceUI,   //玩具赛车活动 启程界面
	ToyCarRacingLevelQuitConfirmUI , // 玩具赛车活动退出提示界面
	BakeEventLevelQuitConfirmUI, // 烤蛋糕活动退出提示界面

    BakeActivityIntroUI,//烤蛋糕活动介绍ui
    BakeActivityMainUI,//烤蛋糕活动主ui
    Alert_BakeActivityMaxCakeCount,//烤蛋糕钻石商店弹窗
    CollectAwardsView, // 烤蛋糕 领取奖励面板


    HalloweenActivityChanceUI, //万圣节活动获得次数UI
    HalloweenActivityIntroUI, //万圣节活动介绍UI
    HalloweenActivityMainUI, //万圣节活动主ui
    HalloweenActivityStatusUI, //万圣节活动状态栏ui
	HalloweenActivityPreIntroUI, //万圣节活动预告UI
	Alert_HalloweenActivityClose, //万圣节活动结束时弹新面板

	LevelStartHalloweenUI, //万圣节活动时Level开始界面
	HalloweenAttemptsLostPopupUI, //万圣节活动尝试耗尽挑战未成功后显示界面

	BoardGameActivityMainUI,//跳棋活动ui
	BoardGameActivityRandomViewUI,//掷骰子区域
	BoardGameActivityIntroUI,//活动规则
	BoardGameActivityMaxPassLevelAwardCount, //奖励过多尝试挑战界面

	ActivityPreOpenUIDefault,   // 通用活动预告界面

    UpdateGameBox,    //弹出下载新包的tip框

    ThanksGivingSaleActivityMainUI,   //圣诞节感恩节活动主界面

	GuitarStreakActivity,   //吉他串串活动弹窗界面

	GuitarStreakPomptAddFive, //吉他串串活动AddFive Popup

	ChristmasLoginActivityPreUI,   //圣诞登陆活动预告界面
	ChristmasLoginActivityTutoUI,   //圣诞登录活动提示界面
	ChristmasLoginActivityMainUI,   //圣诞登陆活动主界面

	UnlimitedStartPropTutorialBox,   //锦囊开关提示界面

	SnowBallActivityPictureUI,      //雪球活动图鉴界面
	SnowBallActivityTutoUI,      //雪球活动教程界面
	SnowBallActivityInfoUI,      //雪球活动信息界面
	SnowBallActivityMainUI,      //雪球活动主界面
	SnowBallPomptAddFiveUI, 	//雪球活动AddFive Popup
	NewYearSalePreOpenUI,   //鼠年活动预告界面
	NewYearSaleMainUI,   //鼠年活动界面

	ChristmasSaleMainUI,   //圣诞节活动积分界面

	ChristmasSalePreStartBox,   //圣诞节促销活动预览界面
	TimeLimitedDecorActivityOpenMailUI,
	TimeLimitedDecorActivityHouseBriefUI,
	TimeLimitedDecorActivityEndPromptUI,
	TimeLimitedDecorActivityAddInspirationPromptUI,
	TimeLimitedDecoAddFiveUI,   //时间限定活动addFive
	TimeLimitedDecorActivityTaskFinishBox,
	TimeLimitedDecorActivityRuleUI,
    SkinPreviewBox,   //皮肤预览界面

	WinterSalePreopenUI,// 冬装活动预告
	WinterSaleMainUI,// 冬装活动界面

	ValentineSalePreopenUI, // 情人节活动预告
	ValentineSaleMainUI, // 情人节活动界面

	BirdLoginMainUI,
	CombinationSofaSaleActivityMainUI,//组合沙发活动界面
	CombinationPackageSaleActivityMainUI,//组合12月套装沙发活动界面
	CombinationTeaSaleActivityMainUI,//组合茶房活动界面
	CombinationClockSaleActivityMainUI,//组合布谷鸟钟活动界面
}
