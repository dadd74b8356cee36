/*
 * Runs an in-game debug panel: every time it is shown, it clears its button container and fills it
 * with one cloned template button per label. The labels come from commonFun plus a list picked by
 * the current scene type. A click is routed to onButtonClick, which switches on the clicked
 * button's Text, so each label constant is both the visible caption and the dispatch key. Many
 * actions take their argument from the single shared _inputField, and the static fields carry
 * cheat flags and values for other code to read. The panel also shows server real time and a
 * per-user server time, ticked locally in Update, and can shift or reset the user time through
 * GameServerHelper.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using Fabric.Crashlytics;

public class CheatPanel : PopupPanel
{
    /// <summary>
    /// Labels shown in every scene, always ahead of the scene-specific list; the array order is the
    /// on-screen button order.
    /// </summary>
    private string[] commonFun = new string[] { SET_GROUP, SET_SEED, UNLOCK_LV, FINISH_TASK, PLAY_Next_LEVEL, SPEED_UP, SPEED_DOWN,
    ADD_CASH, RESET_CASH, ADD_STAR, RESET_STAR, ADD_LIFE, MINUS_LIFE, GET_SKIN, GOT_ALL_SKINS, SYNC_USER_DATA, NOT_SAVE_USER_DATA, SIMPLE_HTTP_SERVER,
    CHANGE_CHEAT_VIEW_ACTIVE, CHANGE_CHEAT_INFO_ACTIVE, FABRIC_C_SHARP_CRASH, FABRIC_PLATFORM_CRASH, CHANGE_TEST_BUBBLE_INDEX,
    SET_EDIROT_VERSION, Check_Texture_Memory, Run_Robot_Check_Texture_Memory, SET_DAILY_PASS_LEVEL_COUNT, SHOW_GAMEOBJECT, HIDE_GAMEOBJECT, ADD_UNLIMITED_START_PROP};

    /// <summary>
    /// Labels added when the current scene is neither a level scene nor a map scene.
    /// </summary>
    private string[] launchFun = new string[] { CLOSE_CHEAT, CHANGE_TUTOR_ENABLE, CHANGE_TUTOR_REPEAT, SET_TUTO, CHANGE_SERVER, CHECK_TUTOR_IMAGE,
    CUTSCENE_TUTOR_COMPLETE, CHECK_MAPCONFIG, DELETE_DOWNLOADED_ASSETS, RESET_USER_DATA_LOCAL, TEST_NOTI, SET_NOTIFICATION, ADD_UNICODE_PREFIX, Show_Video_ADS, Show_ADS_INTERSTITIAL, CHANGE_MAXOPENLEVEL,
    USE_DIY_GAME_SERVER, CONSOLE_ID, DAILYBONUS_OPEN, FAKE_USER_CHOOSE, TASK_UNLOCK_CHAR_CHECK,SET_FAKE_FRIENDS,TASK_UNLOCK_CHAR_CHECK,BOARDGAME_SET_POLICY, CHANGE_USER_FAILED,FORCE_LEVEL_EDITOR_TRACK };
    /// <summary>
    /// Labels added in the map scene; some labels also appear in other lists, and each gets its own
    /// button in whichever list it is in.
    /// </summary>
    private string[] mapFun = new string[]{ PLAY_LEVEL, ADD_STRIPE, RESET_STRIPE, ADD_SQUARE,RESET_SQUARE,ADD_COLOR,RESET_COLOR,
    CHANGE_CONTROL_CHARACTOR_MOVE,CHANGE_CONTROL_CHARACTOR, RESET_GIFT_INDEX, UNLIMITED_ENERGY_TIME, SIM_ROOM_COMPLETE, CHANGE_VIEW_ALL_SKINS, SET_WISHING_TREE_TAPS_COUTN,
    VID_VISIT, Show_Video_ADS, Show_ADS_INTERSTITIAL, REMOVE_DEFAULT_BIRD, ASSIGN_BIRD_TYPE,CHANGE_SKIN_PLAY_ANIM,ADDLOCALMAIL,SET_GIFT_CD,AUTO_PLAY_CUTSCENE,
    TEST_SWEARWORD_BETA, CHECK_SKINSCONFIG,FAKE_USER_CHOOSE, SAVEMONEY_ADD_MONEY, BALLOON_ADD_BOMB, STREAK_SET_COUNT, REFRESH_MAP_DUCKS, ADD_FOUND_DUCKS, SET_FAKE_FRIENDS, UNLOAD_AB, ADD_TOY_CAR_SCORE,
    COLLECT_AWARDS_VIEW, COLLECT_AWARDS_VIEW_WITHOUT_GET_REWARDS, COLLECT_AWARDS_VIEW_WITH_GET_REWARDS, USER_MODEL_MONITOR,
    ADD_ICECREAM, SET_CAKE_TYPE, SET_CAKE_COUNT_CUR_DAY, SHOW_DUCK_POINT, HALLOWEEN_LEVEL_WIN, HALLOWEEN_LEVEL_LOSE, BOARDGAME_ADD_ROOL, BOARDGAME_SET_ROOL_NUM,BOARDGAME_SET_RANDOM_RES,
	SNOWBALL_SET_OPERATE_COUNT, SNOWBALL_SET_BALL_NUM, TIME_LIMITED_DECOR_ACTIVITY_ADD_INSPIRATION_200, TIME_LIMITED_DECOR_ACTIVITY_CLEAR_INSPIRATION, SET_RANDOM_NPC_POINT
    };
    /// <summary>
    /// Labels added in a level scene, where the actions act on LevelController.Current and the
    /// board.
    /// </summary>
    private string[] sceneFun = new string[] { PLAY_LEVEL, ADD_SPOON, RESET_SPOON, SET_MOVES, RESTART_CURRENT_LEVEL, SHUFFLE,COMBO,NOTIVE_SWAP,SHOW_JAM_WIN,WIN_GAME,SHOW_CELL_DIRECTION,SHOW_MULTIDROP_INFO,
    SET_PLAY_TIMES, CHANGE_LEVEL_ROBOTSTATE, SHOW_COORD, UNLOAD_AB, OVEN_COMPELETE};

    /// <summary>
    /// Toggled by CHANGE_CONTROL_CHARACTOR_MOVE; being static, the flag outlives the panel instance
    /// that set it.
    /// </summary>
    public static bool cheatMove = false;
    /// <summary>
    /// Shift of -28800 seconds (eight hours) between the server's epoch seconds and the shown
    /// clock. GetTimeStringAmarican adds it for display, and the set-time handler subtracts it when
    /// converting typed text back, so a displayed time round-trips to the same server seconds.
    /// </summary>
    private const int TIME_ZONE_OFFSET_AMARICAN_UTC_IN_SECONDS = -28800;
    #region 成员变量
    public static bool changeSkinPlayAnim = false; //秘籍设置皮肤动画
    /// <summary>
    /// Set to true by DAILYBONUS_OPEN; nothing in this class sets it back to false.
    /// </summary>
    public static bool dailyBonusAlwaysOpen = false;
    /// <summary>
    /// Filled by SNOWBALL_SET_BALL_NUM; unparsable input stores 0.
    /// </summary>
    public static int snowBallBallNum = 0; // 雪球洒雪球数量
    /// <summary>
    /// Filled by BOARDGAME_SET_ROOL_NUM (0 on unparsable input); BOARDGAME_ADD_ROOL writes 1 here
    /// when its own input cannot be parsed.
    /// </summary>
    public static int gameBoardRoolNum = 0; // 地图棋子走路步数
    /// <summary>
    /// Flipped each time CHANGE_USER_FAILED is clicked.
    /// </summary>
    public static bool pullUserFailed = false;//每次启动游戏都强制拉用户数据失败
    #region UI
    /// <summary>
    /// Template cloned once per label; its first child must carry the Text that receives the label,
    /// since createButton reads GetChild(0).
    /// </summary>
    [SerializeField] private GameObject _cheatButton;
    /// <summary>
    /// Parent of the generated buttons; emptied by clearBg before every rebuild.
    /// </summary>
    [SerializeField] private Transform bg;
    /// <summary>
    /// Single argument field shared by most actions; each handler parses it in its own way (int,
    /// "a:b", "x_y", raw text).
    /// </summary>
    public InputField _inputField;
    #endregion
    public Text _userId;
    public Text _groupId;
    public Text _seedId;
    public Text gameServerUrl;
    public Text levelInfoText;
    public Text commonText;

    public Text timeText;

    /// <summary>
    /// Value of Time.realtimeSinceStartup when realtimeSeconds arrived; -1 means server real time
    /// is unknown and Update stops ticking it.
    /// </summary>
    private static float realTimeBeginPoint = -1f;
    /// <summary>
    /// Value of Time.realtimeSinceStartup when userTimeSeconds arrived; -1 disables the user-time
    /// buttons and ticking.
    /// </summary>
    private static float userTimeBeginPoint = -1f;
    /// <summary>
    /// Server real time in epoch seconds at realTimeBeginPoint; the current value is this plus the
    /// whole seconds elapsed since then.
    /// </summary>
    private static long realtimeSeconds = -1L;
    /// <summary>
    /// Server user time in epoch seconds at userTimeBeginPoint; also the out target of every
    /// long.TryParse on user-time replies, so a failed parse leaves it 0 before the failure branch
    /// resets it to -1.
    /// </summary>
    private static long userTimeSeconds = -1L;

    public InputField userTimeText;
    public Button userTimeSetButton;
    public Button userTimeResetButton;

    /// <summary>
    /// Overwritten with the raw input text by USE_DIY_GAME_SERVER; no validation is done here.
    /// </summary>
    public static string diyGameServerURL = string.Empty;

    /// <summary>
    /// Created lazily on the first SIMPLE_HTTP_SERVER click and kept for the panel's lifetime;
    /// OnClose stops it if it exists.
    /// </summary>
    QuabeRex.Net.SimpleHTTPServer _httpServer;

    /// <summary>
    /// Cleared by NOT_SAVE_USER_DATA; nothing in this class turns it back on.
    /// </summary>
    public static bool saveUserData = true;
    private const string SAVEMONEY_ADD_MONEY = "Save Money Change Money";

    /// <summary>
    /// Raw text from BOARDGAME_SET_POLICY, stored as typed.
    /// </summary>
    public static string gameBoardPolicy = string.Empty;

    /// <summary>
    /// Raw text from BOARDGAME_SET_RANDOM_RES, stored as typed.
    /// </summary>
    public static string gameBoardRandomRes = string.Empty;

    /// <summary>
    /// Raw text from COMBO (label "Set Combo"), stored as typed, including empty.
    /// </summary>
    public static string comboAnim = string.Empty;

    /// <summary>
    /// Set only when the input has the form "x_y" with two integers, e.g. "3_7"; the original
    /// string is stored, not the parsed numbers.
    /// </summary>
    public static string RandomNPCIdlePoint = string.Empty;
    #region 功能按钮
    /// <summary>
    /// Each constant below is compared verbatim against a button's Text in onButtonClick, so
    /// editing a value renames the button and its dispatch key together. Values holding color tags
    /// must match including the tags.
    /// </summary>
    private const string SET_PLAY_TIMES = "Set Play Times";
    private const string SIMPLE_HTTP_SERVER = "Simple HTTP Server";
    private const string FABRIC_C_SHARP_CRASH = "Fabric C-Sharp Crash";
    private const string FABRIC_PLATFORM_CRASH = "Fabric Platfom Crash";
    private const string DELETE_DOWNLOADED_ASSETS = "Delete Downloaded Assets";
    private const string UNLOAD_AB = "Unload AB";
    private const string CLOSE_CHEAT = "Close Cheat";
    private const string CHANGE_CHEAT_VIEW_ACTIVE = "Change Cheat View Active";
    private const string CHANGE_CHEAT_INFO_ACTIVE = "Change Cheat Info Active";
    private const string CHANGE_SERVER = "Change Server";
    private const string CHANGE_USER_FAILED = "Change Pull User Failed";
    private const string NOT_SAVE_USER_DATA = "Not Save User Data";
    private const string SYNC_USER_DATA = "Sync User Data";
    private const string RESET_USER_DATA_LOCAL = "Reset Local User Data";
    private const string CHECK_MAPCONFIG = "Check Map Config";
    private const string SPEED_UP = "SPEED_UP";
    private const string SPEED_DOWN = "SPEED_DOWN";
    private const string ADD_STAR = "+50 Star";
    private const string RESET_STAR = "Reset Star";
    private const string ADD_CASH = "+10000 Cash";
    private const string RESET_CASH = "Reset Cash";
    private const string ADD_LIFE = "+1 Life";
    private const string MINUS_LIFE = "-1 Life";
    private const string ADD_STRIPE = "+ Start Stripe";
    private const string RESET_STRIPE = "Reset Start Stripe";
    private const string ADD_SQUARE = "+ Start Square";
    private const string RESET_SQUARE = "Reset Start Square";
    private const string ADD_COLOR = "+ Start Color Bomb";
    private const string RESET_COLOR = "Reset Start Color Bomb";
    private const string ADD_SPOON = "+ Spoon";
    private const string RESET_SPOON = "Reset Spoon";
    private const string UNLOCK_LV = "Unlock Level";
    private const string PLAY_LEVEL = "Play Level";
    private const string PLAY_Next_LEVEL = "Next Level";
    private const string CHANGE_TUTOR_ENABLE = "Change Tutor Enable";
    private const string CHANGE_TUTOR_REPEAT = "Change Tutor Repeat";
    private const string SET_TUTO = "Set Tutor Step";
    private const string CHECK_TUTOR_IMAGE = "Check Tutor Images";
    private const string CUTSCENE_TUTOR_COMPLETE = "Cutscene Tutor Complete";
    private const string SET_GROUP = "Set Group ID";
    private const string SET_SEED = "Set Seed";
    private const string FINISH_TASK = "Finish Task";
    private const string CHANGE_CONTROL_CHARACTOR_MOVE = "Change Control Charactor Move";
    private const string CHANGE_CONTROL_CHARACTOR = "Change Control Charactor";
    private const string RESET_GIFT_INDEX = "Reset Gift Index";
    private const string SET_MOVES = "Set Moves";
    private const string NOTIVE_SWAP = "Notive Swap";
    private const string SHUFFLE = "Shuflle";
    private const string COMBO = "Set Combo";
    private const string RESTART_CURRENT_LEVEL = "Restart Level";
    private const string WIN_GAME = "win game";
    private const string SHOW_JAM_WIN = "Show jamming win";
    private const string SHOW_CELL_DIRECTION = "Show Directions";
    private const string SHOW_MULTIDROP_INFO = "Show MultiDropInfo";
    private const string UNLIMITED_ENERGY_TIME = "Unlimited Energy Time";
    private const string CHANGE_VIEW_ALL_SKINS = "Change View All Skins";
    private const string GOT_ALL_SKINS = "Got All Skins";
    private const string VID_VISIT = "Visit UID";
    private const string REMOVE_DEFAULT_BIRD = "Remove Default Bird";
    private const string CONSOLE_ID = "Console Id";
    private const string CHANGE_TEST_BUBBLE_INDEX = "Change Test Bubble Index";
    //西米拉房间通关动画
    private const string SIM_ROOM_COMPLETE = "SIM ROOM COMPLETE";
    //指定许愿树浇水数量
    private const string SET_WISHING_TREE_TAPS_COUTN = "Tree Taps Count";
    private const string TEST_NOTI = "Test Notification";
    private const string SET_NOTIFICATION = "Set a notification";
    private const string ADD_UNICODE_PREFIX = "Add unicode prefix";
    /// <summary>
    /// Matched in onButtonClick, but appears in none of the four label arrays, so showContent never
    /// creates a button with this label.
    /// </summary>
    private const string SHOW_ACHIVEMENT = "Show Achivement"; //秘籍暂时用来打开成就列表
    private const string ADD_UNLIMITED_START_PROP = "设置无限道具";
    private const string Show_Video_ADS = "Show Video Ads";
    private const string Show_ADS_INTERSTITIAL = "Show Interstitial";

    private const string USE_DIY_GAME_SERVER = "Use Diy Game Server";
    private const string CHANGE_SKIN_PLAY_ANIM = "Change Skin Play Anim";
    /// <summary>
    /// The rich-text color tags are part of the key; the switch compares the whole string, tags
    /// included.
    /// </summary>
    private const string ASSIGN_BIRD_TYPE = "<color=#5B6674FF>Assign Bird Type</color>";

    private const string CHANGE_MAXOPENLEVEL = "<color=#8B3232FF>Change Max Open Level</color>";
    private const string ADDLOCALMAIL = "<color=#8B4232FF>add local mail</color>";
    private const string SET_GIFT_CD = "<color=#8B4242FF>Set Gift CD</color>";
    private const string AUTO_PLAY_CUTSCENE = "<color=#8B7949FF>Auto Play</color>";
    private const string TEST_SWEARWORD_BETA = "Test SwearWord Beta";
    private const string CHECK_SKINSCONFIG = "Check SkinConfig";
    private const string DAILYBONUS_OPEN = "Open DailyBonus";
    private const string SET_DAILY_PASS_LEVEL_COUNT = "Set Daily Pass Level Count";
    private const string SET_EDIROT_VERSION = "Set Editor Version";

    private const string CHANGE_LEVEL_ROBOTSTATE = "<color=#44A73CFF>LEVEL ROBOT</color>";
    private const string SHOW_COORD = "Cells Coord";
    private const string FAKE_USER_CHOOSE = "Fake User Choose";
    private const string Check_Texture_Memory = "Check Texture Memory";
    private const string Run_Robot_Check_Texture_Memory = "Robot Texture Memory";

    private const string BALLOON_ADD_BOMB = "Balloon Add Bomb";

    private const string GET_SKIN = "Get Skin";

    private const string TASK_UNLOCK_CHAR_CHECK="任务人物检测";

    private const string STREAK_SET_COUNT = "Streak Set Count";

    private const string SHOW_GAMEOBJECT = "设置可见";
    private const string HIDE_GAMEOBJECT = "设置不可见";
    private const string REFRESH_MAP_DUCKS = "Refresh Map Ducks";
    private const string ADD_FOUND_DUCKS = "Add Found Ducks";
    private const string ADD_TOY_CAR_SCORE = "Add Toy Car Score";
    private const string SHOW_DUCK_POINT = "显示所有小鸭子点";
    private const string SET_FAKE_FRIENDS = "设置好友数量";
    private const string OVEN_COMPELETE = "完成烘焙蛋糕";
    private const string COLLECT_AWARDS_VIEW = "无宝箱奖励弹窗(自动发放奖励)";
    private const string COLLECT_AWARDS_VIEW_WITHOUT_GET_REWARDS = "无宝箱奖励弹窗";
    private const string COLLECT_AWARDS_VIEW_WITH_GET_REWARDS = "有宝箱奖励弹窗";

    // 模块检视工具
    private const string USER_MODEL_MONITOR = "UserModelMonitor";

    private const string ADD_ICECREAM = "Add Icecream";
    private const string SET_CAKE_TYPE = "Set Cake Type";
    private const string SET_CAKE_COUNT_CUR_DAY = "Set Cake Count Cur Day";
    private const string HALLOWEEN_LEVEL_WIN = "Halloween Level Win";
    private const string HALLOWEEN_LEVEL_LOSE = "Halloween Level Lose";
    private const string BOARDGAME_ADD_ROOL = "BoardGame Add Rool";
    private const string BOARDGAME_SET_ROOL_NUM = "BoardGame Set Rool Num";
    private const string BOARDGAME_SET_POLICY = "BoardGame Set Policy";
    private const string BOARDGAME_SET_RANDOM_RES = "BoardGame Set Random Res";

    private const string SNOWBALL_SET_BALL_NUM = "Snowball Set Ball Num";

    private const string SNOWBALL_SET_OPERATE_COUNT = "Snowball Set OperateCount";
    private const string FORCE_LEVEL_EDITOR_TRACK = "Force Send LevelEditor Track";

    private const string TIME_LIMITED_DECOR_ACTIVITY_ADD_INSPIRATION_200 = "Add Inspiration 200";
    private const string TIME_LIMITED_DECOR_ACTIVITY_CLEAR_INSPIRATION = "Clear Inspiration";

    private const string SET_RANDOM_NPC_POINT = "设置随机行人的闲置点";
    #endregion
    #endregion

    #region 初始化数据
    /// <summary>
    /// Escaping is allowed only when the base panel allows it, and then goes through OnClose so the
    /// HTTP server is stopped and the manager hides the panel.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }

        OnClose();
        return true;
    }
    /// <summary>
    /// Rich text must be on because OnShowEffectStart writes color tags into the group label.
    /// </summary>
    private void Start()
    {
        _groupId.supportRichText = true;
        InitTime();
    }
    /// <summary>
    /// Wires the user-time field and both buttons, then requests both server times; the handlers do
    /// nothing until a user time has been received.
    /// </summary>
    private void InitTime()
    {
        //是否监听输入完成
        userTimeText.onEndEdit.AddListener((x) =>
        {
            // Ignores edits while the user time is unknown, so a failed fetch leaves the field
            // alone.
            if (userTimeBeginPoint == -1f || userTimeSeconds == -1L)
            {
                return;
            }
            // Update copies the placeholder into the field when it gains focus; if the user leaves
            // it unchanged, it is cleared here so the ticking placeholder shows again.
            if (userTimeText.text == userTimeText.placeholder.GetComponent<Text>().text)
            {
                userTimeText.text = string.Empty;
            }
        });
        // Sends the difference between the typed time and the extrapolated server real time, so
        // the user clock can be moved to an absolute moment.
        userTimeSetButton.onClick.AddListener(() =>
        {
            if (userTimeBeginPoint == -1f || userTimeSeconds == -1L)
            {
                return;
            }
            try
            {
                // DateTime.Parse uses the current culture; text it cannot read throws
                // FormatException, handled below by logging and clearing the field.
                DateTime input = DateTime.Parse(userTimeText.text);
                TimeSpan ts = input - new DateTime(1970, 1, 1);
                // Converts the typed display time back to server seconds: typed "1970/01/01
                // 00:00:00" gives ts = 0, so total = 0 - (-28800) = 28800, which
                // GetTimeStringAmarican shows again as 1970/01/01 00:00:00.
                long total = (long)(ts.TotalSeconds - TIME_ZONE_OFFSET_AMARICAN_UTC_IN_SECONDS);
                // Current server real time, extrapolated the same way Update does it: base seconds
                // plus whole seconds since the real-time anchor.
                long actualTime = realtimeSeconds + (int)(Time.realtimeSinceStartup - realTimeBeginPoint);
                // Worked example: total 100000 and actualTime 99400 give offset 600, a user clock
                // ten minutes ahead of real time.
                long offset = total - actualTime;
                Debug.Log(offset);
                GameServerHelper.Instance.SetUserTimeOffset(offset, (www) =>
                {
                    // Unity's overloaded null check: the reply can arrive after this panel was
                    // destroyed, and then no UI may be touched.
                    if (this == null)
                    {
                        return;
                    }
                    // On success the reply body is the new user time in epoch seconds;
                    // re-anchoring to now restarts the local ticking from that value.
                    if (string.IsNullOrEmpty(www.error) && long.TryParse(www.text, out userTimeSeconds))
                    {
                        userTimeText.text = string.Empty;
                        userTimeBeginPoint = Time.realtimeSinceStartup;
                        RefreshUsertime(userTimeSeconds);
                    }
                    else
                    {
                        // On failure the user time becomes unknown, which disables the buttons and
                        // ticking, and the error text is shown in the placeholder.
                        userTimeText.text = string.Empty;
                        userTimeSeconds = -1L;
                        userTimeBeginPoint = -1f;
                        userTimeText.placeholder.GetComponent<Text>().text = www.error;
                    }
                });
            }
            catch (System.FormatException e)
            {
                Debug.LogWarning(userTimeText.text + " Is not valid time data: " + e.StackTrace);
                userTimeText.text = string.Empty;
            }
        });
        // Asks the server to drop the user time offset; the reply is handled exactly as in the set
        // button.
        userTimeResetButton.onClick.AddListener(() =>
        {
            if (userTimeBeginPoint == -1f || userTimeSeconds == -1L)
            {
                return;
            }

            GameServerHelper.Instance.ResetUserTime((www) =>
            {
                if (this == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(www.error) && long.TryParse(www.text, out userTimeSeconds))
                {
                    userTimeText.text = string.Empty;
                    userTimeBeginPoint = Time.realtimeSinceStartup;
                    RefreshUsertime(userTimeSeconds);
                }
                else
                {
                    userTimeText.text = string.Empty;
                    userTimeSeconds = -1L;
                    userTimeBeginPoint = -1f;
                    userTimeText.placeholder.GetComponent<Text>().text = www.error;
                }
            });
        });
        RefreshTimeFromServer();
    }

    /// <summary>
    /// Fires two independent requests, so the two clocks can fill in, or fail, in either order.
    /// </summary>
    private void RefreshTimeFromServer()
    {
        // Placeholder text until the real-time reply arrives.
        timeText.text = "Time:-1";
        GameServerHelper.Instance.GetRealTime((www) =>
        {
            if (this == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(www.error) && long.TryParse(www.text, out realtimeSeconds))
            {
                realTimeBeginPoint = Time.realtimeSinceStartup;
                RefreshTime(realtimeSeconds);
            }
            else
            {
                realTimeBeginPoint = -1f;
                realtimeSeconds = -1L;
                timeText.text = "Time:" + www.error;
            }
        });
        // Shows "-1" in the user-time placeholder until the user-time reply arrives.
        userTimeText.text = string.Empty;
        userTimeText.placeholder.GetComponent<Text>().text = "-1";
        GameServerHelper.Instance.GetUserTime((www) =>
        {
            if (this == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(www.error) && long.TryParse(www.text, out userTimeSeconds))
            {
                userTimeBeginPoint = Time.realtimeSinceStartup;
                RefreshUsertime(userTimeSeconds);
            }
            else
            {
                userTimeSeconds = -1L;
                userTimeBeginPoint = -1f;
                userTimeText.placeholder.GetComponent<Text>().text = www.error;
            }
        });
    }
    /// <summary>
    /// 通过服务器返回的UTC时间，获取美国时间
    /// </summary>
    /// <param name="seconds"></param>
    /// <returns></returns>
    private string GetTimeStringAmarican(long seconds)
    {
        // Worked example: seconds = 28800 plus the -28800 shift gives 1970/01/01 00:00:00.
        DateTime startTime = new DateTime(1970, 1, 1);  // initialize with epoch start + seconds since epoch
        DateTime timeNow = startTime.AddSeconds(seconds + TIME_ZONE_OFFSET_AMARICAN_UTC_IN_SECONDS);
        return timeNow.ToString("yyyy/MM/dd HH:mm:ss");
    }
    private void RefreshTime(long time)
    {
        timeText.text = "Time:" + GetTimeStringAmarican(time);
    }
    private void RefreshUsertime(long time)
    {
        userTimeText.placeholder.GetComponent<Text>().text = GetTimeStringAmarican(time);
    }

    /// <summary>
    /// Ticks both clocks every frame from their anchors, so the server is queried only once;
    /// elapsed time is cast to int, so the display moves in whole seconds.
    /// </summary>
    private void Update()
    {
        if (realTimeBeginPoint != -1f && realtimeSeconds != -1L)
        {
            RefreshTime(realtimeSeconds + (int)(Time.realtimeSinceStartup - realTimeBeginPoint));
        }
        if (userTimeBeginPoint != -1f && userTimeSeconds != -1L)
        {
            // While the field is focused, the value in the placeholder stays frozen, and an empty
            // field is pre-filled with it so the user edits the current time rather than typing
            // from scratch.
            if (userTimeText.isFocused)
            {
                if (string.IsNullOrEmpty(userTimeText.text))
                {
                    userTimeText.text = userTimeText.placeholder.GetComponent<Text>().text;
                }
            }
            else
            {
                RefreshUsertime(userTimeSeconds + (int)(Time.realtimeSinceStartup - userTimeBeginPoint));
            }
        }
    }

    /// <summary>
    /// Shows and hides without any popup animation.
    /// </summary>
    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return PopupEffectType.NONE;
    }
    /// <summary>
    /// Runs on every show, so identity, group, seed, server and time-scale labels are refreshed and
    /// the button list is rebuilt for the current scene each time.
    /// </summary>
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _userId.text = string.Format("TID:{0}\nDevID:{1}\nFBID:{2}\n", Tracker.Instance.TrackId.id, GameManager.Instance.User.devId, GameManager.Instance.User.fbId);
        int readGroup = GameConfig.Instance.ReadLocalGroupId();
        int groupId = GameConfig.Instance.groupID;
        // CONF_VERSIONS is indexed by group id, so groupID must lie inside that array.
        int groupConfVersion = GameConfig.CONF_VERSIONS[groupId];
        int currConfVersion = GameConfig.Instance.confVersion;
        // Group shows green when ReadLocalGroupId returns -1 and red otherwise; the version shows
        // green only when the current conf version equals the one listed for the group.
        string groupColor = (readGroup == -1) ? "green" : "red";
        string versionColor = (groupConfVersion == currConfVersion) ? "green" : "red";
        _groupId.text = "Group: <color=" + groupColor + ">" + groupId + "</color>/<color=" + versionColor + ">" + currConfVersion + "</color>";

        UpdateSeedInfo();

        gameServerUrl.text = GameServerHelper.Instance.GetUrl();

        levelInfoText.text = "timeScale: " + Time.timeScale + "  level: " + GameManager.Instance.currLevel;

        gameServerUrl.text = GameServerHelper.Instance.GetUrl();

        // Level scene is checked first, then map scene; anything else gets the launch list.
        if (GameManager.Instance.isLevelScene())
            showContent(sceneFun);
        else if (GameManager.Instance.isMapScene())
            showContent(mapFun);
        else showContent(launchFun);
    }

    /// <summary>
    /// Play Times counts the current run: with PlayCount 2 and IsPlayCountAdded false it shows 3;
    /// once the count has been added, it shows 2.
    /// </summary>
    private void UpdateSeedInfo()
    {
        LevelController controller = LevelController.Current;
        if (controller != null)
        {
            _seedId.text = "Seed: " + controller.level.seedId + "/" + controller.conf.seeds.Count + "  Play Times: " + (GameManager.Instance.CurrLevelStatus.PlayCount + (controller.IsPlayCountAdded ? 0 : 1));
        }
        else _seedId.text = string.Empty;
    }
    /// <summary>
    /// Buttons are rebuilt from scratch: the container is cleared, then common labels go first and
    /// the scene list follows.
    /// </summary>
    private void showContent(string[] showList)
    {
        clearBg();

        for (int i = 0; i < commonFun.Length; i++)
        {
            GameObject go = createButton(commonFun[i]);
            bg.AddChild(go.transform);
        }

        for (int i = 0; i < showList.Length; i++)
        {
            GameObject go = createButton(showList[i]);
            bg.AddChild(go.transform);
        }
    }
    /// <summary>
    /// The clone is activated explicitly, so the template itself can stay inactive in the
    /// hierarchy.
    /// </summary>
    private GameObject createButton(string label)
    {
        GameObject tf = Instantiate(_cheatButton);
        tf.SetActive(true);
        Button bt = tf.GetComponent<Button>();
        Text t = bt.transform.GetChild(0).gameObject.GetComponent<Text>();
        t.text = (label);

        return tf;
    }
    #endregion

    /// <summary>
    /// Stops the optional HTTP server before asking the popup manager to hide this panel; many
    /// actions call this to close the panel after they apply.
    /// </summary>
    public void OnClose()
    {
        if(_httpServer != null)
        {
            _httpServer.Stop();
        }
        PopupPanelManager.Current.HideCheatBox(this);
    }
    /// <summary>
    /// The label of the first Text under the clicked object selects the case; a label matching no
    /// constant reaches default and does nothing. Most integer inputs use int.TryParse, which
    /// yields 0 on bad text, while Convert.ToInt32 and int.Parse cases throw on it.
    /// </summary>
    public void onButtonClick(GameObject go)
    {
        Text _text = go.GetComponentInChildren<Text>();
        switch (_text.text)
        {
			case REMOVE_DEFAULT_BIRD:
                 // Searches the whole scene for MapAnimalArea components and removes only birds
                 // from the Default source in each.
                 MapAnimalArea[] animals = UnityEngine.Object.FindObjectsOfType<MapAnimalArea>();
                 foreach (MapAnimalArea area in animals)
                 {
                    area.RemoveMapBird(MapAnimalGenerateSource.Default);
                  }
                break;
            case FABRIC_C_SHARP_CRASH:
                // Reports a non-fatal exception through Crashlytics, while the next case forces a
                // real crash.
                Crashlytics.ThrowNonFatal();
                break;
            case FABRIC_PLATFORM_CRASH:
                Crashlytics.Crash();
                break;
            case USE_DIY_GAME_SERVER:
                diyGameServerURL = _inputField.text;
                break;
            case DELETE_DOWNLOADED_ASSETS:
                // Downloads are stopped first so nothing writes into the folder while it is being
                // deleted; the quit alert appears only if the folder existed.
                AssetBundleManager.Instance.StopDownloadMissingAssets(false);
                if (System.IO.Directory.Exists(AssetBundleManager.Instance.localAssetsPath))
                {
                    System.IO.Directory.Delete(AssetBundleManager.Instance.localAssetsPath, true);
                    GameManager.Instance.QuitGameWithAlert(PopupPanelType.Alert_ServerUrlChanged, "All downloaded assets deleted. Please restart the game.");
                }
                break;
            case UNLOAD_AB:
                // The input text is the bundle name; the second argument is passed as true.
                AssetBundleManager.Instance.UnloadBundle(_inputField.text, true);
                break;
            case SET_GROUP:
                {
                    SetGroupId();
                }
                break;
            case CHANGE_TUTOR_REPEAT:
                GameConfig.Instance.debugTutor = !GameConfig.Instance.debugTutor;
                break;
            case CHANGE_TUTOR_ENABLE:
                GameConfig.Instance.enableTutor = !GameConfig.Instance.enableTutor;
                break;
            case CHANGE_MAXOPENLEVEL:
                // Convert.ToInt32 throws on non-numeric text, so the value changes only for a
                // valid integer.
                LevelSetConfig.Current.MaxOpenedLevel = Convert.ToInt32(_inputField.text);
                break;
            case ASSIGN_BIRD_TYPE:
                BonusDataManager.Instance.Cheat_ASSIGN_BIRD_TYPE(_inputField.text);
                break;
            case UNLOCK_LV:
                {
                    UnlockLv();
                    break;
                }
            case SET_TUTO:
                {
                    SetTutorial();
                    break;
                }
            case CHANGE_SERVER:
                // Flipping the server also clears cached friend models and quits with an alert, so
                // nothing mixes data from both servers.
                GameConfig.useCheatServer = !GameConfig.useCheatServer;
                GameManager.Instance.User.ClearFriendModels();
                GameManager.Instance.QuitGameWithAlert(PopupPanelType.Alert_ServerUrlChanged, "Change Server Url");
                break;
            case SPEED_UP:
                // Adds one each click: 1 becomes 2, then 3.
                float up = Time.timeScale + 1;
                Time.timeScale = up;
                levelInfoText.text = "timeScale: " + Time.timeScale + "  level: " + GameManager.Instance.currLevel;
                break;
            case SPEED_DOWN:
                float down = Time.timeScale;

                // Steps down by one while half the scale exceeds 1, else halves: 4→3→2, then 2→1
                // (half is not above 1), 1→0.5→0.25, so it never reaches zero.
                if (down / 2f > 1)
                    down -= 1;
                else down = down / 2f;

                Time.timeScale = down;
                levelInfoText.text = "timeScale: " + Time.timeScale + "  level: " + GameManager.Instance.currLevel;
                break;
            case ADD_STAR:
                GameManager.Instance.User.StarInfo.AddStar(50, TrackGotSource.Cheat);
                break;
            case RESET_STAR:
                // Reducing by the current star count brings stars to zero; RESET_CASH and the
                // start-prop and spoon resets use the same pattern.
                GameManager.Instance.User.StarInfo.ReduceStar(GameManager.Instance.User.StarInfo.Star, UseStarSourceType.Cheat);
                break;
            case ADD_CASH:
                GameManager.Instance.User.AddCash(10000, TrackGotSource.Cheat);
                break;
            case ADD_LIFE:
                GameManager.Instance.User.EnergyStatus.AddEnergy(1, TrackGotSource.Cheat, false);
                break;
            case MINUS_LIFE:
                GameManager.Instance.User.EnergyStatus.ReduceEnergy(1);
                break;
            case GET_SKIN:
                // Input is the skin id; the same call is used for each skin variant in
                // GOT_ALL_SKINS.
                GameManager.Instance.User.GetSkin(_inputField.text, TrackGotSource.Cheat, true);
                break;
            case TASK_UNLOCK_CHAR_CHECK:
                //任务锁定人物检测
                TaskConfig.Current.CheckCharacterConfig();
                CharacterInfoConfig.Current.CheckTaskUnlock();
                break;
            case PLAY_LEVEL:
                {
                    PlayLevel();
                }
                break;
            case SHOW_GAMEOBJECT:
                {
                    string goName = _inputField.text;
                    // Empty input and names that GameObject.Find does not find are ignored without
                    // feedback; HIDE_GAMEOBJECT below does the same.
                    if (goName != string.Empty)
                    {
                        GameObject foundObject = GameObject.Find(goName);
                        if (foundObject != null)
                        { foundObject.SetActive(true); }
                    }
                }
                break;
            case HIDE_GAMEOBJECT:
                {
                    string goName = _inputField.text;
                    if (goName != string.Empty)
                    {
                        GameObject foundObject = GameObject.Find(goName);
                        if (foundObject != null)
                        { foundObject.SetActive(false); }
                    }
                }
                break;
            case PLAY_Next_LEVEL:
                {
                    LevelRobot.Instance.PlayNextLevel();
                }
                break;
            case CLOSE_CHEAT:
                // Deletes the local data file only when an MTCheat instance exists.
                if (MTCheat.Instance != null)
                {
                    MTCheat.Instance.DeleteLocalDataFile();
                }
                break;
            case RESTART_CURRENT_LEVEL:
                GameManager.Instance.GotoLevelScene(GameManager.Instance.currLevel);
                break;
            case SET_MOVES:
                SetMoves();
                break;
            case SHUFFLE:
                // Shuffles only when the board accepts input, stopping guide animations first; the
                // panel closes either way.
                LevelController controller = LevelController.Current;
                if (controller != null)
                {
                    if (controller.IsOperatable(true))
                    {
                        controller.StopGuideActions();
                        controller.DoShuffle();
                    }
                }

                OnClose();
                break;
            case COMBO:
                comboAnim = _inputField.text;
                break;
            case NOTIVE_SWAP:
                LevelController ctrl = LevelController.Current;
                if (ctrl != null)
                {
                    if (ctrl.IsOperatable(true))
                    {
                        // Picks a random swappable pair inside the grid's active range; the hint
                        // plays and the panel closes only when a pair exists.
                        SwapablePair pair = Engine.Instance.GetRandomSwapablePairs(Engine.Instance.grid, Engine.Instance.grid.activeRange);
                        if (pair != null)
                        {
                            ctrl.ShowSwapHintAnim(pair);
                            OnClose();
                        }
                    }
                }

                break;
            case RESET_CASH:
                GameManager.Instance.User.ReduceCash(GameManager.Instance.User.Cash, UseCashSourceType.Cheat, "-1");
                break;
            case ADD_STRIPE:
                GameManager.Instance.User.AddStartProp(StartPropType.Stripe, 10, TrackGotSource.Cheat);
                break;
            case ADD_SQUARE:
                GameManager.Instance.User.AddStartProp(StartPropType.Square, 10, TrackGotSource.Cheat);
                break;
            case ADD_COLOR:
                GameManager.Instance.User.AddStartProp(StartPropType.ColorBomb, 10, TrackGotSource.Cheat);
                break;
            case RESET_STRIPE:
                GameManager.Instance.User.ReduceStartProp(StartPropType.Stripe, GameManager.Instance.User.GetStartProp(StartPropType.Stripe, true), TrackGotSource.Cheat);
                break;
            case RESET_SQUARE:
                GameManager.Instance.User.ReduceStartProp(StartPropType.Square, GameManager.Instance.User.GetStartProp(StartPropType.Square, true), TrackGotSource.Cheat);
                break;
            case RESET_COLOR:
                GameManager.Instance.User.ReduceStartProp(StartPropType.ColorBomb, GameManager.Instance.User.GetStartProp(StartPropType.ColorBomb, true), TrackGotSource.Cheat);
                break;
            case ADD_SPOON:
                GameManager.Instance.User.AddProp(PropsType.Spoon, 10, TrackGotSource.Cheat);
                break;
            case RESET_SPOON:
                GameManager.Instance.User.ReduceProp(PropsType.Spoon, GameManager.Instance.User.GetProp(PropsType.Spoon, true), TrackGotSource.Cheat);
                break;
            case SHOW_JAM_WIN:
                LevelController.Current.CheatShowJammingWin();
                OnClose();
                break;
            case WIN_GAME:
                LevelController.Current.CheatWin();
                OnClose();
                break;
            case SET_SEED:
                try
                {
                    // Bad input throws and the field is reset to the current debug seed, so the
                    // user sees the value still in force.
                    LevelController.diffCtrler.debugSeed = Convert.ToInt32(_inputField.text);
                }
                catch (Exception)
                {
                    _inputField.text = LevelController.diffCtrler.debugSeed.ToString();
                }
                break;
            case CHANGE_CONTROL_CHARACTOR:
                MapManager.Current.currControlCharactorId = (_inputField.text);
                break;
            case CHANGE_CHEAT_VIEW_ACTIVE:
                Cheat.Current.ShowView = !Cheat.Current.ShowView;
                break;
            case CHANGE_CHEAT_INFO_ACTIVE:
                Cheat.Current.ChangeInfoActive();
                break;
            case UNLIMITED_ENERGY_TIME:
                // Input is the amount of unlimited-energy time to add; the status is then
                // refreshed with the same source.
                int time = Convert.ToInt32(_inputField.text);
                GameManager.Instance.User.EnergyStatus.AddUnLimitTime(time, TrackGotSource.Cheat);
                GameManager.Instance.User.EnergyStatus.UpdateUnlimitedEnergyTime(TrackGotSource.Cheat);
                break;
            case SHOW_CELL_DIRECTION:
                LevelController.Current.CheatShowDirection();
                OnClose();
                break;
            case SHOW_MULTIDROP_INFO:
                {
                    string str;
                    // Writes a diagnostic into commonText, or a message saying which of the
                    // generator manager or multi-drop mode is missing.
                    ItemGeneratorManager gManager = LevelController.Current.level.ItemGeneratorManager;
                    if (gManager != null)
                    {
                        MultiDropMode target = gManager.multiDropMode;
                        if (target != null)
                        {
                            str = target.GetDebugInfo();
                        }
                        else str = "MultiDropMode not Found !!!";

                    }
                    else str = "Cannot find new Generator !!!";

                    commonText.text = str;
                }
                break;
            case NOT_SAVE_USER_DATA:
                saveUserData = false;
                break;
            case SYNC_USER_DATA:
                GameManager.Instance.MarkUserDataSyncIsDirty();
                break;
            case CHANGE_USER_FAILED:
                pullUserFailed = !pullUserFailed;
                break;
            case CHECK_TUTOR_IMAGE:
                {
                    string result;
                    // Shows the result text either way; failures use the extra -1 argument.
                    if (TutorManager.Instance.CheckTutorImage(out result))
                    { PromptInfo.Current.ShowPrompt(result); }
                    else { PromptInfo.Current.ShowPrompt(result, -1); }


                    break;
                }
            case RESET_USER_DATA_LOCAL:
                {
                    // Resets the user and the sync-choice data locally, then quits so the game
                    // restarts from the reset state.
                    GameManager.Instance.User.Reset();
                    UserSyncChooseBox.ResetData();

                    GameManager.Instance.QuitGameWithAlert(PopupPanelType.Alert_ResetUserData, "Reset User Data Only Local");
                    break;
                }
            case 	FINISH_TASK:
                {

                    // Skipped inside a level; logging is muted during the recursive finishing and
                    // restored to its previous state, then map views and the wishing tree are
                    // refreshed.
                    if (GameManager.Instance.CurrSceneType == SceneType.LevelScene) return;
                    var logEnabled = Debug.logger.logEnabled;
                    Debug.logger.logEnabled = false;
                    SetTaskFinishStatus(_inputField.text);
                    MapManager.Current.UpdateViews();
                    EventManager.ExecuteEvent("WishingTree_ReFrush_Event");
                    Debug.logger.logEnabled = logEnabled;
                }
                break;
            case CHANGE_VIEW_ALL_SKINS:
                {
                    GameManager.Instance.viewAllSkins = !GameManager.Instance.viewAllSkins;
                }
                break;
            case GOT_ALL_SKINS:
                {
                    var logEnabled = Debug.logger.logEnabled;
                    Debug.logger.logEnabled = false;
                    // Grants every variant of every skin, using ids of the form "<skin
                    // id>_<variant key>"; logging is muted for the bulk grant and restored
                    // afterward.
                    foreach (var item in SkinConfig.Current.skinItems)
                    {
                        Dictionary<int, SkinInfoItem> infoItems = SkinConfig.Current.GetSkinInfoItemsBySkinID(item.Key);
                        foreach (var info in infoItems)
                        {
                            GameManager.Instance.User.GetSkin(item.Value.id + "_" + info.Key, TrackGotSource.Cheat,true);
                        }
                    }
                    Debug.logger.logEnabled = logEnabled;
                }
                break;
            case VID_VISIT:
                {
                    HopEnvController.Current.StartVisit(_inputField.text);
                }
                break;
            case CHANGE_CONTROL_CHARACTOR_MOVE:
                {
                    cheatMove = !cheatMove;
                }
                break;
            case CUTSCENE_TUTOR_COMPLETE:
                // Marks tutorial ids 0 through 49 completed, fifty ids in all.
                for (int i = 0; i < 50; i++)
                {
                    GameManager.Instance.User.AddCompletedTutorialId(i);
                }
                break;
            case CHECK_MAPCONFIG:
                MapConfigCheck();
                break;
            case RESET_GIFT_INDEX:
                {
                    GameManager.Instance.User.StarInfo.GiftIndex = 0;
                    break;
                }
            case SIM_ROOM_COMPLETE:
                // Runs as a coroutine because the screen can only be read at the end of the frame.
                StartCoroutine(TakeScreenShot());
                break;
            case SET_WISHING_TREE_TAPS_COUTN:
                // Sets the tap count and then fires the wishing-tree refresh event so the tree
                // redraws.
                SetWishingTreeTapsCount();
                EventManager.ExecuteEvent("WishingTree_ReFrush_Event");
                break;
            case TEST_NOTI:
                string s = _inputField.text;
                // Input is the delay passed to TestNotification; Convert.ToInt32 throws on
                // non-numeric text.
                int delay = Convert.ToInt32(s);
                NotificationManager.Instance.TestNotification(delay);
                break;
            case SET_NOTIFICATION:
                {
                    // Trailing number is taken as the delay: "Hello world 30" sends "Hello world"
                    // after 30 seconds; "Hello world" keeps the whole text with the default 10,
                    // because "world" is not an integer; a trailing space gives no split.
                    int delaySeconds = 10;
                    string message = MiscUtils.DecodeUTF16(_inputField.text);
                    int split = message.LastIndexOf(' ');
                    if (split > 0 && split < message.Length - 1)
                    {
                        string delayText = message.Substring(split + 1);
                        int seconds;
                        if (int.TryParse(delayText, out seconds))
                        {
                            delaySeconds = seconds;
                            message = message.Substring(0, split);
                        }
                    }

                    NotificationManager.Instance.ScheduleLocalNotification(-1, message, delaySeconds);
                    OnClose();
                }
                break;
            case ADD_UNICODE_PREFIX:
                // Appends the literal characters \U000 to the input, as a prefix the user
                // completes; SET_NOTIFICATION passes the input through MiscUtils.DecodeUTF16.
                _inputField.text += "\\U000";
                break;
            case SHOW_ACHIVEMENT:
                UnitySocial.Instance.ShowAchievementsUI();
                break;
            case SIMPLE_HTTP_SERVER:
                // Serves Application.persistentDataPath on port 8888; repeat clicks reuse the
                // instance and start it only when it is not already running.
                if (_httpServer == null)
                {
                    _httpServer = new QuabeRex.Net.SimpleHTTPServer(Application.persistentDataPath, 8888, 1);
                }
                if (!_httpServer.IsRunning)
                {
                    _httpServer.Start();
                }
                break;
            case SET_GIFT_CD:
                {
                    DiamondPayConfig.Current.Cheat_ScaleColdDownTime(_inputField.text);
                }
                break;
            case ADDLOCALMAIL:
                {
                    MailManager.CheatMail(_inputField.text);
                }
                break;
            case CHANGE_SKIN_PLAY_ANIM:
                {
                    changeSkinPlayAnim = !changeSkinPlayAnim;
                }
                break;
            case Show_Video_ADS:
                {
                    // Shows a rewarded video only when one is cached; the result callback ignores
                    // the outcome.
                    if (HopVideoAds.instance.IsCached())
                    {
                        HopVideoAds.instance.Show((succ) =>
                        {

                        }, null);
                    }
                }
                break;
            case Show_ADS_INTERSTITIAL:
                {
                    // Shows an interstitial at the LevelWin position only when one is cached; the
                    // outcome is ignored.
                    if (HopVideoAds.instance.IsCachedInterstitial())
                    {
                        HopVideoAds.instance.ShowInterstitial(AdsPosition.LevelWin, (succ) =>
                        {

                        });
                    }
                }
                break;
            case AUTO_PLAY_CUTSCENE:
                {
                    CutsceneSim.StartPlay(_inputField.text);
                }
                break;
            case TEST_SWEARWORD_BETA:
                {
                    // Runs the input through the beta swear-word filter and shows the filtered
                    // text in an alert.
                    string target = SwearWordsConfig.Current.SwearWordsFilter_beta(_inputField.text);
                    AlertInfo info = new AlertInfo();
                    info.content = target;
                    PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info);
                }
                break;
            case CONSOLE_ID:
                ConsoleId();
                break;
            case DAILYBONUS_OPEN:
                {
                    dailyBonusAlwaysOpen = true;
                    break;
                }
            case CHECK_SKINSCONFIG:
                CheckGameConfig.CheckAreaId();
                break;
            case CHANGE_TEST_BUBBLE_INDEX:
                {
                    int index;
                    // Non-numeric input sets index -1.
                    if (int.TryParse(_inputField.text, out index))
                    {
                        TestSpeechBubble.Curr.SetTestIndex(index);
                    }
                    else
                    {
                        TestSpeechBubble.Curr.SetTestIndex(-1);
                    }
                    break;
                }
            case SET_EDIROT_VERSION:
                {
                    // int.Parse throws on non-numeric text before CONF_DATA_VERSION is changed.
                    Debug.LogError(int.Parse(_inputField.text));
                    GameConfig.CONF_DATA_VERSION = int.Parse(_inputField.text);
                    break;
                }
            case Check_Texture_Memory:
                {
                    ResourceCheckManager.Instance.Init(_inputField.text);
                    break;
                }
            case Run_Robot_Check_Texture_Memory:
                {
                    // Empty or non-numeric input runs the robot with step 1.
                    int step = 1;
                    if (!string.IsNullOrEmpty(_inputField.text) && !int.TryParse(_inputField.text, out step))
                    {
                        step = 1;
                    }
                    ResourceCheckManager.Instance.RunRobot(step);
                    break;
                }
            case SET_DAILY_PASS_LEVEL_COUNT:
                {
                    GameManager.Instance.User.GetDataModel<DailyPassLevelCountUserModel>().CheatSetDailyPassLevelCount(_inputField.text);
                    break;
                }
            case SET_PLAY_TIMES:
                {
                    // Input N sets PlayCount to max(0, N-1) before restarting: N = 3 stores 2, and
                    // 0 or bad input stores 0; the seed label is refreshed before the restart.
                    int runNumber = 0;
                    int.TryParse(_inputField.text, out runNumber);
                    GameManager.Instance.CurrLevelStatus.PlayCount = Mathf.Max(0, runNumber - 1);
                    UpdateSeedInfo();
                    OnClose();
                    LevelController.Current.CheatRestart();
                    break;
                }
            case CHANGE_LEVEL_ROBOTSTATE:
                LevelRobot.Instance.SwitchVisibleState();
                break;
            case SHOW_COORD:
                {
                    // Toggles an existing coordinate overlay; otherwise creates one at the root of
                    // the first Grid, at z = -20, sized with the level's scale and the grid's row
                    // and column spans.
                    CheatItemCoord coordOverlay = UnityEngine.Object.FindObjectOfType<CheatItemCoord>();
                    if (coordOverlay == null)
                    {
                        coordOverlay = AssetUtility.InstantiatePrefab("Popup/CheatShowCoord").GetComponent<CheatItemCoord>();
                        Transform levelTransform = UnityEngine.Object.FindObjectOfType<Grid>().transform.root;
                        coordOverlay.transform.position = new Vector3(levelTransform.position.x, levelTransform.position.y, -20);
                        GridModel model = LevelController.Current.currGridView.model;
                        coordOverlay.Init(levelTransform.localScale.x, levelTransform.localScale.y, model.rowSpan, model.colSpan);
                    }
                    else
                    {
                        coordOverlay.gameObject.SetActive(!coordOverlay.gameObject.activeSelf);
                    }
                }
                break;
            case FAKE_USER_CHOOSE:
                {
                    // Feeds a full server-type serialization of the local user into the
                    // sync-choice cache, so the choose dialog can be tried without a real server
                    // copy.
                    UserSyncChooseBox.UpdateCacheServerJS(MTJSON.Deserialize(GameManager.Instance.User.SerializeToJson(UserDataSerializeType.ServerFull).ToString()));
                    OnClose();
                    break;
                }
            case SAVEMONEY_ADD_MONEY:
                {
                    int money = 0;
                    // Bad input adds 0; data is saved only when the activity has a user model.
                    int.TryParse(_inputField.text, out money);

                    SaveMoneyActivityUserModel saveModel = (SaveMoneyActivityUserModel)ActivityManager.Instance.GetController(ActivityType.DailyEvent_SaveMoney).GetUserModel();
                    if (saveModel != null)
                    {
                        saveModel.AddMoney(money);
                        GameManager.Instance.SaveData();
                    }
                }
                break;
            case BALLOON_ADD_BOMB:
                {
                    // Runs only while the balloon activity is Started; the input replaces
                    // bombCache rather than adding to it, and the map-entry hook is rerun so it
                    // takes effect.
                    BalloonActivityController balloon = ActivityManager.Instance.GetController<BalloonActivityController>(ActivityType.DailyEvent_Balloon_A);
                    if (balloon != null && balloon.GetPeriod() == ActivityPeriod.Started)
                    {
                        //添加炸弹
                        BalloonActivityUserModel ballModel = balloon.GetUserModel() as BalloonActivityUserModel;

                        int bombAdd = 0;
                        int.TryParse(_inputField.text, out bombAdd);

                        ballModel.bombCache = bombAdd;
                        balloon.OnFinishedEnterMapScene(GameManager.Instance.User.CurrentMap, false);
                        // A negative value also resets the shown rank and index and rebuilds the
                        // rank list.
                        if (bombAdd < 0)
                        {
                            //恢复排行榜展示
                            ballModel.lastShownRank = 0;
                            ballModel.lastShowIndex = 0;
                            ballModel.RefreshRankList();
                        }
                        OnClose();
                    }
                }
                break;
            case STREAK_SET_COUNT:
                {
                    LuckyStreakActivityController streak = ActivityManager.Instance.GetController<LuckyStreakActivityController>(ActivityType.DailyEvent_LuckyStreak);
                    // Runs only while the activity is Started; negative input is ignored, and
                    // non-numeric input parses to 0, which is accepted. The old count is kept in
                    // lastStreakCount before the new one is written.
                    if (streak != null && streak.GetPeriod() == ActivityPeriod.Started)
                    {
                        int count;
                        int.TryParse(_inputField.text, out count);
                        if (count >= 0)
                        {
                            LuckyStreakActivityUserModel streakModel = streak.GetUserModel() as LuckyStreakActivityUserModel;
                            streakModel.lastStreakCount = streakModel.streakCount;
                            streakModel.streakCount = count;
                            streak.OnFinishedEnterMapScene(GameManager.Instance.User.CurrentMap, false);
                            OnClose();
                        }
                    }

                }
                break;
            case REFRESH_MAP_DUCKS:
                // Runs only while the ducks activity is Started: ducks are hidden, regenerated and
                // shown, and both daily limits are cleared.
                if (ActivityManager.Instance.GetActivityPeriod(ActivityType.DailyEvent_Ducks) == ActivityPeriod.Started)
                {
                    FindDucksActivityMapDucksManager.instance.HideDucks(false);
                    FindDucksActivityMapDucksManager.instance.Refresh();
                    FindDucksActivityMapDucksManager.instance.ShowDucks();
                    ActivityManager.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks).ducksCountOneDay = 0;
                    ActivityManager.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks).hasAlertedMaxDuckCount = false;
                }
                break;
            case ADD_FOUND_DUCKS:
                if (ActivityManager.Instance.GetActivityPeriod(ActivityType.DailyEvent_Ducks) == ActivityPeriod.Started)
                {
                    int count;
                    int.TryParse(_inputField.text, out count);
                    // Adds to both the daily count and the cache, then lets the controller settle
                    // awards; the entry shows ducksCount modulo 5, so 12 shows 2.
                    if (count > 0)
                    {
                        ActivityManager.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks).ducksCountOneDay += count;
                        ActivityManager.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks).ducksCache += count;
                        ActivityManager.Instance.GetController<FindDucksActivityController>(ActivityType.DailyEvent_Ducks).UpdateDucksCountAndCheckSendAwards();

                        int show = ActivityManager.Instance.GetUserModel<FindDucksActivityUserModel>(ActivityType.DailyEvent_Ducks).ducksCount;

                        show %= 5;
                        FindDucksActivityEntry.Instance.SetDisplayCount(show);
                        OnClose();
                    }
                }
                break;
            case ADD_TOY_CAR_SCORE:
                // Runs only while the activity is Started; positive input is added to the score
                // and the personal award log is refreshed.
                if (ActivityManager.Instance.GetActivityPeriod(ActivityType.ToyCarEvent) ==
                    ActivityPeriod.Started)
                {
                    int count;
                    int.TryParse(_inputField.text, out count);
                    if (count > 0)
                    {
                        ActivityManager.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent)
                            .score += count;
                        ActivityManager.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent)
                            .UpdatePersonalAwardsLog();
                        OnClose();
                    }
                }
                break;
            case SET_FAKE_FRIENDS:
                int fakeFriendsCount = -1;
                // TryParse writes its result over the -1 start value, so non-numeric input passes
                // 0.
                int.TryParse(_inputField.text, out fakeFriendsCount);
                MapUISocial.SetFakeFriendsCount(fakeFriendsCount);
                break;
            case COLLECT_AWARDS_VIEW:
            {
                // Builds sample rewards from Halloween award set 3 plus one of each basic item
                // type, and shows them in the collect view.
                List<SystemAwardItem> awardItemList = new List<SystemAwardItem>();
                awardItemList.AddRange(HalloweenActivityConfig.Current.GetAwards(3));
                awardItemList.Add(new SystemAwardItem(SysteItemType.Prop, UserModel.GetSystemItemSubtype(SysteItemType.Prop, PropsType.Spoon.ToString()), 1));
                awardItemList.Add(new SystemAwardItem(SysteItemType.Diamond, string.Empty, 1));
                awardItemList.Add(new SystemAwardItem(SysteItemType.UnlimitEnergy, string.Empty, 30));
                awardItemList.Add(new SystemAwardItem(SysteItemType.Energy, string.Empty, 1));
                awardItemList.Add(new SystemAwardItem(SysteItemType.Star, string.Empty, 1));
                awardItemList.Add(new SystemAwardItem(SysteItemType.StartProp,
                    UserModel.GetSystemItemSubtype(SysteItemType.StartProp, StartPropType.Stripe.ToString()), 1));
                awardItemList.Add(new SystemAwardItem(SysteItemType.StartProp,
                    UserModel.GetSystemItemSubtype(SysteItemType.StartProp, StartPropType.Square.ToString()), 1));
                awardItemList.Add(new SystemAwardItem(SysteItemType.StartProp,
                    UserModel.GetSystemItemSubtype(SysteItemType.StartProp, StartPropType.ColorBomb.ToString()), 1));

                PopupPanelManager.Current.ShowCollectAwardsView(new CollectAwardsView.CollectAwardsViewData(awardItemList,
                    RewardBoxSourceType.ToyCarActivity, null, string.Empty));
            }
                break;
            case COLLECT_AWARDS_VIEW_WITHOUT_GET_REWARDS:
            {
                List<SystemAwardItem> awardItemList = new List<SystemAwardItem>();
                awardItemList.AddRange(HalloweenActivityConfig.Current.GetAwards(3));
                awardItemList.AddRange(HalloweenActivityConfig.Current.GetAwards(3));
                SystemAwardItem diamond = new SystemAwardItem(SysteItemType.Diamond, string.Empty, 1);
                SystemAwardItem unlimitEnergy = new SystemAwardItem(SysteItemType.UnlimitEnergy, string.Empty,
                    30);
                SystemAwardItem star = new SystemAwardItem(SysteItemType.Star, string.Empty, 1);
                awardItemList.Add(new SystemAwardItem(SysteItemType.Prop, UserModel.GetSystemItemSubtype(SysteItemType.Prop, PropsType.Spoon.ToString()), 1));
                awardItemList.Add(diamond);
                awardItemList.Add(unlimitEnergy);
                awardItemList.Add(new SystemAwardItem(SysteItemType.Energy, string.Empty, 1));
                awardItemList.Add(star);
                awardItemList.Add(new SystemAwardItem(SysteItemType.StartProp,
                    UserModel.GetSystemItemSubtype(SysteItemType.StartProp, StartPropType.Stripe.ToString()), 1));
                awardItemList.Add(new SystemAwardItem(SysteItemType.StartProp,
                    UserModel.GetSystemItemSubtype(SysteItemType.StartProp, StartPropType.Square.ToString()), 1));
                awardItemList.Add(new SystemAwardItem(SysteItemType.StartProp,
                    UserModel.GetSystemItemSubtype(SysteItemType.StartProp, StartPropType.ColorBomb.ToString()), 1));
                // Delay entries are registered on the gold, energy and star property views with
                // float.MaxValue and the diamond, unlimited-energy and star amounts, then passed
                // into the view data.
                PropertyViewDelayInfo<int> goldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, diamond.num, false);
                PropertyViewDelayInfo<EnergyStruct> energyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(unlimitEnergy.num), false);
                PropertyViewDelayInfo<int> starDelayInfo = UserInfo.Current.starPropertyView.AddDelayInfo(float.MaxValue, star.num, false);
                
                
                PopupPanelManager.Current.ShowCollectAwardsView(new CollectAwardsView.CollectAwardsViewData(awardItemList, goldDelayInfo, energyDelayInfo, starDelayInfo, RewardBoxSourceType.ToyCarActivity, null, "TestIntroduce", true, "TestTitle", "Assets/Art/AbResources/Activity/DailyEventSnowBall/ActorSpineAward.prefab"));
            }
                break;
            case COLLECT_AWARDS_VIEW_WITH_GET_REWARDS:
            {
                List<SystemAwardItem> awardItemList = new List<SystemAwardItem>();
                awardItemList.AddRange(HalloweenActivityConfig.Current.GetAwards(3));
                awardItemList.AddRange(HalloweenActivityConfig.Current.GetAwards(3));
                awardItemList.Add(new SystemAwardItem(SysteItemType.StartProp,
                    UserModel.GetSystemItemSubtype(SysteItemType.StartProp, StartPropType.Stripe.ToString()), 1));
                awardItemList.Add(new SystemAwardItem(SysteItemType.StartProp,
                    UserModel.GetSystemItemSubtype(SysteItemType.StartProp, StartPropType.Square.ToString()), 1));
                awardItemList.Add(new SystemAwardItem(SysteItemType.StartProp,
                    UserModel.GetSystemItemSubtype(SysteItemType.StartProp, StartPropType.ColorBomb.ToString()), 1));
                awardItemList.Add(new SystemAwardItem(SysteItemType.Energy, string.Empty, 1));
                awardItemList.Add(new SystemAwardItem(SysteItemType.UnlimitedStartProp, UserModel.GetSystemItemSubtype(SysteItemType.UnlimitedStartProp, StartPropType.Stripe.ToString()), 100));
                awardItemList.Add(new SystemAwardItem(SysteItemType.UnlimitedStartProp, UserModel.GetSystemItemSubtype(SysteItemType.UnlimitedStartProp, StartPropType.Square.ToString()), 100));
                awardItemList.Add(new SystemAwardItem(SysteItemType.UnlimitedStartProp, UserModel.GetSystemItemSubtype(SysteItemType.UnlimitedStartProp, StartPropType.ColorBomb.ToString()), 100));

                // Previews the open-gift view with two copies of Halloween award set 3, start
                // props, energy and 100 of each unlimited start prop.
                OpenGiftView.Data data = new OpenGiftView.Data(awardItemList,
                   "UIRewardAnimation/DeepLinkAward", null, null, null, "testIntroduce", true, "TestTitle", "Assets/Art/AbResources/Activity/DailyEventSnowBall/ActorSpineAward.prefab");
                PopupPanelManager.Current.ShowOpenGiftView(data);
            }
                break;
            case OVEN_COMPELETE:
                // Completes the baking event in the level log; the oven UI is updated only when
                // one exists.
                LevelController.Current.levelLog.CheatCompeleteBakingEvent();
                if (LevelOvenUI.current != null)
                {
                    LevelOvenUI.current.CheatCompelete();
                }
                break;
            case USER_MODEL_MONITOR:
            {
                UserDataMonitor.Instance.SwitchSelf();
            }
                break;
            case ADD_ICECREAM:
                // Runs only while the food-truck activity is Started; AddFood is called once per
                // unit, so input 5 calls it five times.
                if (ActivityManager.Instance.GetPeriod(ActivityType.DailyEvent_FoodTruck_B) ==
                    ActivityPeriod.Started)
                {
                    int icecreamToAdd;
                    int.TryParse(_inputField.text, out icecreamToAdd);
                    if (icecreamToAdd > 0)
                    {
                        FoodTruckActivityController foodController =
                            ActivityManager.Instance.GetController<FoodTruckActivityController>(
                                ActivityType.DailyEvent_FoodTruck_B);
                        for (int i = 0; i < icecreamToAdd; i++)
                        {
                            foodController.AddFood();
                        }

                        OnClose();
                    }
                }

                break;
            case SET_CAKE_TYPE:
            {
                if (ActivityManager.Instance.GetPeriod(ActivityType.HappyCooking) ==
                    ActivityPeriod.Started)
                {
                    int cakeType;
                    int.TryParse(_inputField.text, out cakeType);
                    // Only cake types 1 through 5 are accepted; other or non-numeric input leaves
                    // the setting unchanged.
                    if (cakeType >= 1 && cakeType <= 5)
                    {
                        BakeActivityController bakeActivity =
                            ActivityManager.Instance.GetController<BakeActivityController>(
                                ActivityType.HappyCooking);
                        bakeActivity.cakeGroupForCheat = cakeType;
                        OnClose();
                    }
                }
            }

                break;
            case SET_CAKE_COUNT_CUR_DAY:
            {
                if (ActivityManager.Instance.GetPeriod(ActivityType.HappyCooking) ==
                    ActivityPeriod.Started)
                {
                    int cakeCountToSet;
                    // Non-numeric input sets the daily count to 0; the max-count alert flag is
                    // cleared so it can show again.
                    int.TryParse(_inputField.text, out cakeCountToSet);
                    ActivityManager.Instance.GetUserModel<BakeActivityUserModel>(
                        ActivityType.HappyCooking).cakesCountOneDay = cakeCountToSet;

                    ActivityManager.Instance.GetUserModel<BakeActivityUserModel>(
                     ActivityType.HappyCooking).hasAlertedMaxCakeCount = false;
                }
            }

                break;
            case SHOW_DUCK_POINT:
                // Shows duck points only when the map ducks manager exists; the panel closes
                // either way.
                if (FindDucksActivityMapDucksManager.instance != null)
                    FindDucksActivityMapDucksManager.instance.CheatShowDuckPoints();

                OnClose();
                break;
            case HALLOWEEN_LEVEL_WIN:
            {
                // Both Halloween cases look up the controller and close the panel even when the
                // activity is absent.
                HalloweenActivityController activity =
                    ActivityManager.Instance.GetController<HalloweenActivityController>(ActivityType.Halloween_Event_A);
                if (activity != null)
                {
                    activity.CheatWinLevelInMapScene();
                }
                OnClose();
            }
                break;
            case HALLOWEEN_LEVEL_LOSE:
            {
                HalloweenActivityController activity =
                    ActivityManager.Instance.GetController<HalloweenActivityController>(ActivityType.Halloween_Event_A);
                if (activity != null)
                {
                    activity.CheatLoseLevelInMapScene();
                }
                OnClose();
            }
                break;
            case BOARDGAME_ADD_ROOL:
            {
               int roolAdd = 0;
               // Non-numeric input leaves roolAdd at 0, so no awards are granted, and
               // gameBoardRoolNum is set to 1.
               if (!int.TryParse(_inputField.text, out roolAdd))
                { 
                    gameBoardRoolNum = 1;
                }

                BoardGameActivityController board =
                    ActivityManager.Instance.GetController<BoardGameActivityController>(ActivityType.BoardGame);
                if (board != null)
                {
                    BoardGameActivityUserModel userMode = (BoardGameActivityUserModel)board.GetUserModel();
                    // One GotPassLevelAward call per requested roll: input 3 grants three.
                    for (int i = 0; i < roolAdd; i++)
                    {
                        board.GotPassLevelAward();
                    }
                }
            }
                break;
            case BOARDGAME_SET_ROOL_NUM:
            {
                // TryParse writes into the static field directly; failure stores 0.
                if (!int.TryParse(_inputField.text, out gameBoardRoolNum))
                {
                    gameBoardRoolNum = 0;
                }
            }
                break;
            case BOARDGAME_SET_POLICY:
            {
                gameBoardPolicy = _inputField.text;
            }
                break;
            case BOARDGAME_SET_RANDOM_RES:
            {
                 gameBoardRandomRes = _inputField.text;
            }
                break;
            case SNOWBALL_SET_BALL_NUM:
            {
                if (!int.TryParse(_inputField.text, out snowBallBallNum))
                {
                    snowBallBallNum = 0;
                }
            }
                break;
            case SNOWBALL_SET_OPERATE_COUNT:
            {
                int defaultOperateCount;
                // Non-numeric input leaves operateCount untouched; negative values are clamped to
                // 0.
                if (int.TryParse(_inputField.text, out defaultOperateCount))
                    SnowBallActivityConfig.Instance.staticItem.operateCount = Math.Max(defaultOperateCount, 0);
            }
                break;
            //添加道具
            case ADD_UNLIMITED_START_PROP:
            {
                string inputStr = _inputField.text; 
                // Expects "type:seconds", e.g. "2:1800" gives Square for 1800 seconds; anything
                // else shows an alert with examples. Negative seconds are passed on unchanged.
                string[] inputPropStr = inputStr.Split(':');
                int typeNumber = 1;
                int durationSeconds = 0;


                if (inputPropStr.Length != 2 || !int.TryParse(inputPropStr[0], out typeNumber) || !int.TryParse(inputPropStr[1], out durationSeconds))
                {
                    AlertInfo info = new AlertInfo();
                    info.content = string.Format("\n举例：\n1:60为增加条纹炸弹1分钟\n2:1800为增加方炸弹三十分钟\n3:-60为减少彩虹炸弹一分钟\n");
                    PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info);
                }
                else
                {
                   
                    // Type numbers other than 1, 2 or 3 fall back to Stripe.
                    StartPropType type = StartPropType.Stripe;
                    if (typeNumber == 1)
                    {
                        type = StartPropType.Stripe;
                    }
                    else if (typeNumber == 2) {

                        type = StartPropType.Square;
                    }
                    else if (typeNumber == 3)
                    {
                        type = StartPropType.ColorBomb;
                    }

                    SystemAwardItem startPropSmashAward = new SystemAwardItem(SysteItemType.UnlimitedStartProp, type, durationSeconds);
                    GameManager.Instance.User.GetAward(startPropSmashAward, TrackGotSource.Cheat);
                    break;
                }
                
                
            }
                break;
            case TIME_LIMITED_DECOR_ACTIVITY_ADD_INSPIRATION_200:
            {
                GameManager.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>().AddInspiration(200, AddInspirationSource.Cheat);
            }
                break;
            case TIME_LIMITED_DECOR_ACTIVITY_CLEAR_INSPIRATION:
            {
                GameManager.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>().ClearInspiration();
            }
                break;
            case SET_RANDOM_NPC_POINT:
                var arg = _inputField.text;
                if (string.IsNullOrEmpty(arg))
                {
                    AlertInfo alertInfo = new AlertInfo();
                    alertInfo.content = string.Format("请输入正确的点，格式是 两个被下划线连接的数字，例如：1_2");
                    PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, alertInfo);
                }
                else
                {
                    // Needs exactly two integer parts joined by '_'; "1_2" is stored, "1_2_3" or
                    // "a_2" shows the format alert.
                    var arr = arg.Split('_');
                    int x = 0;
                    int y = 0;
                    if (arr.Length == 2 && int.TryParse(arr[0], out x) && int.TryParse(arr[1], out y))
                    {
                        RandomNPCIdlePoint = arg;
                    }
                    else
                    {
                        AlertInfo alertInfo = new AlertInfo();
                        alertInfo.content = string.Format("请输入正确的点，格式是 两个被下划线连接的数字，例如：1_2");
                        PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, alertInfo);

                    }
                    
                }
                break;
            case FORCE_LEVEL_EDITOR_TRACK:
                // Sets a static flag on the level editor controller to true; this panel never
                // clears it.
                LevelEditor.LevelEditorController.forceSendTrack = true;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Taps count for the wishing tree; -1 means unset, and only positive input changes it.
    /// </summary>
    public static int wishingTapsCount = -1;
    /// <summary>
    /// Besides storing the count, marks the tree of the current map (House or Island) in
    /// visitInfoAddDic; other maps only get the count. Convert.ToInt32 throws on non-numeric input.
    /// </summary>
    private void SetWishingTreeTapsCount()
    {
        string s = _inputField.text;
        int tapsCount = Convert.ToInt32(s);
        if (tapsCount > 0)
        {
            wishingTapsCount = tapsCount;
            if (GameManager.Instance.User.CurrentMap == MapType.House)
            {
                GameManager.Instance.User.GetDataModel<WishingTreeModel>().visitInfoAddDic[WishingTreeModel.WishTreeType.House] = 1;
            }
            else if (GameManager.Instance.User.CurrentMap == MapType.Island)
            {
                GameManager.Instance.User.GetDataModel<WishingTreeModel>().visitInfoAddDic[WishingTreeModel.WishTreeType.Island] = 1;
            }
        }
    }

    #region 西米拉测试
    IEnumerator TakeScreenShot()
    {
        // Waiting for end of frame means the frame has been rendered, so ReadPixels captures it.
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        // Full-screen RGB24 capture without mipmaps, handed to RoomCompeleteBox through a static
        // field before the box is shown.
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();

        RoomCompeleteBox.screenShot = tex;
        PopupPanelManager.Current.ShowRoomCompeleteBox(string.Empty);
    }
    #endregion

    #region 数据检测
    /// <summary>
    /// Logs an error for each map object whose active-task lists name a task missing from
    /// TaskConfig (empty names are skipped), and for each closeup item with no non-empty object id.
    /// It touches no panel state.
    /// </summary>
    public static void MapConfigCheck()
    {
        foreach (string name in MapObjectConfig.Current.GetItemKeys())
        {
            MapObjectItem item = MapObjectConfig.Current.GetItem(name);
            for (int i = 0; i < item.activeTasks.Count; i++)
            {
                for (int j = 0; j < item.activeTasks[i].Count; j++)
                {
                    if (item.activeTasks[i][j] != string.Empty && TaskConfig.Current.GetItem(item.activeTasks[i][j]) == null)
                    {
                        MTDebug.LogError("[Cheat]MapConfigCheck: MapObjectItem activeTask = null! MapObjectItem = " + item);
                    }
                }
            }
        }

        foreach (string name in CloseupConfig.Current.GetItemKeys())
        {
            CloseupItem item = CloseupConfig.Current.GetItem(name);
            int count = 0;
            for (int i = 0; i < item.objectId.Count; i++)
            {
                if (!String.IsNullOrEmpty(item.objectId[i]))
                    count++;
            }
            if(count == 0)
            {
                MTDebug.LogError("[Cheat]MapConfigCheck: CloseupItem count == 0, item = " + item);
            }
        }
    }
    #endregion
    #region 逻辑方法
    #region 关卡相关
    /// <summary>
    /// Non-numeric input becomes 1; only positive values set the level's moves and close the panel.
    /// </summary>
    private void SetMoves()
    {
        string s = _inputField.text;

        int moves;
        if (!int.TryParse(s, out moves))
            moves = 1;

        if (moves > 0)
        {
            LevelController.Current.level.moves = moves;
            OnClose();
        }
    }
    #endregion
    #region 解锁地图块
    /// <summary>
    /// Resets level status only beyond the next playable level: with CurrMaxLevel 10, input 15
    /// resets to 15, and inputs up to 11 do nothing.
    /// </summary>
    private void UnlockLv()
    {
        string s = _inputField.text;
        int level = Convert.ToInt32(s);
        int nextLevel = GameManager.Instance.User.CurrMaxLevel + 1;
        if (level > nextLevel)
            GameManager.Instance.User.LevelStatus.Reset(level);
    }
    #endregion

    #region 设置教学
    /// <summary>
    /// Writes the step straight into TutorIndex; Convert.ToInt32 throws on non-numeric text.
    /// </summary>
    private void SetTutorial()
    {
        string s = _inputField.text;
        int step = Convert.ToInt32(s);
        GameManager.Instance.User.TutorIndex = step;
    }
    #endregion

    #region 设置Group
    /// <summary>
    /// Accepts -1 up to CONF_VERSIONS.Length - 1 (with four versions: -1 to 3); non-numeric input
    /// means 0. Every branch, failures included, ends in the quit alert carrying the tip.
    /// </summary>
    private void SetGroupId()
    {
        string s = _inputField.text;
        int curGroup = GameConfig.Instance.ReadLocalGroupId();
        int newGroup = 0;
        int.TryParse(s, out newGroup);
        string tip;
        if (newGroup != curGroup)
        {
            int length = GameConfig.CONF_VERSIONS.Length;
            if (newGroup < -1 || newGroup >= length)
            {
                tip = "Failed! The group ID range is [-1, " + (length - 1) + "].";
            }
            else if (GameConfig.Instance.WriteLocalGroupId(newGroup))
            {
                tip = "Successfully! The group ID(" + curGroup + " --> " + newGroup + "). Please restart the game.";
            }
            else
            {
                tip = "Failed! Can not save the new group ID.";
            }
        }
        else
        {
            tip = "The current group ID is already " + newGroup + ". Please input a new value.";
        }

        GameManager.Instance.QuitGameWithAlert(PopupPanelType.Alert_GroupIdChanged, tip);
    }
    #endregion

    /// <summary>
    /// 清除Button节点
    /// </summary>
    private void clearBg()
    {
        // Iterates from the last child down; Destroy takes effect at the end of the frame, so the
        // children still exist while the loop runs.
        for (int i = bg.childCount - 1; i >= 0; i--)
        {
            Transform t = bg.GetChild(i);
            Destroy(t.gameObject);
        }
    }
    /// <summary>
    /// 进入某个关卡
    /// </summary>
    private void PlayLevel()
    {
        string s = _inputField.text;
        int level = Convert.ToInt32(s);
        if (level < 1)
            level = 1;

        GameManager.Instance.GotoLevelScene(level);
        ActivityManager.Instance.OnLevelStart(GameManager.Instance.CurrLevelStatus);
    }

    /// <summary>
    /// Gathers the device identifier, Unity id, IMEI, Android id and advertising id into one local
    /// string.
    /// </summary>
    private void ConsoleId()
    {
        string retStr = QuabeRex.NativeUtil.GetDeviceIdentifier() + "\n";
        retStr += "UnityId:" + SystemInfo.deviceUniqueIdentifier + "\n";
        retStr += "IMEI:" + QuabeRex.NativeUtil.GetIMEI() + "\n";
        retStr += "AndroidID:" + QuabeRex.NativeUtil.GetAndroidID() + "\n";
        retStr += "GoogleAdvertisingId:" + QuabeRex.NativeUtil.GetGoogleAdvertisingId() + "\n";
    }
    #endregion

    #region 秘籍任务
    /// <summary>
    /// 让当前某任务递归完成
    /// </summary>
    /// <param name="_taskId">任务Id</param>
    public void SetTaskFinishStatus(string _taskId)
    {
        if (string.IsNullOrEmpty(_taskId))
        {
            AlertInfo info = new AlertInfo();
            info.content = string.Format("\n请输入任务ID\n任务ID可以不完整\n并且不区分大小写噢\nO(∩_∩)O~\n");
            PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info);
            return;
        }

        // Only the " b" suffix is removed for lookup; _taskId keeps it so the branch choice below
        // still sees it.
        string taskId = _taskId.Replace(" b", string.Empty);
        TaskItem tk = TaskConfig.Current.GetItem(taskId);
        if (tk == null)
        {
            //先内部搜索
            foreach (string id in TaskConfig.Current.items.Keys)
            {
                TaskInfo tskInfo = GameManager.Instance.User.GetTaskInfo(id);
                if (tskInfo.Status == TaskStatus.Finish)
                    continue;

                if (id.ToLower().Contains(taskId.ToLower()) || taskId.ToLower().Contains(id.ToLower()))
                {
                    taskId = id;
                    break;
                }
            }

            // taskId is unchanged only when no task matched, and then a not-found alert is shown.
            if (taskId == _taskId)
            {
                string content = string.Format("<color=#BA1F1F>\"{0}\"</color>任务不存在", _taskId);
                AlertInfo info = new AlertInfo();
                info.content = content;
                PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info);
            }
            else
            {
                string content = string.Format("\n没找到<color=#BA1F1F>\"{0}\"</color>\n想找<color=#05701C>\"{1}\"</color>?\n是的话点OK,不是的话点叉叉", _taskId, taskId);
                AlertInfo info = new AlertInfo();
                info.content = content;
                // OK reruns the whole process with the suggested id and refreshes the map and
                // wishing tree, as the FINISH_TASK case does.
                info.onEnsure = () =>
                {
                    SetTaskFinishStatus(taskId);
                    MapManager.Current.UpdateViews();
                    EventManager.ExecuteEvent("WishingTree_ReFrush_Event");
                };
                info.onClose = info.onCancel = () =>
                {
                    Debug.LogError(string.Format("\"{0}\" 任务不存在", _taskId));
                };
                PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, info, AlertType.CloseOK);
            }
            return;
        }

        //输入taskId + ‘b’表示先完成子任务
        if (_taskId.EndsWith(" b"))
        {
            TaskItem tkItem = TaskConfig.Current.GetItem(taskId);
            foreach (string str in tkItem.activeTaskArr)
            {
                SetTaskFinishStatus(str);
            }
        }
        else
        {
            UserModel user = GameManager.Instance.User;
            TaskInfo tkInfo = user.GetTaskInfo(taskId);
            // Already finished tasks return at once; this stops the recursion from redoing
            // children reached along more than one path.
            if (tkInfo.Status == TaskStatus.Finish)
                return;

            //完成自己，暂时不设置gift index
            tkInfo.SetStatus(TaskStatus.Finish, true);
            // Children with no task info are skipped; each other child recurses and finishes its
            // own children.
            for (int i = 0; i < tk.activeTaskArr.Count; i++)
            {
                TaskInfo childInfo = user.GetTaskInfo(tk.activeTaskArr[i]);
                if (childInfo != null)
                {
                    SetTaskFinishStatus(childInfo.Id);
                }
            }
        }
    }
    #endregion
}
