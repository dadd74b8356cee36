/*
 * Runs a seasonal event made of PERIOD_AMOUNT periods, each a configured list of levels that must
 * be won in order using a small pool of attempts (energy). OnLevelStarted snapshots the win counts
 * and energy and charges one attempt up front; OnLevelWined or OnLevelLeavedWithoutMove then
 * rebuilds the model from those snapshots. Winning a period's last level grants its awards at once
 * but holds the shown diamond and energy counters until the gift view on the event map releases
 * them; closing that view advances the period. CheckBlockMapSceneAutoShow works through intro
 * cutscene, level-result cutscene, gift view, auto-leave and close alert, one step per call, while
 * Refresh refills energy after the configured wait. The two registered events move the player onto
 * and off the event map, swapping in the event's own energy counter view.
 */
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;

public class HalloweenActivityController : ActivityController
{
    /// <summary>
    /// Period indices run 0 to PERIOD_AMOUNT-1; reaching index 3 with all its levels won marks the
    /// event completed instead of advancing.
    /// </summary>
    public const int PERIOD_AMOUNT = 4;
    /// <summary>
    /// Attempts restored by a refill; OnLevelStarted also compares the pre-level energy against it
    /// for challenge tracking.
    /// </summary>
    public const int MAX_ENERGY_COUNT = 3;

    public const string CHANCE_UI_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/Halloween_BuyCandies.prefab";
    public const string PRE_INTRO_UI_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenPreEventInfoPopup.prefab";
    public const string INTRO_UI_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenInfoPopup.prefab";
    public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenIntroPopup.prefab";
    public const string STATUS_UI_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenAwardBox.prefab";
    public const string MAP_UI_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/MapUIHalloween_Normal.prefab";
    public const string ENTRY_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenEventEntry.prefab";
    public const string ENERGY_PROP_VIEW_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenCandyInfo.prefab";

    /// <summary>
    /// {0} is filled with period + 1, so period 0 opens pumpkinbox1.
    /// </summary>
    public const string TREASURE_BOX_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/pumpkinbox{0}.prefab";

    public const string LEVEL_START = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenPreLevelPopup.prefab";
    public const string OBSTACLE_INTRODUCE_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenObstacleIntroductionsPopup.prefab";
    public const string LEVEL_TARGET_PREVIEW = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenLevelRequirePreview.prefab";
    public const string PROMPT_QUIT_LEVEL_PREFAB = "Assets/Art/AbResources/Activity/HalloweenEvent/Halloween_AttemptsLostPopup.prefab";
    public const string LEVEL_ADD_FIVE = "Assets/Art/AbResources/Activity/HalloweenEvent/Halloween_Add5.prefab";

    /// <summary>
    /// Event names handled by EnteryHalloweenMap and LeaveHalloweenMap; registered in OnInited and
    /// unregistered in OnClosed and OnKilled.
    /// </summary>
    public const string ENTERY_ACTIVITY_MAP = "EnteryHalloweenActivityMap";
    public const string LEAVE_ACTIVITY_MAP = "LeaveHalloweenActivityMap";

    public const string ENERGY_COUNT_PROP_KEY = "HalloweenActivity.energyCount";
    /// <summary>
    /// Refresh pushes the seconds left before the energy refill under this key while energy is
    /// zero.
    /// </summary>
    public const string ENERGY_RECOVER_SEC_PROP_KEY = "HalloweenActivity.energyRrecoverSec";

    private const string _CUTSCENE_START_ACTIVITY_MAP = "Assets/Art/AbResources/Activity/HalloweenEvent/Cutscenes/E_Seasonal_Halloween_Intro.prefab";
    private const string _CUTSCENE_CLOSE_HOUSE = "Assets/Art/AbResources/Activity/HalloweenEvent/Cutscenes/E_Seasonal_Halloween_End.prefab";
    private const string _CUTSCENE_CLOSE_ISLAND = "Assets/Art/AbResources/Activity/HalloweenEvent/Cutscenes/E_Seasonal_Halloween_End_Island.prefab";

    /// <summary>
    /// {0} is period + 1; {1} is the win count just reached, or "Complete" for the period-complete
    /// cutscene.
    /// </summary>
    private const string _CUTSCENE_LEVEL_COMPLETE_TEMPLETE = "Assets/Art/AbResources/Activity/HalloweenEvent/Cutscenes/E_Seasonal_Halloween_Stage{0}_{1}.prefab";
    /// <summary>
    /// {0} is period + 1; played after a loss that used the last attempt.
    /// </summary>
    private const string _CUTSCENE_STAGE_FAIL_TEMPLETE = "Assets/Art/AbResources/Activity/HalloweenEvent/Cutscenes/E_Seasonal_Halloween_Fail{0}.prefab";

    /// <summary>
    /// Holds on the shared counter views, created by SendAwards and handed to the gift view;
    /// ClearDelayInfos removes them and nulls the fields.
    /// </summary>
    private PropertyViewDelayInfo<int> _currGoldDelayInfo;
    private PropertyViewDelayInfo<EnergyStruct> _currEnergyDelayInfo;

    /// <summary>
    /// A non-null cache means a period reward is pending display, and it keeps GetIsCanClose false;
    /// the flag is set once SendAwards has granted the items.
    /// </summary>
    private List<SystemAwardItem> _awardsCache;
    private bool _hasGotAwardsCache;

    private HalloweenActivityUserModel _userModel = new HalloweenActivityUserModel();

    /// <summary>
    /// Snapshots taken in OnLevelStarted, before the attempt is charged; -1 until a level starts
    /// and again after a win or a leave without a move.
    /// </summary>
    private int _winCountBeforeLevel = -1;
    private int _totalWinCountBeforeLevel = -1;
    private int _energyLeftBeforeLevel = -1;

    /// <summary>
    /// Result of the last event level: -1 none, 0 left without a move, 1 won, 2 started and not won
    /// (set at start, so a loss keeps it).
    /// </summary>
    private int _lastLevelRes = -1;

    /// <summary>
    /// Makes CheckLevelResCutscenePlay act once per showing of the event map; reset in
    /// OnReadyToShowMapScene.
    /// </summary>
    private bool _isCheckedLevelResCutscene;

    private HalloweenActivityEnergyPropertyView _energyPropView;
    /// <summary>
    /// Grace period after the event closes while on the event map; Refresh counts it down and the
    /// close alert waits until it reaches zero.
    /// </summary>
    private float _leaveHalloweenSceneAfterTimeUpCDSec;
    private bool _isActivityCloseAlerted;
    private bool _isNeedAutoShowActivityMainUI;

    public override ActivityType GetActivityType()
    {
        return ActivityType.Halloween_Event_A;
    }

    public override string GetActivityName()
    {
        return "万圣节活动";
    }

    /// <summary>
    /// Fixed event bundles and videos, plus any room bundles listed under the "Halloween" key.
    /// </summary>
    public override string[] GetDownloadResNames()
    {
        var resNames = new List<string>(new[] {
            "halloweenevent.ab",
            "halloween_intro_cauldron.mp4",
            "halloween_intro_ghosts.mp4",
            "halloween_intro_gravestone_bat.mp4",
            "halloween_intro_lantern.mp4",
            "halloweenprefab.ab"
        });
        if (RoomAbInfo.roomAbs.ContainsKey("Halloween"))
        {
            resNames.AddRange(RoomAbInfo.roomAbs["Halloween"]);
        }
        return resNames.ToArray();
    }

    public override bool ContainsMapEntry()
    {
        return true;
    }

    public override bool ContainsLvBtnDeco()
    {
        return false;
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override ActivityEntry GetEntry()
    {
        return HalloweenActivityEntry.Instance;
    }

    public override ActivityMapPlayBtnDeco GetMapPlayBtnDeco()
    {
        return null;
    }

    /// <summary>
    /// On the event map the items count as ready only once its map controller exists; on any other
    /// map this is always true. The cutscene checks are gated on it.
    /// </summary>
    protected override bool GetIsMapItemsReady()
    {
        if (GameManager.Instance.User.CurrentMap == MapType.Halloween)
        {
            return HalloweenActivityMapController.Current != null;
        }
        return true;
    }

    /// <summary>
    /// Resets every per-run field so state from a previous run of the event cannot leak, then
    /// registers the map enter and leave handlers.
    /// </summary>
    protected override void OnInited()
    {
        _winCountBeforeLevel = -1;
        _totalWinCountBeforeLevel = -1;
        _energyLeftBeforeLevel = -1;

        ClearDelayInfos();
        _awardsCache = null;
        _hasGotAwardsCache = false;

        _lastLevelRes = -1;

        _isCheckedLevelResCutscene = false;

        // Removes an event counter view left over from a previous run and restores the normal one.
        if (_energyPropView != null)
        {
            ResetEnergyPropertyView();
        }
        _leaveHalloweenSceneAfterTimeUpCDSec = 0f;
        _isActivityCloseAlerted = false;

        EventManager.RegisterEvent(ENTERY_ACTIVITY_MAP, EnteryHalloweenMap);
        EventManager.RegisterEvent(LEAVE_ACTIVITY_MAP, LeaveHalloweenMap);
    }

    protected override void OnUserModelDeserialized()
    {
        // Grants awards for a period that the saved model shows as won but not yet rewarded, and
        // advances the period.
        CheckForReissueAwards();
    }

    public override void OnUserLogin(bool launch)
    {

    }

    /// <summary>
    /// Prepares the event map before it is shown and decides which progress the map UI starts from.
    /// </summary>
    protected override void OnReadyToShowMapScene(MapType mapType)
    {
        ClearDelayInfos();
        if (mapType == MapType.Halloween)
        {
            // Coming from another map scene rather than a level, so the previous level result no
            // longer applies.
            if (GameManager.Instance.LastSceneType == SceneType.MapScene)
            {
                _lastLevelRes = -1;
            }
            if (HalloweenActivityMapUI.Instance == null)
            {
                UIManager.Instance.AddToHolder(UIHolderType.HUD, AssetUtility.InstantiatePrefab(MAP_UI_PREFAB).transform, false);
            }
            // After a win the view starts one step back so OnMapSceneShown's OnLevelWin can
            // animate to the new count, e.g. winCount 3 initialises at 2.
            if (_lastLevelRes == 1)
            {
                HalloweenActivityMapUI.Instance.InitView(_userModel.period, _userModel.winCount - 1);
            }
            else
            {
                // A loss that used the last attempt already reset winCount to 0 in OnLevelStarted,
                // so the level status is reset to the period's first level.
                if (_lastLevelRes == 2 && _userModel.energyLeft == 0)
                {
                    var levelStatus = ActivityManager.Instance.GetLevelStatus(LevelGroupType.HalloweenActivity);
                    if (levelStatus != null)
                    {
                        levelStatus.Reset(GetNextLevelId());
                    }
                }
                HalloweenActivityMapUI.Instance.InitView(_userModel.period, _userModel.winCount);
            }
            if (GetPeriod() == ActivityPeriod.Started)
            {
                // The next level status is registered only while the event is running.
                ActivityManager.Instance.AddLevelStatus(LevelGroupType.HalloweenActivity, GetNextLevelId());
            }
            _isCheckedLevelResCutscene = false;
        }
        // Cleared on every map show; Refresh sets it again on the main map when a new day is
        // crossed.
        _isNeedAutoShowActivityMainUI = false;
        // Once the close cutscene is finished and the main map is the scene, the base finish
        // handling runs.
        if (GetStatus() != ActivityStatus.Closed && IsEverythingFinished())
        {
            OnEverythingFinshed();
        }
    }

    /// <summary>
    /// Plays the win animation and records that the event map decoration was earned, which OnClosed
    /// later checks.
    /// </summary>
    protected override void OnMapSceneShown(MapType mapType)
    {
        if (GameManager.Instance.User.CurrentMap == MapType.Halloween)
        {
            if (_lastLevelRes == 1)
            {
                HalloweenActivityMapUI.Instance.OnLevelWin();
                _userModel.hasGotHalloweenMapDeco = true;
            }
            // Reports "0" when the map was entered directly and "1" after any level result,
            // including a leave without a move.
            Tracker.Instance.TrackEnterHalloweenMap(_lastLevelRes == -1 ? "0" : "1");
        }
    }

    protected override void OnPreStarted()
    {
    }

    /// <summary>
    /// No start cutscene exists (GetStartCutscenePath returns null), so the open cutscene is marked
    /// triggered and finished right away.
    /// </summary>
    protected override void OnStarted()
    {
        _userModel.isOpenCutsceneTriggered = true;
        _userModel.isOpenCutsceneFinished = true;

        CheckUnlockCharacters();
        RefreshResidentElements();

        Tracker.Instance.TrackOpenHalloween();
    }

    //重置界面
    private void ClearDelayInfos()
    {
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

    protected override string GetStartCutscenePath(MapType mapType)
    {
        return null;
    }

    /// <summary>
    /// The close cutscene only exists for the house and island maps; any other map gets null.
    /// </summary>
    protected override string GetCloseCutscenePath(MapType mapType)
    {
        if (mapType == MapType.House)
        {
            return _CUTSCENE_CLOSE_HOUSE;
        }
        else if (mapType == MapType.Island)
        {
            return _CUTSCENE_CLOSE_ISLAND;
        }
        return null;
    }

    /// <summary>
    /// Records which one-time cutscenes finished. The level-complete path with a count equal to the
    /// period's level count is the last level's cutscene, e.g. period 0 with 5 levels matches
    /// Stage1_5.
    /// </summary>
    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
        if (cutscenePath == _CUTSCENE_START_ACTIVITY_MAP)
        {
            _userModel.isHalloweenSceneOpenCutsceneFinished = true;
        }
        else if (cutscenePath == string.Format(_CUTSCENE_LEVEL_COMPLETE_TEMPLETE, _userModel.period + 1,
                 HalloweenActivityConfig.Current.GetLevels(_userModel.period).Count))
        {
            _userModel.SetPeriodCompleteCutsceneFinished(_userModel.period);
        }
        else if (cutscenePath == GetCloseCutscenePath(GameManager.Instance.User.CurrentMap))
        {
        }
    }

    /// <summary>
    /// Shows the gift view only after SendAwards has granted the cached items; a cache that was
    /// never granted is not shown.
    /// </summary>
    private bool CheckShowOpenGiftView()
    {
        if (_awardsCache != null && _hasGotAwardsCache)
        {
            ShowOpenGiftView();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Grants each cached item once; the flag guard stops a second call from granting again. Lives
    /// and unlimited lives are summed into a single hold, e.g. two energy items of 2 and 3 hold
    /// back 5.
    /// </summary>
    private void SendAwards()
    {
        if (_awardsCache != null && !_hasGotAwardsCache)
        {
            int energyNum = 0;
            int unlimitEnergyNum = 0;
            foreach (var item in _awardsCache)
            {
                GameManager.Instance.User.GetAward(item, TrackGotSource.HalloweenActivity);
                if (item.type == SysteItemType.Diamond)
                {
                    // A float.MaxValue delay holds the shown counter at its old value until the
                    // gift view releases it. Only the last diamond hold is kept; lives and
                    // unlimited lives share one energy hold.
                    _currGoldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, item.num, true);
                }
                else if (item.type == SysteItemType.Energy)
                {
                    energyNum += item.num;
                }
                else if (item.type == SysteItemType.UnlimitEnergy)
                {
                    unlimitEnergyNum += item.num;
                }
            }
            // No energy hold is created when the reward has no lives.
            if (energyNum > 0 || unlimitEnergyNum > 0)
            {
                _currEnergyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(energyNum, unlimitEnergyNum), true);
            }
            _hasGotAwardsCache = true;
            // Persisted per period; CheckForReissueAwards reads it to avoid granting the same
            // period twice.
            _userModel.SetGotPeriodAwards(_userModel.period);

            Tracker.Instance.TrackGotHalloweenRewards((_userModel.period + 1).ToString());
        }
    }

    /// <summary>
    /// Box prefab is chosen by period + 1 and placed on the effect layer with a reset transform.
    /// </summary>
    private void ShowOpenGiftView()
    {
        var go = AssetUtility.InstantiatePrefab(string.Format(TREASURE_BOX_PREFAB, _userModel.period + 1));
        if (go != null)
        {
            go.transform.SetParent(UIManager.Instance.GetHolderByType(UIHolderType.Effect));
            go.transform.localPosition = Vector3.zero;
            go.transform.localEulerAngles = Vector3.zero;
            go.transform.localScale = Vector3.one;

            Spine.Unity.SkeletonGraphic spineAnimation = go.GetComponent<Spine.Unity.SkeletonGraphic>();

            // Zero mix times make the box animations switch without blending.
            spineAnimation.AnimationState.Data.DefaultMix = 0;
            spineAnimation.AnimationState.Data.SetMix("strike", "still1", 0);
            spineAnimation.AnimationState.Data.SetMix("still1", "shou", 0);

            PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(_awardsCache, go.transform, _currGoldDelayInfo,
                _currEnergyDelayInfo, null, string.Empty, true, string.Empty, string.Empty, string.Empty, null));
            // OnOpenGiftViewClosed advances the period; it filters by source and unregisters
            // itself.
            EventManager.RegisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);
        }
    }

    /// <summary>
    /// Clearing the cache lets GetIsCanClose pass; the period advances and winCount resets unless
    /// this was the last period.
    /// </summary>
    private void OnOpenGiftViewClosed(RewardBoxSourceType sourceType)
    {
        if (sourceType == RewardBoxSourceType.HalloweenActivity)
        {
            EventManager.UnregisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);
            _awardsCache = null;
            if(_userModel.period < HalloweenActivityController.PERIOD_AMOUNT-1)
            {
                _userModel.period = _userModel.period + 1;
                _userModel.winCount = 0;
                HalloweenActivityMapUI.Instance.InitView(_userModel.period, _userModel.winCount);
            }
        }
    }

    /// <summary>
    /// Plays the event map intro once per save, only when the map items are ready.
    /// </summary>
    private bool CheckHalloweenMapIntroCutscenePlay()
    {
        if (!_userModel.isHalloweenSceneOpenCutsceneFinished && GetIsMapItemsReady())
        {
            PlayCutscene(_CUTSCENE_START_ACTIVITY_MAP, CutsceneStartType.Event);
            _userModel.isHalloweenSceneOpenCutsceneTriggered = true;

            // Marks the level-result check as done so the intro and a result cutscene do not both
            // play on the same showing.
            _isCheckedLevelResCutscene = true;

            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true whenever the check runs, even when the result was -1 or 0 and nothing plays, so
    /// that call of the auto-show chain ends there.
    /// </summary>
    private bool CheckLevelResCutscenePlay()
    {
        if (!_isCheckedLevelResCutscene && GetIsMapItemsReady())
        {
            if (_lastLevelRes == 1)
            {
                // Winning the period's last level plays the period-complete cutscene instead of
                // the per-level one.
                if (_userModel.winCount == HalloweenActivityConfig.Current.GetLevels(_userModel.period).Count)
                {
                    CheckPeriodCompleteCutscenePlay();
                }
                else
                {
                    // e.g. period 1 after the second win plays Stage2_2.
                    PlayCutscene(string.Format(_CUTSCENE_LEVEL_COMPLETE_TEMPLETE, _userModel.period + 1, _userModel.winCount), CutsceneStartType.Event);
                }
            }
            else if (_lastLevelRes == 2 && _userModel.energyLeft == 0)
            {
                PlayCutscene(string.Format(_CUTSCENE_STAGE_FAIL_TEMPLETE, _userModel.period + 1), CutsceneStartType.Event);
                // lastWinCount is the win count before the failed level, stored in OnLevelStarted.
                EventManager.ExecuteEvent("SHOW_HALLOWEEN_SKIN_EVENT", _userModel.period, _userModel.lastWinCount);
            }
            _isCheckedLevelResCutscene = true;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Plays the complete cutscene for the current period only if not already finished, and marks
    /// it finished as it starts playing.
    /// </summary>
    private bool CheckPeriodCompleteCutscenePlay()
    {
        if (_userModel.energyLeft > 0)
        {
            for (int period = 0; period < PERIOD_AMOUNT; period++)
            {
                if (_userModel.period == period && !_userModel.GetIsPeriodCompleteCutsceneFinished(period))
                {
                    PlayCutscene(string.Format(_CUTSCENE_LEVEL_COMPLETE_TEMPLETE, period + 1, "Complete"), CutsceneStartType.Event);
                    _userModel.SetPeriodCompleteCutsceneFinished(period);
                    return true;
                }
            }
        }
        return false;
    }

    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
    }

    /// <summary>
    /// Runs the event map steps in priority order; each returns true after starting one action so
    /// the later steps wait for a later call.
    /// </summary>
    public override bool CheckBlockMapSceneAutoShow(MapType mapType)
    {
        if (GameManager.Instance.IsActiveMapScene())
        {
            if (mapType == MapType.Halloween)
            {
                if (CheckHalloweenMapIntroCutscenePlay())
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
                // After the final period is completed the player is sent home once; the persisted
                // flag stops it repeating.
                if (_userModel.isCompleted && !_userModel.isAutoLeaveAfterCompleteTriggered)
                {
                    LeaveHalloweenMap();
                    _userModel.isAutoLeaveAfterCompleteTriggered = true;
                    return true;
                }
                // After closing, the first call shows the alert and a later call leaves the map.
                if (_userModel.isClosed && _leaveHalloweenSceneAfterTimeUpCDSec <= 0f)
                {
                    if (!_isActivityCloseAlerted)
                    {
                        ShowCloseAlert();
                    }
                    else
                    {
                        LeaveHalloweenMap();
                    }
                    return true;
                }
            }
            // Daily auto-show of the main UI; recording the refresh time stops it until the next
            // day is crossed.
            if (_isNeedAutoShowActivityMainUI)
            {
                PopupPanelManager.Current.ShowHalloweenActivityMainUI();
                _userModel.lastAutoShowMainUITime = _userModel.lastRefreshTime;
                _isNeedAutoShowActivityMainUI = false;
                return true;
            }
        }

        // The close cutscene check runs in any map scene, after the event map steps.
        if (CheckPlayCloseCutscene() != null)
        {
            return true;
        }

        return false;
    }

    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        return levelStatus.IsHalloweenActivityLevel();
    }

    /// <summary>
    /// Entering an event level first grants any award owed by the saved progress.
    /// </summary>
    public override void OnEnteredLevelScene(LevelStatus levelStatus)
    {
        if (IsLevelTypeAvailable(levelStatus))
        {
            CheckForReissueAwards();
        }
    }

    /// <summary>
    /// Charges the attempt at level start; a win or a leave without a move later restores from the
    /// snapshots taken here.
    /// </summary>
    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            _userModel.AddLevelPlayCount(levelStatus.Level, 1);

            // lastWinCount is kept for the fail cutscene event after a loss.
            _userModel.lastWinCount = _userModel.winCount;
            _winCountBeforeLevel = _userModel.winCount;
            _totalWinCountBeforeLevel = _userModel.totalWinCount;
            _energyLeftBeforeLevel = _userModel.energyLeft;

            // Charging up front means a loss needs no extra handling.
            _userModel.energyLeft = _userModel.energyLeft - 1;
            // Using the last attempt wipes the period's progress now and starts the refill timer.
            // e.g. energy 1, winCount 3, total 10 becomes energy 0, winCount 0, total 7.
            if (_userModel.energyLeft == 0)
            {
                _userModel.totalWinCount = _userModel.totalWinCount - _userModel.winCount;
                _userModel.winCount = 0;
                _userModel.energyRecoverStartTime = _userModel.lastRefreshTime;
            }
            // Tracked as a new challenge when starting from zero wins and either this level's
            // first play or a full energy pool.
            if (_winCountBeforeLevel == 0)
            {
                if (_userModel.GetLevelPlayCount(levelStatus.Level) == 1
                    || _energyLeftBeforeLevel == MAX_ENERGY_COUNT)
                {
                    Tracker.Instance.TrackHalloweenChallenge(GetNextLevelId(), (_userModel.period + 1).ToString());
                }
            }

            _lastLevelRes = 2;
        }
    }

    /// <summary>
    /// Restores energy from the snapshot, so a win costs no attempt. e.g. the case above then wins:
    /// winCount 4, total 11, energy 1.
    /// </summary>
    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            _userModel.winCount = _winCountBeforeLevel + 1;
            _winCountBeforeLevel = -1;
            _userModel.totalWinCount = _totalWinCountBeforeLevel + 1;
            _totalWinCountBeforeLevel = -1;
            _userModel.energyLeft = _energyLeftBeforeLevel;
            _energyLeftBeforeLevel = -1;

            // Winning the period's last level grants its awards now; the gift view on the map
            // shows them later.
            if (_userModel.winCount == HalloweenActivityConfig.Current.GetLevels(_userModel.period).Count)
            {
                _awardsCache = HalloweenActivityConfig.Current.GetAwards(_userModel.period);
                _hasGotAwardsCache = false;
                SendAwards();
                // On the last period the event is completed and the period is not advanced.
                if (_userModel.period == HalloweenActivityController.PERIOD_AMOUNT - 1)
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

    /// <summary>
    /// Leaving before any move undoes the level start completely, including the attempt charge.
    /// </summary>
    public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            _userModel.winCount = _winCountBeforeLevel;
            _winCountBeforeLevel = -1;
            _userModel.totalWinCount = _totalWinCountBeforeLevel;
            _totalWinCountBeforeLevel = -1;
            _userModel.energyLeft = _energyLeftBeforeLevel;
            _energyLeftBeforeLevel = -1;

            _lastLevelRes = 0;
        }
    }

    /// <summary>
    /// The grace countdown runs on every call; the energy and daily checks only run when the base
    /// refresh reports true.
    /// </summary>
    public override bool Refresh(float delta)
    {
        if (_leaveHalloweenSceneAfterTimeUpCDSec > 0f)
        {
            _leaveHalloweenSceneAfterTimeUpCDSec -= delta;
        }
        if (base.Refresh(delta))
        {
            if (_userModel.energyLeft == 0
                && _userModel.energyRecoverStartTime > 0L)
            {
                // Seconds left before refill, e.g. energyRecoverSec 1800 with 600 elapsed gives
                // 1200, which is pushed to the bound view.
                var cdSec = HalloweenActivityConfig.Current.energyRecoverSec - (_userModel.lastRefreshTime - _userModel.energyRecoverStartTime);
                if (cdSec <= 0L)
                {
                    // Zeroing the start time stops the refill check until the next time energy
                    // runs out.
                    _userModel.energyRecoverStartTime = 0L;
                    _userModel.energyLeft = MAX_ENERGY_COUNT;

                    Tracker.Instance.TrackHalloweenGotEnergy(MAX_ENERGY_COUNT.ToString(), "0", (_userModel.period + 1).ToString());
                }
                else
                {
                    ModelBinder.OnPropChanged(ENERGY_RECOVER_SEC_PROP_KEY, (int)cdSec);
                }
            }

            // Flags the daily main UI when on the main map, the event is running and a day has
            // passed since the last auto-show.
            if (GameManager.Instance.IsActiveMainMapScene()
                && !_isNeedAutoShowActivityMainUI
                && GetPeriod() == ActivityPeriod.Started
                && TimeManager.IsCrossDay(_userModel.lastRefreshTime, _userModel.lastAutoShowMainUITime, false))
            {
                _isNeedAutoShowActivityMainUI = true;
            }

            return true;
        }

        return false;
    }

    protected override bool GetIsCanClose()
    {
        // Closing also waits until a pending period reward has been shown and cleared.
        return _userModel.timeLeft <= 0 && _awardsCache == null;
    }

    protected override void OnClosed(bool byServer)
    {
        // Without the map decoration the close cutscene is skipped and marked done right away.
        if (!_userModel.hasGotHalloweenMapDeco)
        {
            _userModel.isCloseCutsceneTriggered = true;
            _userModel.isCloseCutsceneFinished = true;

            CheckUnlockCharacters();
            RefreshResidentElements();
        }

        if (GameManager.Instance.User.CurrentMap == MapType.Halloween)
        {
            // Five seconds before CheckBlockMapSceneAutoShow shows the close alert on the event
            // map.
            _leaveHalloweenSceneAfterTimeUpCDSec = 5f;

            //关闭activity界面
            if (HalloweenActivityBuyEnergyUI.instance != null && HalloweenActivityBuyEnergyUI.instance.gameObject.activeInHierarchy
                && !HalloweenActivityBuyEnergyUI.instance.IsHiding())
            {
                PopupPanelManager.Current.HideHalloweenActivityBuyEnergyUI(HalloweenActivityBuyEnergyUI.instance);
            }
            if (HalloweenActivityIntroUI.instance != null && HalloweenActivityIntroUI.instance.gameObject.activeInHierarchy
                && !HalloweenActivityIntroUI.instance.IsHiding())
            {
                PopupPanelManager.Current.HideHalloweenActivityIntroUI(HalloweenActivityIntroUI.instance);
            }
            if (HalloweenActivityMainUI.instance != null && HalloweenActivityMainUI.instance.gameObject.activeInHierarchy
                && !HalloweenActivityMainUI.instance.IsHiding())
            {
                PopupPanelManager.Current.HideHalloweenActivityMainUI(HalloweenActivityMainUI.instance);
            }
            if (HalloweenActivityStatusUI.instance != null && HalloweenActivityStatusUI.instance.gameObject.activeInHierarchy
                && !HalloweenActivityStatusUI.instance.IsHiding())
            {
                PopupPanelManager.Current.HideHalloweenActivityStatusUI(HalloweenActivityStatusUI.instance);
            }
        }

        EventManager.UnregisterEvent(ENTERY_ACTIVITY_MAP, EnteryHalloweenMap);
        EventManager.UnregisterEvent(LEAVE_ACTIVITY_MAP, LeaveHalloweenMap);
    }

    /// <summary>
    /// Unlike OnClosed, killing the event sends the player off the event map at once.
    /// </summary>
    protected override void OnKilled()
    {
        EventManager.UnregisterEvent(ENTERY_ACTIVITY_MAP, EnteryHalloweenMap);
        EventManager.UnregisterEvent(LEAVE_ACTIVITY_MAP, LeaveHalloweenMap);
        if (GameManager.Instance.User.CurrentMap == MapType.Halloween)
        {
            LeaveHalloweenMap();
        }
    }

    protected override bool IsEverythingFinished()
    {
        // Finished once the close cutscene is done and the player is on the main map scene.
        return _userModel.isCloseCutsceneFinished && GameManager.Instance.IsMainMapScene();
    }

    /// <summary>
    /// During a level the snapshot is returned so views show the pre-level values; it is -1 if no
    /// level start was recorded.
    /// </summary>
    public int GetTotalWinCount(bool isPlayingLevel)
    {
        if (isPlayingLevel)
        {
            return _totalWinCountBeforeLevel;
        }
        return _userModel.totalWinCount;
    }

    /// <summary>
    /// During a level this returns energy before the charge, e.g. 3 while the model already holds
    /// 2.
    /// </summary>
    public int GetCurEnergy(bool isPlayingLevel)
    {
        if (isPlayingLevel)
        {
            return _energyLeftBeforeLevel;
        }
        return _userModel.energyLeft;
    }

    /// <summary>
    /// Handles a saved win count that reached the period's level count: grants an unrecorded award
    /// without a gift view, then moves to the next period or completes the event. e.g. 5 levels,
    /// period 0, winCount 5 becomes period 1, winCount 0.
    /// </summary>
    private void CheckForReissueAwards()
    {
        var levels = HalloweenActivityConfig.Current.GetLevels(_userModel.period);
        if (_userModel.winCount >= levels.Count)
        {
            if (!_userModel.GetIsGotPeriodAwards(_userModel.period))
            {
                _awardsCache = HalloweenActivityConfig.Current.GetAwards(_userModel.period);
                _hasGotAwardsCache = false;
                SendAwards();
                // No gift view follows, so the holds are removed and the cache cleared, letting
                // the counters show the new totals at once.
                ClearDelayInfos();
                _awardsCache = null;
            }
            if (_userModel.period < HalloweenActivityController.PERIOD_AMOUNT-1)
            {
                _userModel.period = _userModel.period + 1;
                _userModel.winCount = _userModel.winCount - levels.Count;
            }
            else
            {
                _userModel.isCompleted = true;
            }
        }
    }

    /// <summary>
    /// Ignored when already on the event map; otherwise a loading screen runs GotoHalloweenMap.
    /// </summary>
    private void EnteryHalloweenMap()
    {
        if (GameManager.Instance.User.CurrentMap != MapType.Halloween)
        {
            LoadingTips.Instance.Show(true, GotoHalloweenMap, LoadingAnimBase.LoadingAnimType.HalloweenAnim);
        }
    }

    private void GotoHalloweenMap()
    {
        HopEnvController.Current.Status = HopEnvStatus.HalloweenMap;
        HopEnvController.Current.ChangeMap(MapType.Halloween.ToString());

        // Puts the event counter view next to the normal energy view, first among its siblings,
        // hides the normal one and makes the event view current.
        _energyPropView = UnityEngine.Object.Instantiate<GameObject>(QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(ENERGY_PROP_VIEW_PREFAB)).GetComponent<HalloweenActivityEnergyPropertyView>();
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

        // A fresh entry has no level result, so no result cutscene plays.
        _lastLevelRes = -1;
    }

    private void OnPrepareLeaveHalloweenMap()
    {
        CheckForReissueAwards();
    }

    /// <summary>
    /// Pending awards are settled before the loading screen sends the player back to the last map.
    /// </summary>
    private void LeaveHalloweenMap()
    {
        if (GameManager.Instance.User.CurrentMap == MapType.Halloween)
        {
            OnPrepareLeaveHalloweenMap();
            LoadingTips.Instance.Show(true, GotoHomeMap, LoadingAnimBase.LoadingAnimType.HalloweenAnim);
        }
    }

    /// <summary>
    /// The event counter view is removed before the map changes back.
    /// </summary>
    private void GotoHomeMap()
    {
        ResetEnergyPropertyView();

        HopEnvController.Current.Status = HopEnvStatus.Normal;
        HopEnvController.Current.ChangeMap(GameManager.Instance.User.LastMap.ToString());
    }

    /// <summary>
    /// The normal view is restored only if the event view is still the current one; the event view
    /// is destroyed either way.
    /// </summary>
    private void ResetEnergyPropertyView()
    {
        if (_energyPropView != null)
        {
            if (UserInfo.Current != null && UserInfo.Current.energyPropertyView == _energyPropView)
            {
                UserInfo.Current.SetCurrEnergyPropertyView(null);
                UserInfo.Current.energyPropertyView.gameObject.SetActive(true);
            }
            MonoBehaviour.Destroy(_energyPropView.gameObject);
            _energyPropView = null;
        }
    }

    /// <summary>
    /// Picks the level after the current win count. Past the end of the last period it repeats the
    /// last level; otherwise it rolls over to the next period's first level. e.g. period 1 with 5
    /// of 5 wins returns period 2's level 0.
    /// </summary>
    public override int GetNextLevelId()
    {
        var levels = HalloweenActivityConfig.Current.GetLevels(_userModel.period);
        var index = _userModel.winCount;
        if (index >= levels.Count)
        {
            if (_userModel.period == HalloweenActivityController.PERIOD_AMOUNT-1)
            {
                index = levels.Count-1;
            }
            else
            {
                levels = HalloweenActivityConfig.Current.GetLevels(_userModel.period+1);
                index = 0;
            }
        }
        return levels[index];
    }

    private void ShowCloseAlert()
    {
        AlertInfo info = new AlertInfo();
        info.content = LangConfig.Current.GetLangByKey("Halloween_Event_End");
        PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_HalloweenActivityClose, info, AlertType.OK);
        // Set once the alert is shown so the next check in CheckBlockMapSceneAutoShow leaves the
        // map instead.
        _isActivityCloseAlerted = true;
    }

    public void CheatWinLevelInMapScene()
    {
    }

    public void CheatLoseLevelInMapScene()
    {
    }
}
