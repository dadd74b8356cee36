/*
 * Runs the board game activity: it awards rolls for level wins and for the first login of each
 * local day, picks the policy at start, and decides which cutscene, alert or main UI opens on its
 * own when the map shows. The per-user state lives in _userModel, which also decides when the
 * activity may close. CheckBlockMapSceneAutoShow handles at most one item per call and resets the
 * auto-play cutscene type, while OnCutsceneCompleted clears that type and reopens the main UI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

public class BoardGameActivityController : ActivityController 
{
    /// <summary>
    /// メインUIのアセットのパス。
    /// </summary>
    public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/BoardGame/BoardGameMain.prefab";

    /// <summary>
    /// ロールUIのアセットのパス。
    /// </summary>
    public const string RANDOM_UI_PREFAB = "Assets/Art/AbResources/Activity/BoardGame/BoardGameRandomView.prefab";

    /// <summary>
    /// 紹介UIのアセットのパス。
    /// </summary>
    public const string INTRO_UI_PREFAB = "Assets/Art/AbResources/Activity/BoardGame/BoardGameDescription.prefab";

    /// <summary>
    /// ボタンのアセットのパス。
    /// </summary>
    public const string ENTRY_PREFAB = "Assets/Art/AbResources/Activity/BoardGame/BoardGameEventEntry.prefab";

    /// <summary>
    /// ボタンのアセットのパス。
    /// </summary>
    public const string LV_BTN_IMG = "Assets/Art/AbResources/Activity/BoardGame/BoardGame_LevelIcon.png";

    /// <summary>
    /// マスアセットの格納フォルダ。
    /// </summary>
    public const string CELL_PATH = "Assets/Art/AbResources/Activity/BoardGame/Board/{0}.prefab";

    /// <summary>
    /// Cutsceneアセットの格納フォルダ。
    /// </summary>
    public const string CUTSCENE_PATH = "Assets/Art/AbResources/Activity/BoardGame/Cutscenes/{0}.prefab";

    /// <summary>
    /// 获得系统奖励的物品界面
    /// </summary>
    public const string SYSTEMITEM_AWARD_VIEW = "Assets/Art/AbResources/Activity/BoardGame/BoardGameActivitySystemAwardItemView.prefab";

    /// <summary>
    /// Holds rolls, daily counters, policy, board step and cutscene flags; GetUserModel hands this
    /// same instance out.
    /// </summary>
    private BoardGameActivityUserModel _userModel = new BoardGameActivityUserModel();

    /// <summary>
    /// -1 means no cutscene is waiting; only values above zero are played, by
    /// CheckBlockMapSceneAutoShow.
    /// </summary>
    public int AutoPlayCutsceneType
    {
        get
        {
            return _autoPlayCutsceneType;
        }
        set
        {
            _autoPlayCutsceneType = value;
        }
    }

    private int _autoPlayCutsceneType = -1;

    /// <summary>
    /// The main UI has shown by itself since the map last showed.
    /// </summary>
    private bool _isMainUIAutoShown = false;

    /// <summary>
    /// Builds "{id}.{version}", for example id 12 and version 3 give "12.3", so that each round of
    /// the same activity gets its own tracking key.
    /// </summary>
    public string UnitId()
    {
        // Type.id(回ごとに)
        return string.Format("{0}.{1}", GetConfig().Id, _userModel.Version);
    }

    /// <summary>
    /// ロール獲得。
    /// </summary>
    public void GotPassLevelAward()
    {
        // A roll is added only while the day's win count is below the cap. The win that reaches
        // the cap exactly sets the notice flag once, and later wins add nothing. With a cap of 3,
        // wins at counts 0, 1 and 2 give rolls, the fourth sets the notice, and the fifth does
        // neither.
        if (_userModel.DailyPassLevelCount < BoardGameActivityConfig.Current.DailyLevelRollMax)
        {
            _userModel.AddRoll(BoardGameActivityRollSource.PassLevel);
        }
        else if (_userModel.DailyPassLevelCount == BoardGameActivityConfig.Current.DailyLevelRollMax)
        {
            _userModel.PassLevelMaxNotice = true;
        }

        // The count goes up on every call, even past the cap, so the equality check above can only
        // match once per day.
        _userModel.DailyPassLevelCount++;
    }

    /// <summary>
    /// マップ入口があるか。
    /// </summary>
    public override bool ContainsMapEntry()
    {
        return true;
    }

    /// <summary>
    /// マップ入口に角標があるか。
    /// </summary>
    public override bool ContainsLvBtnDeco()
    {
        return true;
    }

    public override string[] GetDownloadResNames()
    {
        return new string[] { "boardgameactivity.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.BoardGame;
    }

    public override string GetActivityName()
    {
        return GetActivityType().ToString();
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override ActivityEntry GetEntry()
    {
        return BoardGameActivityEntry.Instance;
    }

    public override ActivityMapPlayBtnDeco GetMapPlayBtnDeco()
    {
        return BoardGameActivityLvBtnDeco.Instance;
    }

    protected override bool GetIsMapItemsReady()
    {
        return BoardGameActivityMapController.Current != null;
    }

    protected override string GetStartCutscenePath(MapType mapType)
    {
        // Cutscene type 0 is used here as the opening cutscene; an empty result comes back
        // unchanged, so no path is built for it.
        var cutscene = BoardGameActivityConfig.Current.GetCutscene(0, mapType, Singleton<GameManager>.Instance.User);
        if ( !string.IsNullOrEmpty(cutscene) )
        {
            cutscene = string.Format(CUTSCENE_PATH, cutscene);
        }

        return cutscene;
    }

    protected override string GetCloseCutscenePath(MapType mapType)
    {
        // Cutscene type 1 is used as the closing cutscene, formatted the same way as the opening
        // one.
        var cutscene = BoardGameActivityConfig.Current.GetCutscene(1, mapType, Singleton<GameManager>.Instance.User);
        if ( !string.IsNullOrEmpty(cutscene) )
        {
            cutscene = string.Format(CUTSCENE_PATH, cutscene);
        }

        return cutscene;
    }

    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        // Only main or bonus levels count; a null status is rejected.
        return levelStatus != null && levelStatus.IsMainOrBonusLevel();
    }

	protected override void OnInited()
	{
	}

    protected override void OnUserModelDeserialized()
    {
    }

    public override void OnUserLogin(bool launch)
    {
    }

    protected override void OnReadyToShowMapScene(MapType mapType)
    {

    }

    protected override void OnMapSceneShown(MapType mapType)
    {
        // Lets the main UI open by itself again once after each map show.
        _isMainUIAutoShown = false;
    }

    protected override void OnPreStarted()
    {
    }

    protected override void OnStarted()
    {
        string policyVer = string.Empty;
        // The policy is carried over from saved data of an earlier round of this activity type.
        List<MTJSONObject> historyConfigJsonList = GetHistoryConfig(ActivityType.BoardGame);
        MTJSONObject rawData = Singleton<ActivityManager>.Instance.GetUserDataModel().Data;

        if (rawData != null)
        {
            // The loop stops at the first history entry whose id differs from the current one,
            // whether or not saved data exists for it, so at most one earlier round is looked at.
            for(int i = 0; i < historyConfigJsonList.Count; i++)
            {
                int id = historyConfigJsonList[i].GetInt("activityID", -1);
                
                if (id != GetConfig().Id)
                {
                    MTJSONObject result = rawData.Get(id.ToString());
                    if (result != null)
                    {  
                
                        policyVer = result.GetString("policy");
                    }
                    break;
                }
            }
        }

        // InitPolicy gets an empty string when no earlier policy was found.
        _userModel.Policy = BoardGameActivityConfig.Current.InitPolicy(policyVer);

        // 测试相关
        if ( !string.IsNullOrEmpty(CheatPanel.gameBoardPolicy) )
        {
            // A policy set on the cheat panel takes the place of the chosen one.
            _userModel.Policy = CheatPanel.gameBoardPolicy;
        }
    }

    public override bool Refresh(float delta)
    {
        if (base.Refresh(delta))
        {
            // The daily login roll is given only while the period is Started and the opening
            // cutscene has finished, and only once per local day past the stored timestamp.
            if (GetPeriod() == ActivityPeriod.Started && _userModel.isOpenCutsceneFinished && TimeManager.IsCrossDayLocal(_userModel.LastDailyLoginAwardTime, false))
            {
                _userModel.AddRoll(BoardGameActivityRollSource.DailyLogin);
                _userModel.LastDailyLoginAwardTime = TimeUtil.GetUTCTimestamp(true);
                // A new day clears the win count and the cap notice, so GotPassLevelAward gives
                // rolls again.
                _userModel.DailyPassLevelCount = 0;
                _userModel.PassLevelMaxNotice = false;
            }

            return true;
        }

        return false;
    }

    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {
        // From started to closed, and until the closing cutscene is done, the map item is created
        // if it is missing and the current map is not an activity map. Outside that window any
        // existing map item is destroyed.
        if (ActivityManager.IsStarted2Closed(GetPeriod()) && !_userModel.isCloseCutsceneFinished)
        {
            if (BoardGameActivityMapController.Current == null && !Singleton<GameManager>.Instance.IsActivityMap())
            {
                // Path and name come from shared templates, with the current map filled into each.
                string path = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemPath(GetActivityType()), Singleton<GameManager>.Instance.User.CurrentMap.ToString());
                string name = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemName(GetActivityType()), Singleton<GameManager>.Instance.User.CurrentMap.ToString());

                GameObject stObj = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(path);
                if (stObj != null)
                {
                    // The new object's BoardGameActivityMapController sets Current in Awake, which
                    // GetIsMapItemsReady checks.
                    GameObject obj = UnityEngine.Object.Instantiate(stObj);
                    obj.name = name;
                }
            }
        }
        else if (BoardGameActivityMapController.Current != null)
        {
            UnityEngine.Object.DestroyImmediate(BoardGameActivityMapController.Current.gameObject);
        }
    }

    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
    }

    public override void OnEnteredLevelScene(LevelStatus levelStatus)
    {
    }

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        // A roll is offered only when the base class allows awards in this level.
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            GotPassLevelAward();
        }
    }

    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
        
    }

    public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
    {
    }

    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {        
    }

    /// <summary>
    /// Each call handles at most one step, in a fixed order: the opening cutscene, the daily cap
    /// alert, a waiting event cutscene, the main UI shown once, then the closing cutscene.
    /// Returning true means this call showed something.
    /// </summary>
    public override bool CheckBlockMapSceneAutoShow(MapType mapType)
    {
        // ノーマルだけチェック
        if  (!AreaConfig.IsNormalMap(mapType))
        {
            return false;
        }

        CinemaDirector.Cutscene startCutscene = CheckPlayStartCutscene();
        if (startCutscene)
        {
            // The tracking event reports the opening cutscene name with the current policy and
            // round key.
            Tracker.Instance.TrackBoardGameOpenBoard(BoardGameActivityConfig.Current.GetCutscene(0, mapType, Singleton<GameManager>.Instance.User), _userModel.Policy, UnitId());

            return true;
        }

        if (_userModel.PassLevelMaxNotice)
        {
            // The flag is cleared before the alert, so the alert shows once per day.
            _userModel.PassLevelMaxNotice = false;
            AlertInfo info = new AlertInfo();
            info.content = LangConfig.Current.GetLangByKey("Boardgame_AnticheatPopup");
            PopupPanelManager.Current.ShowAlert(PopupPanelType.BoardGameActivityMaxPassLevelAwardCount, info, AlertType.OK);
            return true;
        }

        if (AutoPlayCutsceneType > 0)
        {
            string cutscene = BoardGameActivityConfig.Current.GetCutscene(AutoPlayCutsceneType, mapType, Singleton<GameManager>.Instance.User);
            if ( !string.IsNullOrEmpty(cutscene) )
            {
                PlayCutscene(string.Format(CUTSCENE_PATH, cutscene), CutsceneStartType.Event);
            }
            else
            {
                // With no cutscene for this type and map, the wait is dropped and the main UI
                // opens in its place, so the flow does not stall.
                MTDebug.LogError("[BoardGameActivityController] AutoPlayCutsceneType = " + AutoPlayCutsceneType + ", mapType = " + mapType);
                AutoPlayCutsceneType = -1;
                PopupPanelManager.Current.ShowBoardGameActivityMainUI(true);
            }

            return true;
        }

        // The main UI opens by itself once a map show unless the board is done and no rolls are
        // left; only then is the closing cutscene tried.
        if (!(_userModel.Step == BoardStep.Done && !_userModel.HasRoll))
        {
            // After one automatic opening per map show, later calls let other content through.
            if (_isMainUIAutoShown)
            {
                return false;
            }
            _isMainUIAutoShown = true;
            PopupPanelManager.Current.ShowBoardGameActivityMainUI(true);
            return true;
        }

        if (CheckPlayCloseCutscene())
        {
            return true;
        }

        return false;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
        // An event cutscene that ends returns the player to the main UI and clears the waiting
        // type, so it is not played again.
        if (AutoPlayCutsceneType > 0)
        {
            AutoPlayCutsceneType = -1;
            PopupPanelManager.Current.ShowBoardGameActivityMainUI(true);
        }
    }

    protected override bool GetIsCanClose()
    {
        // Closing needs no time left, a Done board, no rolls, and a main UI that is either not
        // open or idle.
        return _userModel.timeLeft <= 0 && _userModel.Step == BoardStep.Done && !_userModel.HasRoll&& (BoardGameActivityMainUI.Current == null || BoardGameActivityMainUI.Current.IsIdel == true);
    }

    protected override void OnClosed(bool byServer)
    {
        
    }

    protected override void OnKilled()
    {
    }

    protected override bool IsEverythingFinished()
    {
        // The activity counts as finished only when its closing cutscene has been seen.
        return _userModel.isCloseCutsceneFinished;
    }
}
