/*
 * Runs a three-period beach event: players spend energy on a chain of levels, win a set of awards
 * at the end of each period, and play on a separate beach map with its own HUD and energy counter.
 * The level callbacks record winCount and energyLeft before each level, take one energy at the
 * start, and put both values back on a win or an abort, so only a losing attempt keeps the energy
 * it used. _lastLevelRes carries the outcome back to the map. There, CheckBlockMapSceneAutoShow
 * walks a fixed priority chain of cutscenes, the reward box, the close alert and the daily main
 * panel, and shows at most one per call. Awards are granted as soon as a period's last level is
 * won, but the HUD counters are held until the gift view closes, and only then does the period
 * advance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TextAsset = UnityEngine.TextAsset;
using Random = UnityEngine.Random;
using QuabeRex;

public class BeachActivityController : ActivityController
{
    /// <summary>
    /// Periods are indexed 0 to 2 in the code below, and the final-period checks compare against
    /// the literal 2.
    /// </summary>
    public const int PERIOD_AMOUNT = 3;
    /// <summary>
    /// Energy is refilled to this count when recovery finishes. OnLevelStarted also compares
    /// against it to tell a full-energy attempt apart from later ones.
    /// </summary>
    public const int MAX_ENERGY_COUNT = 3;
    
    /// <summary>
    /// Of these paths, this class itself instantiates only the map HUD, the beach energy view and
    /// the treasure box.
    /// </summary>
    public const string CHANCE_UI_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_BuyShovel.prefab";
    public const string INTRO_UI_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_RuleIntro.prefab";
    public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/Beachparty_MainPanel.prefab";
    public const string STATUS_UI_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_StatusBox.prefab";
    public const string MAP_UI_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/MapUIBeachParty_Normal.prefab";
    public const string SUMMER_PROMPT_QUIT_LEVEL_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_ShovelReduce.prefab";
    public const string ENTRY_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachPartyEntryIcon.prefab";
    public const string ENERGY_PROP_VIEW_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_ShovelInfo.prefab";
    public const string TREASURE_BOX_PREFAB = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_TreasureBox.prefab";
    /// <summary>
    /// This is a format string: {0} is replaced with a name to build an image path.
    /// </summary>
    public const string SKIN_ITEM_SHADOW_IMG = "Assets/Art/AbResources/Activity/BeachPartyEvent/{0}Shadow.png";

    /// <summary>
    /// These are event names on the EventManager bus. OnInited binds them to handlers, and OnClosed
    /// and OnKilled remove them.
    /// </summary>
    public const string ENTERY_ACTIVITY_MAP = "EnteryBeachActivityMap";
    public const string LEAVE_ACTIVITY_MAP = "LeaveBeachActivityMap";
    public const string ON_SANDCASTLE_CLICK_EVENT = "On_Sandcastle_Click";

    /// <summary>
    /// Keys for ModelBinder properties. In this class only the recovery-seconds key is published,
    /// from Refresh.
    /// </summary>
    public const string ENERGY_COUNT_PROP_KEY = "BeachActivity.energyCount";
    public const string ENERGY_RECOVER_SEC_PROP_KEY = "BeachActivity.energyRrecoverSec";

    /// <summary>
    /// OnCutsceneCompleted recognises a finished cutscene by comparing its path string with these
    /// constants, so every path must be distinct.
    /// </summary>
    const string _CUTSCENE_START_HOUSE = "Assets/Art/AbResources/Activity/BeachPartyEvent/Cutscenes/E_Seasonal_Summer_Intro.prefab";
    const string _CUTSCENE_START_ISLAND = "Assets/Art/AbResources/Activity/BeachPartyEvent/Cutscenes/E_Seasonal_Summer_Intro_Island.prefab";

    const string _CUTSCENE_CLOSE_HOUSE = "Assets/Art/AbResources/Activity/BeachPartyEvent/Cutscenes/E_Seasonal_Summer_End.prefab";
    const string _CUTSCENE_CLOSE_ISLAND = "Assets/Art/AbResources/Activity/BeachPartyEvent/Cutscenes/E_Seasonal_Summer_End_Island.prefab";

    /// <summary>
    /// The plain "_COMPLETE" stage cutscenes play right after a period's last win. The "_2" ones
    /// play once the next period has begun with winCount 0.
    /// </summary>
    const string _CUTSCENE_START_ACTIVITY_MAP = "Assets/Art/AbResources/Activity/BeachPartyEvent/Cutscenes/E_Seasonal_Summer_Stage1_Intro.prefab";
    const string _CUTSCENE_STAGE_1_COMPLETE = "Assets/Art/AbResources/Activity/BeachPartyEvent/Cutscenes/E_Seasonal_Summer_Stage1_Complete.prefab";
    const string _CUTSCENE_STAGE_1_COMPLETE_2 = "Assets/Art/AbResources/Activity/BeachPartyEvent/Cutscenes/E_Seasonal_Summer_Stage1_Complete_2.prefab";
    const string _CUTSCENE_STAGE_2_COMPLETE = "Assets/Art/AbResources/Activity/BeachPartyEvent/Cutscenes/E_Seasonal_Summer_Stage2_Complete.prefab";
    const string _CUTSCENE_STAGE_2_COMPLETE_2 = "Assets/Art/AbResources/Activity/BeachPartyEvent/Cutscenes/E_Seasonal_Summer_Stage2_Complete_2.prefab";
    const string _CUTSCENE_STAGE_3_COMPLETE = "Assets/Art/AbResources/Activity/BeachPartyEvent/Cutscenes/E_Seasonal_Summer_Stage3_Complete.prefab";
    const string _CUTSCENE_STAGE_3_COMPLETE_2 = "Assets/Art/AbResources/Activity/BeachPartyEvent/Cutscenes/E_Seasonal_Summer_Stage3_Complete_2.prefab";

    /// <summary>
    /// Per-user progress: period, winCount, energyLeft, timers and cutscene flags. The base class
    /// reaches it through GetUserModel.
    /// </summary>
    private BeachActivityUserModel _userModel = new BeachActivityUserModel();

    /// <summary>
    /// Handles returned by AddDelayInfo in SendAwards. They hold the gold and energy HUD counters
    /// at their old values, and ClearDelayInfos removes them.
    /// </summary>
    private PropertyViewDelayInfo<int> _currGoldDelayInfo;
    private PropertyViewDelayInfo<EnergyStruct> _currEnergyDelayInfo;

    /// <summary>
    /// null means no awards are pending. Non-null with the flag false means awards are chosen but
    /// not yet granted. Non-null with the flag true means they are granted and waiting for
    /// CheckShowOpenGiftView.
    /// </summary>
    private List<SystemAwardItem> _awardsCache;
    private bool _hasGotAwardsCache = false;

    /// <summary>
    /// Snapshots taken in OnLevelStarted and used to roll back or settle the attempt. They are -1
    /// when there is no snapshot.
    /// </summary>
    private int _winCountBeforeLevel = -1;
    private int _energyLeftBeforeLevel = -1;

    /// <summary>
    /// -1 means no level has finished since entering the map, 0 means the level was left without a
    /// move, and 1 means it was won. 2 is set when a level starts and stays unless a win or an
    /// abort overwrites it, so it stands for a lost attempt.
    /// </summary>
    private int _lastLevelRes = -1;
    /// <summary>
    /// Makes the level-result cutscene check run once per entry to the beach map.
    /// OnReadyToEnterMapScene resets it.
    /// </summary>
    private bool _isCheckedLevelResCutscene = false;

    /// <summary>
    /// Gates the once-a-day main panel popup. Entering the beach map clears it; OnInited, or a
    /// login away from the beach map, sets it again.
    /// </summary>
    private bool _isCanAutoShowMainUI = true;

    /// <summary>
    /// The beach-specific energy counter that GotoActivityMap swaps into the HUD in place of the
    /// normal one.
    /// </summary>
    private BeachActivityEnergyPropertyView _energyPropView;

    /// <summary>
    /// Refresh counts this down. While it is above zero, CheckBlockMapSceneAutoShow does not leave
    /// the beach map on completion or time-out.
    /// </summary>
    private float _leaveBeachAfterTimeUpCDSec = 0f;

    /// <summary>
    /// Makes the time-up alert show once. The next check after it has been shown leaves the map
    /// instead.
    /// </summary>
    private bool _isCloseAlerted = false;

    public BeachActivityController() {
	}

	///-----------------------------------------------------------------------
    public override ActivityType GetActivityType() {
		return ActivityType.Summer_Event_A;
	}

	public override string GetActivityName() {
		return "海滩派对活动";
	}

    /// <summary>
    /// Names of the bundles and videos this activity needs downloaded.
    /// </summary>
    public override string[] GetDownloadResNames()
    {
        return new string[] 
        {
            "beachpartyevent.ab",
            "beachpartyprefab.ab",
            "env_beachparty_default.ab",
            "c10_model.ab",
            "c16_model.ab",
            "cottoncandy.mp4",
            "redcarpet.mp4",
            "umbrella.mp4",
        };
	}

    public override bool ContainsMapEntry()
    {
        return true;
    }

    public override bool ContainsLvBtnDeco()
    {
        return false;
    }

	public override ActivityUserModel GetUserModel() {
		return _userModel;
	}

    public override ActivityEntry GetEntry()
    {
        return BeachActivityEntry.Instance;
    }

    public override ActivityMapPlayBtnDeco GetMapPlayBtnDeco()
    {
        return null;
    }

    /// <summary>
    /// On the beach map, the items count as ready only once the map controller exists. On any other
    /// map they are always ready.
    /// </summary>
    protected override bool GetIsMapItemsReady()
    {
        if (GameManager.Instance.User.CurrentMap == MapType.BeachParty)
        {
            return BeachPartyActivityMapController.Current != null;
        }

        return true;
    }

	///-----------------------------------------------------------------------
    protected override void OnInited() {
        // Resets all per-session state so a re-initialised controller starts clean.
        _winCountBeforeLevel = -1;
        _energyLeftBeforeLevel = -1;

        if (_currEnergyDelayInfo != null || _currGoldDelayInfo != null)
        {
            this.ClearDelayInfos();
        }

        // Awards that were chosen but never granted are granted here. The cache is then dropped
        // without ever showing the gift view.
        if (_awardsCache != null && !_hasGotAwardsCache)
        {
            SendAwards();
            this._awardsCache = null;
            _hasGotAwardsCache = false;
        }

        _lastLevelRes = -1;
        _isCheckedLevelResCutscene = false;

        // A beach energy view left from an earlier session is removed, and the normal energy view
        // is put back.
        if (_energyPropView != null)
        {
            ResetEnergyPropertyView();
        }

        _isCanAutoShowMainUI = true;

        _leaveBeachAfterTimeUpCDSec = 0f;

        _isCloseAlerted = false;

        // These registrations pair with the unregister calls in OnClosed and OnKilled.
        EventManager.RegisterEvent(ENTERY_ACTIVITY_MAP, EnteryBeachMap);
        EventManager.RegisterEvent(LEAVE_ACTIVITY_MAP, LeaveBeachMap);
        EventManager.RegisterEvent(ON_SANDCASTLE_CLICK_EVENT, OnSandCastleClicked);
    }

    /// <summary>
    /// After saved progress is loaded, a period whose levels are all won is settled at once.
    /// </summary>
    protected override void OnUserModelDeserialized()
    {
        this.CheckForReissueAwards();
    }

    public override void OnUserLogin(bool launch)
    {
        // Logging in away from the beach map allows the daily popup again.
        if (GameManager.Instance.User.CurrentMap != MapType.BeachParty)
        {
            _isCanAutoShowMainUI = true;
        }
    }

	public override void OnReadyToEnterMapScene(MapType mapType, bool sceneTypeChanged) {
        base.OnReadyToEnterMapScene(mapType, sceneTypeChanged);

        if (mapType == MapType.BeachParty)
        {
            // 进入活动地图
            if (GameManager.Instance.LastSceneType == SceneType.MapScene)
            {
                _lastLevelRes = -1;
            }

            // The beach HUD is instantiated only when none exists, and is reused otherwise.
            if (BeachActivityMapUI.Instance == null)
            {
                UIManager.Instance.AddToHolder(UIHolderType.HUD, AssetUtility.InstantiatePrefab(MAP_UI_PREFAB).transform);
            }
            
            BeachActivityMapUI.Instance.OnEnterBeachActivity();

            // After a win, the view is initialised one step short of the new count.
            // OnMapSceneShown then calls OnLevelWin for the step just earned.
            if (_lastLevelRes == 1)
            {
                BeachActivityMapUI.Instance.InitView(_userModel.period, _userModel.winCount - 1);
            }
            else
            {
                // A loss that spent the last energy has already reset winCount to 0 in
                // OnLevelStarted, so the stored level status is moved back to GetNextLevelId. For
                // example, in period 1 that is the first level of period 1.
                if (_lastLevelRes == 2
                    && _userModel.energyLeft == 0)
                {
                    LevelStatus levelStatus = ActivityManager.Instance.GetLevelStatus(LevelGroupType.BeachActivity);
                    if (levelStatus != null)
                    {
                        levelStatus.Reset(GetNextLevelId());
                    }
                }

                BeachActivityMapUI.Instance.InitView(_userModel.period, _userModel.winCount);
            }

            _isCanAutoShowMainUI = false;

            _isCheckedLevelResCutscene = false;
        }
	}

	protected override void OnReadyToShowMapScene(MapType mapType)
    {
        // Releases any held HUD counters before the map scene appears.
        this.ClearDelayInfos();
    }

    protected override void OnMapSceneShown(MapType mapType)
    {
		if (GameManager.Instance.User.CurrentMap == MapType.BeachParty)
		{
			if (this._lastLevelRes == 1)
			{
				BeachActivityMapUI.Instance.OnLevelWin();
			}
			// Sends "0" only when no level result is pending; any result, including an abort, is
			// sent as "1".
			Tracker.Instance.TrackEnterBeachMap(_lastLevelRes == -1 ? "0" : "1");
		}
    }

    protected override void OnPreStarted()
    {
    }

    protected override void OnStarted()
    {
    }

    protected override void UpdatePeriod()
    {
        base.UpdatePeriod();

        // While the activity is running, a level status for the next beach level is registered on
        // each period update.
        if (GetPeriod() == ActivityPeriod.Started)
        {
            ActivityManager.Instance.AddLevelStatus(LevelGroupType.BeachActivity, GetNextLevelId());
        }
    }

    private void ClearDelayInfos()
    {
        // If there is no current UserInfo, both delay infos stay stored and are not released.
        if (UserInfo.Current != null)
        {
            if (_currGoldDelayInfo != null)
            {
                UserInfo.Current.goldPropertyView.RemoveDelayInfo(_currGoldDelayInfo);
                _currGoldDelayInfo = null;
            }

            if (_currEnergyDelayInfo != null)
            {
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(_currEnergyDelayInfo);
                _currEnergyDelayInfo = null;
            }
        }
    }

    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {
    }

	protected override string GetStartCutscenePath(MapType mapType) {
		// Start and close cutscenes exist only for the House and Island maps. A null path on other
		// maps makes IsNeedPlayCloseCutscene return false.
		if (mapType == MapType.House) {
			return _CUTSCENE_START_HOUSE;
		} else if (mapType == MapType.Island) {
			return _CUTSCENE_START_ISLAND;
		}
		return null;
	}

    protected override string GetCloseCutscenePath(MapType mapType) {
		if (mapType == MapType.House) {
			return _CUTSCENE_CLOSE_HOUSE;
		} else if (mapType == MapType.Island) {
			return _CUTSCENE_CLOSE_ISLAND;
		}
		return null;
	}

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
		// After the start cutscene, the main panel opens and the daily popup stamp is set, so the
		// popup does not open again the same day.
		if (cutscenePath == GetStartCutscenePath(GameManager.Instance.User.CurrentMap))
        {
            if (GetPeriod() == ActivityPeriod.Started)
            {
                PopupPanelManager.Current.ShowBeachActivityMainUI();

                _userModel.lastAutoShowMainUITime = _userModel.lastRefreshTime;
            }
        }
        else if (cutscenePath == _CUTSCENE_START_ACTIVITY_MAP)
        {
            // Each branch records that its cutscene finished, so the matching Check method will
            // not play it again.
            _userModel.isBeachSceneOpenCutsceneFinished = true;
        }
        else if (cutscenePath == _CUTSCENE_STAGE_1_COMPLETE)
        {
            _userModel.isP0CompleteCutsceneFinished = true;
        }
        else if (cutscenePath == _CUTSCENE_STAGE_1_COMPLETE_2)
        {
            _userModel.isP0CompleteCutscene2Finished = true;
        }
        else if (cutscenePath == _CUTSCENE_STAGE_2_COMPLETE)
        {
            _userModel.isP1CompleteCutsceneFinished = true;
        }
        else if (cutscenePath == _CUTSCENE_STAGE_2_COMPLETE_2)
        {
            _userModel.isP1CompleteCutscene2Finished = true;
        }
        else if (cutscenePath == _CUTSCENE_STAGE_3_COMPLETE)
        {
            _userModel.isP2CompleteCutsceneFinished = true;
        }
        else if (cutscenePath == _CUTSCENE_STAGE_3_COMPLETE_2)
        {
            _userModel.isP2CompleteCutscene2Finished = true;
        }
        else if (cutscenePath == GetCloseCutscenePath(GameManager.Instance.User.CurrentMap))
        {
        }
    }

	///-----------------------------------------------------------------------
    private bool CheckShowOpenGiftView()
    {
        // The gift view opens only for awards that SendAwards has already granted.
        if (_awardsCache != null && _hasGotAwardsCache)
        {
            ShowOpenGiftView();
            return true;
        }
        return false;
    }

    private void SendAwards()
    {
        // The guard makes a second call a no-op until the cache is replaced. Each item is given to
        // the user immediately, and only the HUD display is delayed.
        if (_awardsCache != null && !_hasGotAwardsCache)
        {
            int energyNum = 0;
            int unlimitEnergyNum = 0;
            foreach (SystemAwardItem awardInfo in _awardsCache)
            {
                GameManager.Instance.User.GetAward(awardInfo, TrackGotSource.BeachPartyActivity);

                if (awardInfo.type == SysteItemType.Diamond)
                {
                    // A delay of float.MaxValue holds the currency display at its old value until
                    // the gift view releases it. Only the last diamond delay info is kept in its
                    // field; lives and unlimited lives share one energy delay info.
                    _currGoldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, awardInfo.num);
                }
                else if (awardInfo.type == SysteItemType.Energy)
                {
                    energyNum += awardInfo.num;
                }
                else if (awardInfo.type == SysteItemType.UnlimitEnergy)
                {
                    unlimitEnergyNum += awardInfo.num;
                }
            }
            // Lives and unlimited lives are summed into one delay info. For example, 2 lives plus
            // 1 unlimited gives EnergyStruct(2, 1).
            if (energyNum > 0 || unlimitEnergyNum > 0)
            {
                _currEnergyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(energyNum, unlimitEnergyNum));
            }

            _hasGotAwardsCache = true;

            // The period is tracked as a 1-based number.
            Tracker.Instance.TrackGotBeachRewards((_userModel.period + 1).ToString());
        }
    }


    private void ShowOpenGiftView()
    {
        // The box is placed under the Effect holder with its local transform reset, so it sits at
        // the holder's origin.
        GameObject instanceRewardBox = AssetUtility.InstantiatePrefab(BeachActivityController.TREASURE_BOX_PREFAB);
        if (instanceRewardBox != null)
        {
            instanceRewardBox.transform.SetParent(UIManager.Instance.GetHolderByType(UIHolderType.Effect));
            instanceRewardBox.transform.localPosition = Vector3.zero;
            instanceRewardBox.transform.localEulerAngles = Vector3.zero;
            instanceRewardBox.transform.localScale = Vector3.one;
            var anim = instanceRewardBox.GetComponent<Spine.Unity.SkeletonGraphic>();
            
            // The skin is picked by period index. Any other period value leaves the default skin.
            if(_userModel.period==0)
            {
              // 可爱皮肤
              anim.Skeleton.SetSkin("bao_3");                
            }
            else if(_userModel.period==1)
            {
             // 简约皮肤
             anim.Skeleton.SetSkin("bao_2");
            }
            else if(_userModel.period==2)
            {
             // 萌系皮肤
             anim.Skeleton.SetSkin("bao_1");
            }
            // Zero mix durations make these Spine animation switches cut instantly instead of
            // blending.
            anim.AnimationState.Data.DefaultMix = 0;
            anim.AnimationState.Data.SetMix("strike", "still1", 0);
            anim.AnimationState.Data.SetMix("still1", "shou",0);
            // The delay infos are passed to the gift view so it can release the held counters.
            PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(_awardsCache, instanceRewardBox.transform, _currGoldDelayInfo, _currEnergyDelayInfo, null, string.Empty, true, string.Empty, string.Empty, string.Empty, null));
            // OnOpenGiftViewClosed removes this listener.
            QuabeRex.EventManager.RegisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);
        }
    }

    void OnOpenGiftViewClosed(RewardBoxSourceType sourceType)
    {
        // Closes from other reward sources are ignored, and the listener stays registered for
        // them.
        if (sourceType != RewardBoxSourceType.BeachActivity)
        {
            return;
        }
        QuabeRex.EventManager.UnregisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);

        // Clearing the cache stops CheckShowOpenGiftView from reopening the box.
        _awardsCache = null;

        // Periods 0 and 1 advance here with winCount set to 0. For example, 0 becomes 1, which
        // then meets the condition in CheckPeriodCompleteCutscene2Play. The final period stays at
        // 2, because OnLevelWined has already marked it completed.
        if (_userModel.period != 2)
        {
            _userModel.period++;
            _userModel.winCount = 0;

            BeachActivityMapUI.Instance.InitView(_userModel.period, _userModel.winCount);
        }
    }

    protected override bool IsNeedPlayCloseCutscene()
    {
		ActivityPeriod period = base.GetPeriod();
        ActivityStatus status =  base.GetStatus();
        ActivityUserModel userModel = GetUserModel();
        string cutscenePath = GetCloseCutscenePath(GameManager.Instance.User.CurrentMap);

        // Every condition must hold: the activity has ended or finished normally, the close
        // cutscene has not been triggered, the map is ready and active, and the current map has a
        // close cutscene.
        return (period == ActivityPeriod.Closed ||
            period == ActivityPeriod.Completed)
            && status == ActivityStatus.Normal
            && !userModel.isCloseCutsceneTriggered
            && this.GetIsMapItemsReady()
            && GameManager.Instance.IsActiveMainMapScene()
            && !string.IsNullOrEmpty(cutscenePath);
    }

    private bool CheckBeachMapIntroCutscenePlay()
    {
        // While the intro has not finished, it plays. It also marks the level-result check as
        // done, so no result cutscene follows in the same map entry.
        if (!_userModel.isBeachSceneOpenCutsceneFinished)
        {
            BeachPartyActivityMapController.Current.PlayBarbecueEnterAnim(false);

            PlayCutscene(_CUTSCENE_START_ACTIVITY_MAP, CutsceneStartType.Event);
            _userModel.isBeachSceneOpenCutsceneTriggered = true;

            _isCheckedLevelResCutscene = true;

            return true;
        }
        return false;
    }

    private bool CheckLevelResCutscenePlay()
    {
        if (!_isCheckedLevelResCutscene)
        {
            // Winning positions are counted across periods. For example, with 5 levels in period
            // 0, being in period 1 with winCount 2 gives curWinPoint 7.
            BeachPartyActivityMapController.Current.PlayBarbecueStillAnim(true);

            int curWinPoint = _userModel.winCount;
            int levelWinPoint = this._winCountBeforeLevel;
            for (int i=0;i<_userModel.period;i++)
            {
                curWinPoint += BeachActivityConfig.Current.GetLevels(i).Count;
                levelWinPoint += BeachActivityConfig.Current.GetLevels(i).Count;
            }
            // Winning a period's last level starts the period-complete cutscene. Any other win
            // plays the applause cutscene for the level just won (curWinPoint - 1 as a 0-based
            // index). The returned index is stored and passed back next time.
            if (_lastLevelRes == 1)
            {
                if (_userModel.winCount == BeachActivityConfig.Current.GetLevels(_userModel.period).Count)
                {
					CheckPeriodCompleteCutscenePlay();
                }
                else
                {
                    _userModel.lastLevelWinCutsceneIndex = BeachPartyActivityMapController.Current.PLayApplauseCutScene(curWinPoint - 1, _userModel.lastLevelWinCutsceneIndex);
                }
            }
            else if (_lastLevelRes == 2)
            {
                // Only a loss that used the last energy plays the broke cutscene, placed at the
                // position held before that level.
                if (_userModel.energyLeft == 0)
                {
                    BeachPartyActivityMapController.Current.PlayBrokeCutScene(levelWinPoint);
                }
            }

            _isCheckedLevelResCutscene = true;
            return true;
        }
        return false;
    }

    private bool CheckPeriodCompleteCutscenePlay()
    {
		// Nothing plays while energy is 0. Periods 0 and 1 are detected by winCount equal to their
		// level count, and the final period by isCompleted. Each flag is set when the cutscene
		// starts.
		if (_userModel.energyLeft > 0)
		{
            if (_userModel.period == 0 && _userModel.winCount == BeachActivityConfig.Current.GetLevels(0).Count && !_userModel.isP0CompleteCutsceneFinished)
            {
                PlayCutscene(_CUTSCENE_STAGE_1_COMPLETE, CutsceneStartType.Event);
                _userModel.isP0CompleteCutsceneFinished = true;
                return true;
            }

            if (_userModel.period == 1 && _userModel.winCount == BeachActivityConfig.Current.GetLevels(1).Count && !_userModel.isP1CompleteCutsceneFinished)
            {
                PlayCutscene(_CUTSCENE_STAGE_2_COMPLETE, CutsceneStartType.Event);
                _userModel.isP1CompleteCutsceneFinished = true;
                return true;
            }

            if (_userModel.isCompleted && !_userModel.isP2CompleteCutsceneFinished)
            {
                PlayCutscene(_CUTSCENE_STAGE_3_COMPLETE, CutsceneStartType.Event);
                _userModel.isP2CompleteCutsceneFinished = true;
                return true;
            }
        }
        return false;
	}

	private bool CheckPeriodCompleteCutscene2Play()
    {
		// These run after OnOpenGiftViewClosed has advanced the period. For example, period 1 with
		// winCount 0 plays the stage-1 follow-up, and the barbecue still animation is turned off
		// first.
		if (_userModel.energyLeft > 0)
		{
            if (_userModel.period == 1 && _userModel.winCount == 0 && !_userModel.isP0CompleteCutscene2Finished)
            {
                BeachPartyActivityMapController.Current.PlayBarbecueStillAnim(false);
                PlayCutscene(_CUTSCENE_STAGE_1_COMPLETE_2, CutsceneStartType.Event);
                _userModel.isP0CompleteCutscene2Finished = true;
                return true;
            }

            if (_userModel.period == 2 && _userModel.winCount == 0 && !_userModel.isP1CompleteCutscene2Finished)
            {
                BeachPartyActivityMapController.Current.PlayBarbecueStillAnim(false);
                PlayCutscene(_CUTSCENE_STAGE_2_COMPLETE_2, CutsceneStartType.Event);
                _userModel.isP1CompleteCutscene2Finished = true;
                return true;
            }

            if (_userModel.isCompleted && !_userModel.isP2CompleteCutscene2Finished)
            {
                BeachPartyActivityMapController.Current.PlayBarbecueStillAnim(false);
                PlayCutscene(_CUTSCENE_STAGE_3_COMPLETE_2, CutsceneStartType.Event);
                _userModel.isP2CompleteCutscene2Finished = true;
                return true;
            }
        }
        return false;
	}

    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
    }

	public override bool CheckBlockMapSceneAutoShow(MapType mapType)
    {
        // The start cutscene takes priority on any map. On the beach map the order is: intro,
        // level result, gift box, stage follow-up, then leaving on completion or time-up. The
        // first step that acts ends the call with true.
        if (CheckPlayStartCutscene() != null)
        {
            Tracker.Instance.TrackOpenBeachParty();
            return true;
        }

        if (mapType == MapType.BeachParty)
        {
            if (CheckBeachMapIntroCutscenePlay())
            {
                return true;
            }

            if (CheckLevelResCutscenePlay())
            {
                return true;
            }

            if (CheckShowOpenGiftView())
            {
                return true;
            }

            if(CheckPeriodCompleteCutscene2Play())
            {
                return true;
            }

            if (_userModel.isCompleted || _userModel.timeLeft <= 0d)
            {
                if (_leaveBeachAfterTimeUpCDSec <= 0f)
                {
                    // Completion without a triggered close cutscene leaves immediately. When time
                    // is up, the first check shows the alert and a later check leaves.
                    if (_userModel.isCompleted && !_userModel.isCloseCutsceneTriggered)
                    {
                        this.LeaveBeachMap();

                        return true;
                    }
                    else if (_userModel.timeLeft <= 0d)
                    {
                        if (_isCloseAlerted)
                        {
                            this.LeaveBeachMap();
                        }
                        else
                        {
                            ShowCloseAlert();
                        }

                        return true;
                    }
                }
            }
        }

        // The daily popup needs the main map to be active, time left, the gate open, a previous
        // show time (so it never fires before the first one), and a day boundary between the last
        // refresh and that show.
        if (GameManager.Instance.IsActiveMainMapScene()
            && _userModel.timeLeft > 0d
            && _isCanAutoShowMainUI
            && _userModel.lastAutoShowMainUITime > 0
            && TimeManager.IsCrossDay(_userModel.lastRefreshTime, _userModel.lastAutoShowMainUITime, false))
        {
            PopupPanelManager.Current.ShowBeachActivityMainUI();

            _userModel.lastAutoShowMainUITime = _userModel.lastRefreshTime;

            return true;
        }

        // The close cutscene is tried last, after every other popup.
        if (CheckPlayCloseCutscene() != null)
        {
            return true;
        }

        return false;
    }

    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        return (levelStatus != null ? levelStatus.IsBeachActivityLevel() : false);
    }

    public override bool IsNeedShowLevelAwardsUI(LevelStatus levelStatus)
    {
        return false;
    }

	public override void OnEnteredLevelScene(LevelStatus levelStatus) {
        // Entering a beach level first settles a period whose levels are all won.
        if (IsLevelTypeAvailable(levelStatus))
        {
			this.CheckForReissueAwards();
        }
	}

    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
		// Counts the play per level and records both snapshots before anything changes.
		if (IsCanGetAwardsInLevel(levelStatus))
		{
            _userModel.AddLevelPlayCount(levelStatus.Level, 1);

			_userModel.lastWinCount = _userModel.winCount;
			_winCountBeforeLevel = _userModel.winCount;
			_energyLeftBeforeLevel = _userModel.energyLeft;

            // Energy is spent up front. If it reaches 0, progress in the period resets and
            // recovery starts. For example, energy 1 and winCount 3 become 0 and 0.
            _userModel.energyLeft--;
            if (_userModel.energyLeft == 0)
            {
                _userModel.winCount = 0;

                _userModel.energyRecoverStartTime = _userModel.lastRefreshTime;
            }

            // A challenge is tracked only at the period's first level, and only on the first play
            // or when starting with full energy.
            if (_winCountBeforeLevel == 0)
            {
                if (_userModel.GetLevelPlayCount(levelStatus.Level) == 1
                    || _energyLeftBeforeLevel == MAX_ENERGY_COUNT)
                {
                    Tracker.Instance.TrackBeachChallenge(GetNextLevelId(), (_userModel.period + 1).ToString());
                }
            }
            
            // The attempt is treated as a loss unless OnLevelWined or OnLevelLeavedWithoutMove
            // overwrites this.
            _lastLevelRes = 2;
        }
    }

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            // Both values come from the snapshots, so a win costs no energy and undoes any reset
            // made at start. For example, energy 1 and winCount 3 fall to 0 and 0 on start, then
            // become 1 and 4 on the win.
            _userModel.winCount = _winCountBeforeLevel + 1;
            _winCountBeforeLevel = -1;

            _userModel.energyLeft = _energyLeftBeforeLevel;
            _energyLeftBeforeLevel = -1;

            // On a period's last level, its awards are granted at once, and the gift view shows
            // them later on the map.
            if (_userModel.winCount == BeachActivityConfig.Current.GetLevels(_userModel.period).Count)
            {
                _awardsCache = BeachActivityConfig.Current.GetAwards(_userModel.period);
                _hasGotAwardsCache = false;

                // send awards before getting into award scene, then keep there.
                SendAwards();

                if (_userModel.period == 2)
                {
                    _userModel.isCompleted = true;
                }
            }
            
            _lastLevelRes = 1;
        }
    }

    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
    }

    public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            // Leaving without a move rolls back fully, so the attempt costs nothing.
            _userModel.winCount = _winCountBeforeLevel;
            _winCountBeforeLevel = -1;

            _userModel.energyLeft = _energyLeftBeforeLevel;
            _energyLeftBeforeLevel = -1;

            _lastLevelRes = 0;
        }
    }

    public override bool Refresh(float delta)
    {
        // This cooldown counts down every frame, whether or not the base refresh reports a tick.
        if (_leaveBeachAfterTimeUpCDSec > 0f)
        {
            _leaveBeachAfterTimeUpCDSec -= delta;
        }

        if (base.Refresh(delta))
        {
            // Recovery runs only while energy is empty and a start time was recorded.
            if (_userModel.energyLeft == 0 && _userModel.energyRecoverStartTime > 0)
            {
                // Elapsed seconds are truncated to int. For example, with a recovery time of 3600
                // and 3000 seconds elapsed, 600 seconds left are published. Once 3600 have
                // elapsed, energy is refilled to MAX_ENERGY_COUNT.
                int energyRecoverSecLeft = BeachActivityConfig.Current.energyRecoverSec - (int)(_userModel.lastRefreshTime - _userModel.energyRecoverStartTime);
                if (energyRecoverSecLeft <= 0)
                {
                    _userModel.energyRecoverStartTime = 0;
                    _userModel.energyLeft = MAX_ENERGY_COUNT;
                    Tracker.Instance.TrackBeachPartyGotEnergy((MAX_ENERGY_COUNT).ToString(), "0", (_userModel.period + 1).ToString());
                }
                else
                {
                    ModelBinder.OnPropChanged(ENERGY_RECOVER_SEC_PROP_KEY, energyRecoverSecLeft, 0f);
                }
            }

            return true;
        }

        return false;
    }

	protected override bool GetIsCanClose() {
        // The activity can close only once its time has run out.
        return _userModel.timeLeft <= 0d;
    }

    protected override void OnClosed(bool byServer)
    {
        // While a box overlay is up, each beach panel that is visible and not already hiding is
        // hidden. Otherwise, on the beach map, the cooldown is cleared so the next check can
        // leave.
        if (UIBoxOverlay.HasBox())
        {
            if (BeachActivityBuyEnergyUI.instance != null 
                && BeachActivityBuyEnergyUI.instance.gameObject.activeInHierarchy 
                && !BeachActivityBuyEnergyUI.instance.IsHiding())
            {
                PopupPanelManager.Current.HideBeachActivityBuyEnergyUI(BeachActivityBuyEnergyUI.instance);
            }

            if (BeachActivityIntroUI.instance != null 
                && BeachActivityIntroUI.instance.gameObject.activeInHierarchy 
                && !BeachActivityIntroUI.instance.IsHiding())
            {
                PopupPanelManager.Current.HideBeachActivityIntroUI(BeachActivityIntroUI.instance);
            }

            if (BeachActivityMainUI.instance != null 
                && BeachActivityMainUI.instance.gameObject.activeInHierarchy 
                && !BeachActivityMainUI.instance.IsHiding())
            {
                PopupPanelManager.Current.HideBeachActivityMainUI(BeachActivityMainUI.instance);
            }

            if (BeachActivityStatusUI.instance != null
                && BeachActivityStatusUI.instance.gameObject.activeInHierarchy
                && !BeachActivityStatusUI.instance.IsHiding())
            {
                PopupPanelManager.Current.HideBeachActivityStatusUI(BeachActivityStatusUI.instance);
            }
        }
        else
        {
            if (GameManager.Instance.User.CurrentMap == MapType.BeachParty)
            {
                _leaveBeachAfterTimeUpCDSec = 0f;
            }
        }

        EventManager.UnregisterEvent(ENTERY_ACTIVITY_MAP, EnteryBeachMap);
        EventManager.UnregisterEvent(LEAVE_ACTIVITY_MAP, LeaveBeachMap);
        EventManager.UnregisterEvent(ON_SANDCASTLE_CLICK_EVENT, OnSandCastleClicked);
    }

    protected override void OnKilled() {
        EventManager.UnregisterEvent(ENTERY_ACTIVITY_MAP, EnteryBeachMap);
		EventManager.UnregisterEvent(LEAVE_ACTIVITY_MAP, LeaveBeachMap);
        EventManager.UnregisterEvent(ON_SANDCASTLE_CLICK_EVENT, OnSandCastleClicked);

        // Killing the activity while on the beach map forces the return to the home map.
        if (GameManager.Instance.User.CurrentMap == MapType.BeachParty)
        {
            this.LeaveBeachMap();
        }
	}

    protected override bool IsEverythingFinished()
    {
        // The activity counts as finished only after the close cutscene has completed and a main
        // map scene is up.
        return _userModel.isCloseCutsceneFinished && GameManager.Instance.IsMainMapScene();
    }

    public int GetTotalWinCount()
    {
        // Adds the level counts of all finished periods. For example, period 2 with 4 and 5 levels
        // before it and winCount 1 gives 10.
        int winCount = _userModel.winCount;
        for (int i = 0; i < _userModel.period; i++)
        {
            winCount += BeachActivityConfig.Current.GetLevels(i).Count;
        }
        return winCount;
    }

    public int GetCurEnergy(bool isPlayingLevel)
    {
        // During a level, this returns the count from before the energy was spent, so the display
        // does not drop mid-level. That value is -1 when no snapshot exists.
        if (isPlayingLevel)
        {
            return _energyLeftBeforeLevel;
        }
        else
        {
            return _userModel.energyLeft;
        }
    }

	///-----------------------------------------------------------------------
    private void CheckForReissueAwards()
    {
        // A fully won period is settled without the gift view. If the model does not report its
        // awards as received, they are granted and the HUD delay infos are released at once. The
        // period then advances and the surplus wins carry over, or the final period is marked
        // complete.
        List<int> levels = BeachActivityConfig.Current.GetLevels(_userModel.period);
        if (_userModel.winCount >= levels.Count)
        {
            // if failed to reiisue, reissue here when use do something related with awards.
            if (!_userModel.GetIsGotPeriodAwards(_userModel.period))
            {
                _awardsCache = BeachActivityConfig.Current.GetAwards(_userModel.period);
                _hasGotAwardsCache = false;
                this.SendAwards();
                this.ClearDelayInfos();
                _awardsCache = null;
            }

			if (_userModel.period < 2)
			{
				_userModel.period++;
                _userModel.winCount -= levels.Count;
            }
            else
            {
                _userModel.isCompleted = true;
            }
        }
    }

    private void EnteryBeachMap()
    {
        // Already being on the beach map makes this a no-op. Otherwise the loading screen runs and
        // calls GotoActivityMap.
        if (GameManager.Instance.User.CurrentMap != MapType.BeachParty)
        {
            LoadingTips.Instance.Show(true, GotoActivityMap, LoadingAnimBase.LoadingAnimType.MapSwitchAnim);
        }
    }

    private void GotoActivityMap()
    {
        // The environment status is set before the map change.
        HopEnvController.Current.Status = HopEnvStatus.BeachPartyMap;

        HopEnvController.Current.ChangeMap(MapType.BeachParty.ToString(), null);

        // The beach counter is cloned next to the normal energy view and placed as the first
        // sibling. The normal view is hidden and the clone registered as the current energy view.
        _energyPropView = UnityEngine.Object.Instantiate(AssetBundleManager.Instance.LoadAsset<GameObject>(ENERGY_PROP_VIEW_PREFAB)).GetComponent<BeachActivityEnergyPropertyView>();
        
        if (_energyPropView != null)
        {
            _energyPropView.transform.SetParent(UserInfo.Current.energyPropertyView.transform.parent);
            _energyPropView.transform.localPosition = Vector3.zero;
            _energyPropView.transform.localScale = Vector3.one;
            _energyPropView.transform.localEulerAngles = Vector3.zero;

            _energyPropView.GetComponent<RectTransform>().SetSiblingIndex(0);

            UserInfo.Current.energyPropertyView.gameObject.SetActive(false);

            UserInfo.Current.SetCurrEnergyPropertyView(_energyPropView);
        }

        // re-enter
        _lastLevelRes = -1;
    }

    private void OnPrepareLeaveBeachMap()
    {
        // Settles a finished period before leaving the beach map.
        this.CheckForReissueAwards();
    }

    private void LeaveBeachMap()
    {
        // Does nothing when the player is not on the beach map.
        if (GameManager.Instance.User.CurrentMap == MapType.BeachParty)
        {
            this.OnPrepareLeaveBeachMap();

            LoadingTips.Instance.Show(true, GotoHomeMap, LoadingAnimBase.LoadingAnimType.MapSwitchAnim);
        }
    }

    private void GotoHomeMap()
    {
        // The energy view is restored first, then the player returns to the map stored as LastMap
        // and the beach HUD is told of the exit.
        this.ResetEnergyPropertyView();

        HopEnvController.Current.Status = HopEnvStatus.Normal;

        HopEnvController.Current.ChangeMap(GameManager.Instance.User.LastMap.ToString(), null);

        if (BeachActivityMapUI.Instance != null)
        {
            BeachActivityMapUI.Instance.OnExitBeachActivity();
        }
    }

    private void ResetEnergyPropertyView()
    {
        // The normal view is swapped back only if the beach view is still the current one. The
        // beach view is always destroyed.
        if (_energyPropView != null)
        {
            if (UserInfo.Current != null && UserInfo.Current.energyPropertyView == _energyPropView)
            {
                UserInfo.Current.SetCurrEnergyPropertyView(null);

                UserInfo.Current.energyPropertyView.gameObject.SetActive(true);
            }
            UnityEngine.Object.Destroy(_energyPropView.gameObject);
            _energyPropView = null;
        }
    }

    public override int  GetNextLevelId()
    {
        // Past the end of a period, this returns the next period's first level, or in the final
        // period it repeats the last level. For example, period 0 with 5 levels and winCount 5
        // gives GetLevels(1)[0]. The level lists are assumed to be non-empty.
        List<int> levels = BeachActivityConfig.Current.GetLevels(_userModel.period);
        int index = _userModel.winCount;
        if (index >= levels.Count)
        {
			if (_userModel.period == 2)
            {
			    index = levels.Count -1;
            }
			else
			{
				levels = BeachActivityConfig.Current.GetLevels(_userModel.period + 1);
				index = 0;
			}
        }

        return levels[index];
    }
    
    private void ShowCloseAlert()
    {
        // Shows a one-button alert and sets the flag, so the next check leaves the map.
        AlertInfo alertInfo = new AlertInfo();
        alertInfo.content = LangConfig.Current.GetLangByKey("Summer_Event_EndPop"); 

        PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_BeachActivityClose, alertInfo, AlertType.OK);

        _isCloseAlerted = true;
    }

    private void OnSandCastleClicked()
    {
        // Only responds while the activity is running. Here the period is sent as its 0-based
        // index.
        if (GetPeriod() == ActivityPeriod.Started)
        {
            PopupPanelManager.Current.ShowBeachActivityStatusUI();
            Tracker.Instance.TrackBeachPartyInfo((_userModel.period).ToString(),"1");
        }
    }
}
