/*
 * Runs a snowball score event against generated NPC rivals. Starting an eligible level spends one
 * snow level (floored at 0) after saving the old value. A win scores the configured total for the
 * saved level and restores that level plus one, capped at snowMaxLv, while streak and round
 * counters follow consecutive wins. Map-scene preparation refreshes grade and ranking and requests
 * robot names and head icons, which OnGetEventCRobotsInfoResult applies once.
 * CheckBlockMapSceneAutoShow picks which popup or entry animation to show, and
 * SendAwardsAndOpenGiftView grants the final rank awards, holding gold and energy displays through
 * delay infos.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine.UI;
using System;
using Spine.Unity;
using System.Collections.Generic;
using System.Linq;

public class SnowBallActivityController : ActivityController
{
    /// <summary>
    //  雪球大战活动
    /// </summary>
    public const string ICON_PREFAB = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallEntry.prefab";
    public const string LV_BTN_IMG = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBall_LevelIcon.png";
    public const string PICTURE_UI = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallPostcard.prefab";
    public const string OPEN_TUTO_UI = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallNotice.prefab";
    public const string INFO_MAIN_UI = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallExplain.prefab";
    public const string RANK_MAIN_UI = "Assets/Art/AbResources/Activity/DailyEventSnowBall/MapUISnowBallBox.prefab";
    public const string AWARD_ACTOR = "Assets/Art/AbResources/Activity/DailyEventSnowBall/ActorSpineAward.prefab";
    public const string MAN_THROW_SNOW_BALL = "Assets/Art/AbResources/Activity/DailyEventSnowBall/ManThrowSnowBall.prefab";
    public const string LEVEL_SNOW_BALL_EFF = "Assets/Art/AbResources/Activity/DailyEventSnowBall/LevelSnowBallBombEffect.prefab";
    public const string LEVEL_SNOW_BALL_EFF_TEXT = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallText.prefab";
    public const string LEVEL_STARTBOX_UI = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBall_StartBox.prefab";
    public const string LEVEL_WIN_UI = "Assets/Art/AbResources/Activity/DailyEventSnowBall/LevelWinSnowBall.prefab";
    public const string LEVEL_QUIT = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallGiveUp.prefab";
    public const string REWARDBOX_PREFAB = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBall_Baoxiang.prefab";
    public const string SOUND_SNOW_BALL = "Assets/Art/AbResources/Activity/DailyEventSnowBall/Snowball.wav";
    public const string SOUND_SNOW_COUNT_DOWN = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallCountDown.prefab";
    public const string SOUND_SNOW_HINT = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallHint.prefab";

    private SnowBallActivityUserModel _userModel = new SnowBallActivityUserModel();

    /// <summary>
    /// Score earned by the last won level, waiting for the entry animation. OnLevelStarted zeroes
    /// it, OnLevelWined sets it, and CheckBlockMapSceneAutoShow clears it after the animation or
    /// when no entry exists.
    /// </summary>
    private int _flyScore;
    /// <summary>
    /// Holds returned by AddDelayInfo when awards are granted, kept so the gift view can receive
    /// them and ClearDelayInfos can remove them later.
    /// </summary>
    private PropertyViewDelayInfo<int> _currGoldDelayInfo;
    private PropertyViewDelayInfo<EnergyStruct> _currEnergyDelayInfo;

    public int FlyScore { get { return _flyScore; } }

    /// <summary>
    /// Returns -1 when the event is not started or the model is null. Inside a level the saved
    /// pre-level value is used because OnLevelStarted has already lowered playerSnowLevel: starting
    /// at level 3 leaves lastPlayerSnowLevel 3 and playerSnowLevel 2, so GetSnowLevel(true) gives
    /// 3.
    /// </summary>
    public int GetSnowLevel(bool isInLevel) {
        if (GetPeriod() != ActivityPeriod.Started) {
            return -1;
        }

        if (_userModel == null) { 
            return -1;
        }

        if (isInLevel) {
            return _userModel.lastPlayerSnowLevel;
        }
        return _userModel.playerSnowLevel;
    }

    public int GetSnowCount(bool isInLevel) {
        // The -1 result from GetSnowLevel maps to 0 snowballs instead of being passed to the
        // config lookup.
        int level = GetSnowLevel(isInLevel);
        if ( level == -1) {
            return 0;
        }
        else{
            return SnowBallActivityConfig.Instance.GetSnowCount(level);
        }
    }

    public int GetPerSnowScore() {
        return SnowBallActivityConfig.Instance.GetPerSnowScore();
    }

    public int GetOperateCount() {
        return SnowBallActivityConfig.Instance.GetOperateCount();
    }

    public int GetTotalScore(bool isInLevel) {
        // Same -1 guard as GetSnowCount, giving 0 points when the event is not running.
        int level = GetSnowLevel(isInLevel);
        if (level == -1) {
            return 0;
        }
        else{
            return SnowBallActivityConfig.Instance.GetSnowTotalScore(level);
        }
    }
    #region action

    public void SendAwardsAndOpenGiftView() {
        // Looks up awards for the current rank and tags each with the snowball track source before
        // they are granted or shown.
        var awards = SnowBallActivityConfig.Instance.GetLastAwardByRank(_userModel.curRank);
        foreach (var award in awards) {
            award.trackSource = TrackGotSource.SnowBallActivity;
        }
        // Ranks above 15 go to the collect-awards view; ranks up to 15 are granted here and shown
        // in the opening chest.
        if (_userModel.curRank > 15) {
            CollectAwardsView.CollectAwardsViewData data = new CollectAwardsView.CollectAwardsViewData(awards, RewardBoxSourceType.SnowBallActivity, null, 
                "Snowball_Reward_Content", true, "Snowball_Reward_Title");
            PopupPanelManager.Current.ShowCollectAwardsView(data);
        }
        else {
            SendAwards(awards);
            ShowOpenGiftView(awards);
        }

        // Tracking buckets ranks: 1, 2 and 3 keep their own value, 4 through 15 become "4" (rank 9
        // gives "4"), and any other rank, including 16 or above, becomes "5".
        string category = string.Empty;
        if (_userModel.curRank == 1) {
            category = "1";
        }
        else if (_userModel.curRank == 2) {
            category = "2";
        }
        else if (_userModel.curRank == 3) {
            category = "3";
        }
        else if (_userModel.curRank >= 4 && _userModel.curRank <= 15) {
            category = "4";
        }
        else {
            category = "5";
        }
        // Setting this stops CheckBlockMapSceneAutoShow from showing the end-awards popup again
        // and is one of the conditions GetIsCanClose needs.
        _userModel.hasGotOverAwards = true;
        Tracker.Instance.TrackGetRankAward(_userModel.playerCategory, category, _userModel.curRank.ToString(),
            GetConfig().Id.ToString());
    }

    #endregion

    #region ActivityController
    public override bool ContainsMapEntry() {
        return true;
    }

    public override bool ContainsLvBtnDeco() {
        return true;
    }

    public override string[] GetDownloadResNames() {
        return new[] { "snowballactivity.ab", FB_HEAD_PORTRAIT_AB_NAME };
    }

    public override ActivityType GetActivityType() {
        return ActivityType.SnowballEvent;
    }

    public override string GetActivityName() {
        return "雪球大战活动";
    }

    public override ActivityUserModel GetUserModel() {
        return _userModel;
    }

    public override ActivityEntry GetEntry() {
        return SnowBallActivityEntry.Instance;
    }

    public override ActivityMapPlayBtnDeco GetMapPlayBtnDeco() {
        return SnowBallActivityLvBtnDeco.Instance;
    }

    protected override bool GetIsMapItemsReady() {
        return true;
    }

    protected override string GetStartCutscenePath(MapType mapType) {
        // Only normal maps get the begin cutscene; any other map type returns null.
        if (AreaConfig.IsNormalMap(mapType)) {
            return SnowBallActivityConfig.Instance.staticItem.beginCutScenePath;
        }
        return null;
    }

    protected override string GetCloseCutscenePath(MapType mapType) {
        return null;
    }

    public override bool IsLevelTypeAvailable(LevelStatus levelStatus) {
        // A null status is never available. Cheat mode also admits other level types besides main
        // and bonus levels.
        if (GameManager.Instance.IsCheat) {
            return levelStatus != null && (levelStatus.IsMainOrBonusLevel() || levelStatus.IsOtherLevel());
        }
        return levelStatus != null && levelStatus.IsMainOrBonusLevel();
    }

    protected override void OnInited() {
        // Drops any display holds still registered before the controller begins.
        ClearDelayInfos();
    }

    protected override void OnUserModelDeserialized() {
        
    }

    public override void OnUserLogin(bool launch) {

    }

    protected override void OnReadyToShowMapScene(MapType mapType) {
        // Releases display holds from an earlier award before the map is shown again.
        ClearDelayInfos();
        // Repeats the robot-info request while no names have arrived. The count truncates
        // npcs.Count times a random factor in [0.55, 0.85], so 20 NPCs with factor 0.7 ask for 14.
        if (!_userModel.isClosed && !_userModel.hasGotNPCHeadIconsAndNames && _userModel.npcs.Count > 0) {
            int number = (int)(_userModel.npcs.Count * UnityEngine.Random.Range(0.55f, 0.85f));
            GameServerHelper.Instance.GetEventCRobotsInfo(number);
        }
        
        // Grade and ranking are recomputed only during a started, normal event with NPCs present.
        if (GetPeriod() == ActivityPeriod.Started && GetStatus() == ActivityStatus.Normal && _userModel.npcs.Count > 0) {
            _userModel.CheckScoreGrade();
            _userModel.RefreshRankList();
        }
    }

    protected override void OnMapSceneShown(MapType mapType) {
    }

    protected override void OnPreStarted() {
    }

    protected override void OnStarted() {
        // Both level fields start at beginLv so in-level and out-of-level queries agree before the
        // first level.
        _userModel.playerSnowLevel = SnowBallActivityConfig.Instance.staticItem.beginLv;
        _userModel.lastPlayerSnowLevel = _userModel.playerSnowLevel;
        // The flag is true only when both named tasks are finished.
        if (GameManager.Instance.User.GetTaskInfo("T_BedroomUnpackShoes").Status == TaskStatus.Finish
            && GameManager.Instance.User.GetTaskInfo("T_BedroomGiveRexOldPhoto").Status == TaskStatus.Finish) {
            _userModel.isCompleteActTasks = true;
        }
        else {
            _userModel.isCompleteActTasks = false;
        }
        DailyPassLevelCountUserModel dailyPassLevelCountUserModel = GameManager.Instance.User.GetDataModel<DailyPassLevelCountUserModel>();
        // The category comes from the daily passed-level count and is set before PreCreateNpc,
        // which takes it. The robot request after it sizes itself from the NPCs just created.
        _userModel.playerCategory = SnowBallActivityConfig.Instance.GetPlayerCategory(dailyPassLevelCountUserModel.DailyPassLevelCount);
        _userModel.PreCreateNpc(_userModel.playerCategory);
        if (!_userModel.isClosed && !_userModel.hasGotNPCHeadIconsAndNames) {
            int number = (int)(_userModel.npcs.Count * UnityEngine.Random.Range(0.55f, 0.85f));
            GameServerHelper.Instance.GetEventCRobotsInfo(number);
        }
        // Called after PreCreateNpc so the ranking includes the newly created NPCs.
        _userModel.RefreshRankList(true);
        Tracker.Instance.TrackOpenSnowball(_userModel.playerCategory, GetConfig().Id.ToString());
    }

    protected override void UpdateMapItemsStatus(HopEnvStatus status) {
    }

    protected override void OnLevelStarted(LevelStatus levelStatus) {
        // Only levels accepted by IsCanGetAwardsInLevel change snow state.
        if (IsCanGetAwardsInLevel(levelStatus)) {
            _flyScore = 0;
            // A level is paid for up front: the current level is saved and playerSnowLevel drops
            // by one, floored at 0, so leaving or losing keeps the lower level. From level 0 both
            // fields stay 0.
            _userModel.lastPlayerSnowLevel = _userModel.playerSnowLevel;
            _userModel.playerSnowLevel --;
            _userModel.playerSnowLevel = Math.Max(0, _userModel.playerSnowLevel);
            // The running streak is parked in lastStreakCount and zeroed, so only OnLevelWined can
            // restore and extend it; a level that is not won ends the streak. The tracking
            // counters follow the same pattern.
            _userModel.lastStreakCount = _userModel.streakCount;
            _userModel.streakCount = 0;
            _userModel.trackLastStreakCount = _userModel.trackStreakCount;
            _userModel.trackStreakCount = 0;
            Tracker.Instance.TrackSnowLevelStart(_userModel.playerCategory, _userModel.lastPlayerSnowLevel.ToString(),
                SnowBallActivityConfig.Instance.GetSnowCount(_userModel.lastPlayerSnowLevel).ToString(),
                GetConfig().Id.ToString()
            );
        }
    }

    public override void OnEnteredLevelScene(LevelStatus levelStatus) {
    }

    protected override void OnLevelWined(LevelStatus levelStatus) {
        if (IsCanGetAwardsInLevel(levelStatus)) {
            // The score uses the saved pre-level level, not the lowered one.
            _flyScore = SnowBallActivityConfig.Instance.GetSnowTotalScore(_userModel.lastPlayerSnowLevel);
            // A win restores the saved level plus one, capped by snowMaxLv: with saved level 3 and
            // a maximum of 5 the new level is 4; with saved level 5 it stays 5.
            _userModel.playerSnowLevel = _userModel.lastPlayerSnowLevel + 1;
            _userModel.playerSnowLevel = Math.Min(SnowBallActivityConfig.Instance.staticItem.snowMaxLv, _userModel.playerSnowLevel);
            _userModel.playerScore += _flyScore;
            _userModel.lastAddScoreTime = TimeUtil.GetUTCTimestamp(true);
            // Extends the parked streak: after a streak of 2, level start parks 2 and the win
            // makes streakCount 3. A streakCount of 1 marks the first win after a break and counts
            // a new round.
            _userModel.lastStreakCount ++;
            _userModel.streakCount = _userModel.lastStreakCount;
            if (_userModel.streakCount == 1) {
                _userModel.roundCount ++;
            }
            // Tracking counters are incremented the same way but the buff branch below does not
            // reset them, so they can run ahead of streakCount.
            _userModel.trackLastStreakCount ++;
            _userModel.trackStreakCount = _userModel.trackLastStreakCount;
            if (_userModel.trackStreakCount == 1) {
                _userModel.trackRoundCount ++;
            }
            Tracker.Instance.TrackGotSnowScore(_userModel.playerCategory, _userModel.lastPlayerSnowLevel.ToString(), _userModel.playerSnowLevel.ToString(), 
                _userModel.trackRoundCount.ToString(), _userModel.trackStreakCount.ToString(), _flyScore.ToString(), _userModel.playerScore.ToString(),
                GetConfig().Id.ToString()
            );
            // For category "A" players, reaching streakMax consecutive wins gives a buff to the
            // best NPC and resets both streak fields to 0, so the next win starts a new round.
            if (_userModel.playerCategory.Equals("A") && _userModel.streakCount >= SnowBallActivityConfig.Instance.staticItem.streakMax) {
                _userModel.AddBuffToBestNpc(SnowBallActivityConfig.Instance.staticItem.addNpcCategory);
                _userModel.streakCount = 0;
                _userModel.lastStreakCount = _userModel.streakCount;
            }
        }
    }

    public override void OnLevelCompleted(LevelStatus levelStatus) {
    }

    public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus) {
    }

    public override void CheckNoBlockMapSceneAutoShow(MapType mapType) {
    }

    public override bool CheckBlockMapSceneAutoShow(MapType mapType) {
        // Returns true when it starts something, in priority order: a pending start cutscene, a
        // pending close cutscene, the end-awards popup once time is up and awards are unclaimed,
        // the entry's score animation, then the grade or rank-up popup. If
        // PopupPanelManager.Current is null, the popup branches fall through to false.
        if (CheckPlayStartCutscene() != null) {
            return true;
        }
        if (CheckPlayCloseCutscene() != null) {
            return true;
        }
        
        if (GameManager.Instance.IsActiveMainMapScene() && GetStatus() == ActivityStatus.Normal) {
            if (_userModel.timeLeft <= 0 && !_userModel.hasGotOverAwards) {
                if (PopupPanelManager.Current != null) {
                    PopupPanelManager.Current.ShowSnowBallActivityMainUI(SnowBallActivityMainUI.SHOW_OVER_AWARDS);
                    return true;
                }
            }
            else if (_userModel.timeLeft > 0 && GetPeriod() == ActivityPeriod.Started) {
                if (SnowBallActivityEntry.Instance != null && SnowBallActivityEntry.Instance.gameObject != null) {
                    if (_flyScore != 0 && !SnowBallActivityEntry.Instance.isPlayingAnim) {
                        SnowBallActivityEntry.Instance.ShowAnimation(_flyScore,() => {
                            _flyScore = 0;
                        });
                        return true;
                    }
                }
                else {
                    // The entry object is missing, so the pending score is dropped and the grade
                    // and rank popups below are not held back by it.
                    _flyScore = 0;
                }
                if (_userModel.scoreCurGrade != 0 || _userModel.isScoreRankUp) {
                    // Grade and rank popups wait until _flyScore is 0, so the score animation
                    // plays first. Its callback clears _flyScore for a later check.
                    if (_flyScore == 0) {
                        int type = SnowBallActivityMainUI.SHOW_RANK_UP;
                        // Both changes give GRADE_AND_RANK_UP, a rank change alone gives RANK_UP,
                        // and a grade change alone gives GRADE.
                        if (_userModel.scoreCurGrade != 0 && _userModel.isScoreRankUp) {
                            type = SnowBallActivityMainUI.SHOW_GRADE_AND_RANK_UP;
                        }
                        else if (_userModel.isScoreRankUp) {
                            type = SnowBallActivityMainUI.SHOW_RANK_UP;
                        }
                        else {
                            type = SnowBallActivityMainUI.SHOW_GRADE;
                        }
                        if (PopupPanelManager.Current != null) {
                            PopupPanelManager.Current.ShowSnowBallActivityMainUI(type);
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName) {
        // Only the begin cutscene leads to the tutorial popup and its tracking event; other
        // cutscenes are ignored.
        if (cutscenePath == SnowBallActivityConfig.Instance.staticItem.beginCutScenePath) {
            if (PopupPanelManager.Current != null) {
                PopupPanelManager.Current.ShowSnowBallActivityTutoUI("0");
                Tracker.Instance.TrackSnowBallPanel("0", "0",  ActivityManager.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent).GetConfig().Id.ToString());
            }
        }
    }

    protected override bool GetIsCanClose() {
        // Closing needs the time to be up and the final awards taken. When the map entry is shown,
        // its animation must also have ended.
        return _userModel.timeLeft <= 0 && _userModel.hasGotOverAwards 
            && (!GetIsCanShowMapEntry() || !GetEntry().isPlayingAnim);
    }

	protected override void OnClosed(bool byServer) {
        // No close cutscene exists, so its flags are set directly before the unlock check and the
        // refresh of resident elements.
        _userModel.isCloseCutsceneTriggered = true;
        _userModel.isCloseCutsceneFinished = true;
        CheckUnlockCharacters();
        RefreshResidentElements();
    }
    protected override void OnKilled() {
    }
    protected override bool IsEverythingFinished() {
        return _userModel.isCloseCutsceneFinished;
    }
	#endregion

    public void OnGetEventCRobotsInfoResult(List<EvroRel> data) {
        // Applies robot names and head icons once. A null model or an already-filled model turns
        // later results into no-ops, so the repeated requests from OnStarted and map preparation
        // do not overwrite them.
        if(_userModel == null || _userModel.hasGotNPCHeadIconsAndNames){
            return;
        }
        _userModel.SetNPCHeadIconsAndNames(data);
        UpdatePeriod();
        RefreshResidentElements();
    }

    private void SendAwards(List<SystemAwardItem> items) {
        // Grants each item through the user, then registers display holds with a float.MaxValue
        // duration so the gold and energy displays do not jump before the gift view runs.
        int energyNum = 0;
        int unlimitEnergyNum = 0;
        for (int i = 0; i < items.Count; i ++){
            SystemAwardItem item = items[i];
            GameManager.Instance.User.GetAward(item, TrackGotSource.SnowBallActivity);
            if (item.type == SysteItemType.Diamond) {
                _currGoldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, item.num, true);
            }
            else if (item.type == SysteItemType.Energy) {
                // Lives and unlimited lives are summed, so items of 2 and 3 lives give one hold of
                // 5 lives.
                energyNum += item.num;
            }
            else if (item.type == SysteItemType.UnlimitEnergy) {
                unlimitEnergyNum += item.num;
            }
        }
        // Lives and unlimited lives share one energy hold, which the gift view removes.
        if (energyNum > 0 || unlimitEnergyNum > 0) {
            _currEnergyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue,
                new EnergyStruct(energyNum, unlimitEnergyNum), true);
        }
    }

    private void ShowOpenGiftView(List<SystemAwardItem> items) {
        // The chest is parented to the effect holder with its local transform reset. If
        // instantiation returns null, no gift view appears, though SendAwards has already granted
        // the items.
        GameObject rewardBox = AssetUtility.InstantiatePrefab(REWARDBOX_PREFAB, true, true, true);
        if (rewardBox != null) {
            rewardBox.transform.SetParent(QuabeRex.Singleton<UIManager>.Instance.GetHolderByType(UIHolderType.Effect));
            rewardBox.transform.localPosition = Vector3.zero;
            rewardBox.transform.localEulerAngles = Vector3.zero;
            rewardBox.transform.localScale = Vector3.one;
            var skeletonGraphic = rewardBox.transform.Find("Content/Baoxiang").GetComponent<SkeletonGraphic>();
            // The chest skin follows the rank, so rank 3 selects "bao_3"; this method is reached
            // only for ranks 1 to 15.
            skeletonGraphic.Skeleton.SetSkin(string.Format("bao_{0}", _userModel.curRank));

            // The stored holds are passed to the gift view together with the items and the chest
            // transform.
            PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(items, rewardBox.transform, _currGoldDelayInfo, 
                _currEnergyDelayInfo, null,"Snowball_Reward_Content", true, "Snowball_Reward_Title", AWARD_ACTOR, string.Empty));
        }
    }

    private void ClearDelayInfos() {
        // Does nothing without UserInfo.Current. Otherwise it removes each hold and nulls the
        // field, so a repeated call finds nothing to remove.
        if (UserInfo.Current != null) {
            if (_currGoldDelayInfo != null) {
                UserInfo.Current.goldPropertyView.RemoveDelayInfo(_currGoldDelayInfo);
                _currGoldDelayInfo = null;
            }
            if (_currEnergyDelayInfo != null) {
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(_currEnergyDelayInfo);
                _currEnergyDelayInfo = null;
            }
        }
    }
}
