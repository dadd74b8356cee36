/*
 * Runs a daily toy-car racing event on top of the base activity controller. It supplies resource,
 * entry and deco objects and cutscene paths, and it spawns, shows or destroys the map object
 * depending on scene and period. It turns red elements collected in levels into score and hands
 * out personal and team awards through a gift-box view. Score from the last level sits in
 * _scoreLastLevel, with _flyPillowComplete false until the map entry's pillow fly finishes, and
 * closing waits for that. In awardsGotLog a value of 1 marks an earned but unclaimed award and 2 a
 * granted one, and slot 3 holds the team award.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuabeRex;
using DG.Tweening;
using Spine.Unity;


public class ToyCarRacingActivityController : ActivityController
{
    public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_Main.prefab";

    public const string INTRO_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_Start.prefab";

    public const string SELECT_TEAM_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_Choose.prefab";

    public const string START_RACE_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_Joined.prefab";

    public const string MAP_ENTRY_NOT_JOINED_PREFAB = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarEntry_NoJoin.prefab";

    public const string RED_PILLOW_PREFAB = "Assets/Art/AbResources/Activity/DailyEventToyCar/RedPillow.prefab";

    public const string MAP_ENTRY_JOINED_PREFAB = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarEntry_Join.prefab";

    /// <summary>
    /// The {0} placeholder is filled by string.Format with the award id passed to ShowOpenGiftView,
    /// as the other templates are with their own ids.
    /// </summary>
    public const string BTN_DECO_TEMPLETE = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarLvDecoIcon{0}.prefab";

    public const string LEVEL_UI_QUIT_CONFIRM = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_GiveUp.prefab";

    public const string UI_CAR_SPINE_TEMPLETE = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCar_Spine{0}.prefab";

    public const string UI_GIFT_BOX_TEMPLETE = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCar_GiftBox{0}.prefab";

    /// <summary>
    /// OnInited registers OnPeriodChanged for this event, and CheckBlockMapSceneAutoShow
    /// unregisters it once the close cutscene is due.
    /// </summary>
    public const string EVT_PERIOD_CHANGED = "ToyCarRacingActivityController.EVT_PERIOD_CHANGED";

    public const string LEVEL_GRID_EFFECT_PATH = "Assets/Art/AbResources/Activity/DailyEventToyCar/LevelGridEffects/actinity_Car_brick{0}.prefab";

    public const int NPC_GROUP_COUNT = 4;
    public const int NPC_COUNT = 4;
    /// <summary>
    /// Holds period, carId, score, NPCs, award configs and awardsGotLog, and is the object returned
    /// to the base class by GetUserModel.
    /// </summary>
    private ToyCarRacingActivityUserModel _userModel = new ToyCarRacingActivityUserModel();

    /// <summary>
    /// Delay infos come from the property views' AddDelayInfo with a float.MaxValue delay. They are
    /// passed to the gift view and held until ClearDelayInfos removes them.
    /// </summary>
    public PropertyViewDelayInfo<int> currGoldDelayInfo;
    public PropertyViewDelayInfo<EnergyStruct> currEnergyDelayInfo;
    /// <summary>
    /// Red elements already credited for the current level. It is reset at level start and once the
    /// pillow fly finishes, and a positive value blocks closing.
    /// </summary>
    private int _scoreLastLevel;
    /// <summary>
    /// False while credited score still waits for the pillow fly animation on the map entry.
    /// </summary>
    private bool _flyPillowComplete = true;
    /// <summary>
    /// True from showing a gift view until its matching close event arrives. It keeps
    /// IsEverythingFinished false meanwhile.
    /// </summary>
    private bool _isShowingAwards = false;

    #region ActivityController
    public override ActivityType GetActivityType()
    {
        return ActivityType.ToyCarEvent;
    }

    public override string GetActivityName()
    {
        return "赛车活动";
    }

    public override string[] GetDownloadResNames()
    {
        return new string[]{
            "dailyeventtoycar.ab",
            FB_HEAD_PORTRAIT_AB_NAME,
            "c104.ab",
            "c105.ab",
            "c104_model.ab",
            "c105_model.ab"

        };
    }

    public override bool ContainsMapEntry()
    {
        return true;
    }

    public override bool ContainsLvBtnDeco()
    {
        return true;
    }

    public override ActivityUserModel GetUserModel()
    {
        return this._userModel;
    }

    public override ActivityEntry GetEntry()
    {
        return ToyCarRacingActivityEntry.Instance;
    }

    public override ActivityMapPlayBtnDeco GetMapPlayBtnDeco()
    {
        return ToyCarRacingActivityLvBtnDeco.Instance;
    }

    public override bool GetIsCanShowLvBtnDeco()
    {
        // The deco shows only while the model's period field equals 1 and a car has been chosen
        // (carId above 0).
        return base.GetIsCanShowLvBtnDeco() && _userModel != null && _userModel.period == 1 && _userModel.carId > 0;
    }

    public override bool IsCanGetAwardsInLevel(LevelStatus levelStatus)
    {
        // Uses the same period and car rule as the deco, so levels give no score before a car is
        // chosen.
        return base.IsCanGetAwardsInLevel(levelStatus) && _userModel != null && _userModel.period == 1 && _userModel.carId > 0;
    }

    public override bool IsNeedShowLevelAwardsUI(LevelStatus levelStatus)
    {
        return false;
    }

    protected override bool GetIsMapItemsReady()
    {
        // The map items count as ready once the map controller singleton exists, which happens
        // after UpdateMapItemsStatus instantiates its prefab.
        return ToyCarRacingActivityMapController.Instance != null;
    }
    #endregion

    protected override void OnInited()
    {
        // Leftover delay infos from an earlier run are removed so the gold and energy views stop
        // holding back their displayed values.
        if (currGoldDelayInfo != null || currEnergyDelayInfo != null)
        {
            ClearDelayInfos();
        }
        _scoreLastLevel = 0;
        _flyPillowComplete = true;
        _isShowingAwards = false;
        EventManager.RegisterEvent(EVT_PERIOD_CHANGED, OnPeriodChanged);
    }

    void OnPeriodChanged()
    {
        // The deco's visibility depends on period, so both resident elements and level button deco
        // are refreshed on each period change.
        RefreshResidentElements();
        ActivityManager.Instance.UpdateLvBtnDecoStatus();
    }

    protected override void OnUserModelDeserialized()
    {

    }

    public override void OnUserLogin(bool launch)
    {

    }

    protected override void OnPreStarted()
    {

    }

    /// <summary>
    /// The rivals are made, then each NPC without a portrait is given a random one that no NPC has
    /// received in this pass. The loop does not end if there are more NPCs without portraits than
    /// there are portraits.
    /// </summary>
    protected override void OnStarted()
    {
        _userModel.RefreshNPCs();
        // Tracks the portrait indices handed out in this call only, so a portrait assigned in an
        // earlier call can repeat.
        List<int> temp = new List<int>();
        if (FB_HEAD_PIC_PATHES != null)
        {
            int headPicCount = FB_HEAD_PIC_PATHES.Length;
            int npCount = _userModel.npcs.Count;
            for (int i = 0; i < npCount; i++)
            {
                if (string.IsNullOrEmpty(_userModel.npcs[i].headPicPath))
                {
                    // The integer Random.Range excludes its upper bound, so the index runs from 0
                    // to headPicCount - 1.
                    int headPicCountId = UnityEngine.Random.Range(0, headPicCount);
                    while (temp.Contains(headPicCountId))
                    {
                        headPicCountId = UnityEngine.Random.Range(0, headPicCount);
                    }
                    _userModel.npcs[i].headPicPath = FB_HEAD_PIC_PATHES[headPicCountId];
                    temp.Add(headPicCountId);
                }
            }
        }
    }

    protected override void OnReadyToShowMapScene(MapType mapType)
    {
        ClearDelayInfos();
    }
    protected override void OnMapSceneShown(MapType mapType)
    {

    }

    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {
        // Outside the main map, or while visiting, the map object is only hidden and kept for
        // later.
        if (!GameManager.Instance.IsMainMapScene() || status == HopEnvStatus.Visit)
        {
            if (ToyCarRacingActivityMapController.Instance != null)
            {
                ToyCarRacingActivityMapController.Instance.gameObject.SetActive(false);
            }
        }
        else if (ActivityManager.IsStarted2Closed(GetPeriod()) && !_userModel.isCloseCutsceneFinished)
        {

            if (ToyCarRacingActivityMapController.Instance == null && !GameManager.Instance.IsActivityMap())
            {
                // The config path and name are format strings filled with the current map, so each
                // map loads its own prefab.
                string ressPath = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemPath(ActivityType.ToyCarEvent), GameManager.Instance.User.CurrentMap.ToString());
                string instanceName = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemName(ActivityType.ToyCarEvent), GameManager.Instance.User.CurrentMap.ToString());
                GameObject prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(ressPath, null);
                if (prefab != null)
                {
                    GameObject instance = GameObject.Instantiate(prefab);
                    instance.name = instanceName;
                    // The singleton is checked again after Instantiate because the spawned object
                    // is expected to set it. The cars start with the opening flag set when the
                    // open cutscene has not finished.
                    if (ToyCarRacingActivityMapController.Instance != null)
                    {
                        ToyCarRacingActivityMapController.Instance.StartCarsAnim(!_userModel.isOpenCutsceneFinished);
                    }
                }
            }
            if (ToyCarRacingActivityMapController.Instance != null)
            {
                // The object stays hidden until the open cutscene has been triggered.
                ToyCarRacingActivityMapController.Instance.gameObject.SetActive(_userModel.isOpenCutsceneTriggered);
            }
        }
        else if (ToyCarRacingActivityMapController.Instance != null)
        {
            // In any other period the object is destroyed at once, so a later start instantiates
            // it again.
            GameObject.DestroyImmediate(ToyCarRacingActivityMapController.Instance.gameObject);
        }
    }

    public void ClearDelayInfos()
    {
        // With no current user info, neither delay info is removed and both fields keep their
        // values.
        if (UserInfo.Current != null)
        {
            if (currGoldDelayInfo != null)
            {
                UserInfo.Current.goldPropertyView.RemoveDelayInfo(currGoldDelayInfo);
                currGoldDelayInfo = null;
            }
            if (currEnergyDelayInfo != null)
            {
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(currEnergyDelayInfo);
                currEnergyDelayInfo = null;
            }
        }
    }

    public void SendAwards(int id, List<SystemAwardItem> awards, Transform giftBoxStartContainer = null)
    {
        // Awards are added first because that step creates the delay infos the gift view then
        // receives.
        AddAwardsToUser(id, awards);
        ShowOpenGiftView(id, awards, giftBoxStartContainer);
    }

    /// <summary>
    /// An id of 0 (the batched claim) grants awards without creating delay infos, and only a
    /// positive id creates them.
    /// </summary>
    void AddAwardsToUser(int id, List<SystemAwardItem> awards)
    {
        if (awards != null)
        {
            // Energy amounts are summed so one delay info covers them all. For example, Energy
            // awards of 3 and 2 plus UnlimitEnergy 60 give EnergyStruct(5, 60).
            int energyNum = 0;
            int unlimitEnergyNum = 0;
            foreach (SystemAwardItem award in awards)
            {
                GameManager.Instance.User.GetAward(award, TrackGotSource.ToyCarActivity);
                if (id > 0)
                {
                    if (award.type == SysteItemType.Diamond)
                    {

                        // Only the last gold delay info is kept, and lives and unlimited lives
                        // share one energy delay info; both go to the gift view and are removed
                        // in ClearDelayInfos.
                        currGoldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, award.num, true);
                    }
                    else if (award.type == SysteItemType.Energy)
                    {
                        energyNum += award.num;
                    }
                    else if (award.type == SysteItemType.UnlimitEnergy)
                    {
                        unlimitEnergyNum += award.num;
                    }
                }
            }
            if (energyNum > 0 || unlimitEnergyNum > 0)
            {
                currEnergyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(energyNum, unlimitEnergyNum), true);
            }
        }
    }

    void ShowOpenGiftView(int id, List<SystemAwardItem> awards, Transform giftBoxStartContainer = null)
    {
        // An id of 0 shows no gift view, so the batched personal claim is granted silently.
        if (id > 0)
        {
            GameObject giftBoxInstance = GameObject.Instantiate<GameObject>(AssetBundleManager.Instance.LoadAsset<GameObject>(string.Format(UI_GIFT_BOX_TEMPLETE, id.ToString()), null));
            giftBoxInstance.transform.SetParent(giftBoxStartContainer);
            giftBoxInstance.transform.localPosition = Vector3.zero;
            giftBoxInstance.transform.localScale = Vector3.one;
            giftBoxInstance.transform.localEulerAngles = UnityEngine.Vector3.zero;

            SkeletonGraphic skeletonGraphic = null;
            // Ids below 4 take the SkeletonGraphic from the root and pick the skin "bao_" + id.
            // Other ids look for a child named Spine.
            if (id < 4)
            {
                skeletonGraphic = giftBoxInstance.GetComponent<SkeletonGraphic>();
                skeletonGraphic.Skeleton.SetSkin("bao_" + id);
                skeletonGraphic.AnimationState.Data.SetMix("strike", "still1", 0);
            }
            else
            {
                skeletonGraphic = giftBoxInstance.transform.Find("Spine").GetComponent<SkeletonGraphic>();
            }
            // Zero mix times make the box animations switch without blending.
            skeletonGraphic.AnimationState.Data.DefaultMix = 0f;
            skeletonGraphic.AnimationState.Data.SetMix("still1", "shou", 0);

            PopupPanelManager.Current.ShowOpenGiftView(new OpenGiftView.Data(
                awards, giftBoxInstance.transform, currGoldDelayInfo, currEnergyDelayInfo, null, string.Empty, true, string.Empty, string.Empty, string.Empty, null));
            // The listener is registered per shown view and removed in OnOpenGiftViewClosed, which
            // ignores close events from other sources.
            EventManager.RegisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);
            _isShowingAwards = true;
        }
    }

    void OnOpenGiftViewClosed(RewardBoxSourceType sourceType)
    {
        if (sourceType == RewardBoxSourceType.ToyCarActivity)
        {
            _isShowingAwards = false;
            EventManager.UnregisterEvent<RewardBoxSourceType>("OPEN_GIFT_VIEW_CLOSED", OnOpenGiftViewClosed);
            // If the close cutscene has already finished by the time the gift view closes,
            // completion is reported here. Otherwise IsEverythingFinished reports it later.
            if (_userModel.isCloseCutsceneFinished)
            {
                OnEverythingFinshed();
            }
        }
    }

    protected override string GetStartCutscenePath(MapType mapType)
    {
        if (mapType == MapType.House)
        {
            return ToyCarActivityConfig.Current.staticItem.beginCutscenePath_House;
        }
        else if (mapType == MapType.Island)
        {
            return ToyCarActivityConfig.Current.staticItem.beginCutscenePath_Island;
        }
        else if (mapType == MapType.Downtown)
        {
            return ToyCarActivityConfig.Current.staticItem.beginCutscenePath_Downtown;
        }
        return null;
    }

    protected override string GetCloseCutscenePath(MapType mapType)
    {
        // A team award state of 0 picks the lose cutscene, and any other value picks the win
        // cutscene.
        if (mapType == MapType.House)
        {
            return _userModel.awardsGotLog[3] == 0 ? ToyCarActivityConfig.Current.staticItem.loseCutscenePath_House : ToyCarActivityConfig.Current.staticItem.winCutscenePath_House;
        }
        else if (mapType == MapType.Island)
        {
            return _userModel.awardsGotLog[3] == 0 ? ToyCarActivityConfig.Current.staticItem.loseCutscenePath_Island : ToyCarActivityConfig.Current.staticItem.winCutscenePath_Island;
        }
        else if (mapType == MapType.Downtown)
        {
            return _userModel.awardsGotLog[3] == 0 ? ToyCarActivityConfig.Current.staticItem.loseCutscenePath_Downtown : ToyCarActivityConfig.Current.staticItem.winCutscenePath_Downtown;
        }
        return null;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
        // The finished path is matched against this activity's start and close paths for the
        // current map.
        if (cutscenePath == GetStartCutscenePath(GameManager.Instance.User.CurrentMap))
        {
            if (GetPeriod() == ActivityPeriod.Started)
            {
                PopupPanelManager.Current.ShowToyCarRacingActivityIntroUI(true);
                Tracker.Instance.TrackToyCarPanel("0", "0", GetConfig().Id.ToString());
            }
        }
        else if (cutscenePath == GetCloseCutscenePath(GameManager.Instance.User.CurrentMap))
        {
            if (_userModel.awardsGotLog[3] == 2)//获得胜利
            {
                // By now CheckBlockMapSceneAutoShow has already granted the team awards with id 4
                // and set slot 3 to 2. Here only the box view opens, using the delay infos made
                // then.
                ShowOpenGiftView(4, ToyCarActivityConfig.Current.GetTeamAwards(), UIManager.Instance.GetHolderByType(UIHolderType.Effect));
            }
        }
    }

    /// <summary>
    /// Index -1 claims every personal award in state 1 at once, without checking score, and shows
    /// no gift view. Index 3 claims the team award. Any other index claims one personal award if it
    /// is in state 1 and the score reaches its threshold. The method returns true only when
    /// something was granted.
    /// </summary>
    public bool CheckSendAwards(int index, bool ShowOpenGiftView = true, Transform giftBoxStartContainer = null)
    {
        if (giftBoxStartContainer == null)
        {
            // With no container given, the effect holder is used, or null when there is no
            // UIManager.
            giftBoxStartContainer = UIManager.Instance == null ? null : UIManager.Instance.GetHolderByType(UIHolderType.Effect);
        }
        if (index == -1)
        {
            List<int> temp = new List<int>();
            int teamId = 0;
            List<SystemAwardItem> awards = new List<SystemAwardItem>();
            for (int i = 0; i < ToyCarRacingActivityUserModel.PERSONAL_AWARD_COUNT; i++)
            {
                // Matching type and subType amounts are merged into the list's own copies, so the
                // config items stay unchanged. For example, slot 0 giving 100 Diamond and slot 1
                // giving 50 Diamond plus 2 Energy yield Diamond 150 and Energy 2.
                if (_userModel.awardsGotLog[i] == 1)
                {
                    foreach (SystemAwardItem award in _userModel.personalAwardConfs[i].awards)
                    {
                        bool has = true;
                        foreach (SystemAwardItem a in awards)
                        {
                            if (a.type == award.type && a.subType == award.subType)
                            {
                                a.num += award.num;
                                has = false;
                            }
                        }
                        if (has)
                        {
                            awards.Add(new SystemAwardItem(award.type, award.subType, award.num));
                        }
                    }
                    teamId = i;
                    temp.Add(i);
                }
            }
            if (awards.Count > 0)
            {
                // Id 0 skips delay infos and the gift view. Each merged slot is then set to 2 and
                // tracked with its one-based number.
                SendAwards(0, awards, giftBoxStartContainer);
                foreach (int i in temp)
                {
                    _userModel.awardsGotLog[i] = 2;
                    Tracker.Instance.TrackToyCarGotAwarding((i + 1).ToString(), "1", GetConfig().Id.ToString(), _userModel.playerGroupId);
                }
                return true;
            }
        }
        else if (index == 3)
        {
            if (_userModel.awardsGotLog[3] == 1)
            {
                _userModel.awardsGotLog[3] = 2;
                // The team award uses id 4, so it loads gift box template 4 and the child Spine
                // lookup.
                SendAwards(index + 1, ToyCarActivityConfig.Current.GetTeamAwards(), giftBoxStartContainer);
                Tracker.Instance.TrackToyCarGotTeamRewards(GetConfig().Id.ToString(), _userModel.playerGroupId);
                return true;
            }
        }
        else if (_userModel.awardsGotLog[index] == 1 && _userModel.score >= _userModel.personalAwardConfs[index].score)
        {
            _userModel.awardsGotLog[index] = 2;
            SendAwards(index + 1, _userModel.personalAwardConfs[index].awards, giftBoxStartContainer);
            Tracker.Instance.TrackToyCarGotAwarding((index + 1).ToString(), "0", GetConfig().Id.ToString(), _userModel.playerGroupId);
            return true;
        }
        return false;
    }

    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
        if (GameManager.Instance.IsActiveMainMapScene() && !_userModel.isCloseCutsceneTriggered)
        {
            // When the entry can be shown and is idle, pending score flies with a callback that
            // clears it. While the entry is animating nothing happens until a later call.
            if (GetIsCanShowMapEntry() && !GetEntry().isPlayingAnim)
            {
                if (_scoreLastLevel > 0 && !_flyPillowComplete)
                {
                    ((ToyCarRacingActivityEntry)GetEntry()).FlyPillow(_scoreLastLevel, OnFlyPillowComplete);
                }
            }
            else
            {
                // If the entry cannot be shown, the pending score is dropped at once so it does
                // not block closing.
                OnFlyPillowComplete();
            }
        }
    }

    void OnFlyPillowComplete()
    {
        _scoreLastLevel = 0;
        _flyPillowComplete = true;
    }

    /// <summary>
    /// The checks run in order: start cutscene, then unclaimed personal awards, then close
    /// cutscene. The method returns true when one of them takes the scene.
    /// </summary>
    public override bool CheckBlockMapSceneAutoShow(MapType mapType)
    {
        if (GameManager.Instance.IsActiveMainMapScene())
        {
            if (CheckPlayStartCutscene() != null)
            {
                _userModel.RefreshNPCs();
                Tracker.Instance.TrackOpenToyCar(_userModel.playerGroupId, GetConfig().Id.ToString());
                return true;
            }
            // The main UI pops for unclaimed personal awards only after the pillow fly is done,
            // from start to time-up, and while the status is Normal.
            if (_flyPillowComplete && ActivityManager.IsStarted2TimeUp(GetPeriod()) && GetStatus() == ActivityStatus.Normal)
            {
                bool hasAwards = false;
                for (int i = 0; i < ToyCarRacingActivityUserModel.PERSONAL_AWARD_COUNT; i++)
                {
                    if (_userModel.awardsGotLog[i] == 1)
                    {
                        hasAwards = true;
                        break;
                    }
                }
                if (hasAwards)
                {
                    PopupPanelManager.Current.ShowToyCarRacingActivityMainUI();
                    Tracker.Instance.TrackToyCarMainPanel("0", GetConfig().Id.ToString(), _userModel.timeLeft.ToString(), _userModel.score.ToString());
                    return true;
                }
            }
            if (CheckPlayCloseCutscene() != null)
            {
                // The team award is granted before the close cutscene plays, and its box view
                // follows in OnCutsceneCompleted after a win cutscene.
                if (_userModel.awardsGotLog[3] == 1)
                {
                    AddAwardsToUser(4, ToyCarActivityConfig.Current.GetTeamAwards());
                    _userModel.awardsGotLog[3] = 2;
                    Tracker.Instance.TrackToyCarGotTeamRewards(GetConfig().Id.ToString(), _userModel.playerGroupId);
                }
                EventManager.UnregisterEvent(EVT_PERIOD_CHANGED, OnPeriodChanged);
                return true;
            }
        }
        return false;
    }

    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        // In cheat mode, other level types also count, not just main or bonus levels.
        if (GameManager.Instance.IsCheat)
        {
            return levelStatus != null && (levelStatus.IsMainOrBonusLevel() || levelStatus.IsOtherLevel());
        }
        return levelStatus != null && levelStatus.IsMainOrBonusLevel();
    }

    public override void OnEnteredLevelScene(LevelStatus levelStatus)
    {

    }

    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
        _scoreLastLevel = 0;
        _flyPillowComplete = true;
    }

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            // A win credits the whole red-element count and records it in _scoreLastLevel.
            _scoreLastLevel = LevelController.Current.levelLog.redElementCountForCarEvent;
            AddScoreAfterLevel(_scoreLastLevel);
        }
    }

    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
        if (IsCanGetAwardsInLevel(levelStatus))
        {
            // Only the growth since the win is added. For example, 5 at the win and 7 at
            // completion add 2 and leave _scoreLastLevel at 7. Without a win, the count reset at
            // level start is 0, so the full count is added.
            int currTimeScore = LevelController.Current.levelLog.redElementCountForCarEvent - _scoreLastLevel;
            _scoreLastLevel += currTimeScore;
            AddScoreAfterLevel(currTimeScore);
        }
    }

    void AddScoreAfterLevel(int score)
    {
        // A zero or negative score changes nothing and leaves the fly flag as it was.
        if (score > 0)
        {
            // Marks the score as waiting for the pillow fly on the map, which
            // CheckNoBlockMapSceneAutoShow performs.
            _flyPillowComplete = false;
            _userModel.score += score;//add score
            _userModel.RefreshNPCs();//update npc scores
            _userModel.UpdatePersonalAwardsLog();//update awards log
            Tracker.Instance.TrackToyCarGotRedPillow(score.ToString(), _userModel.score.ToString(), GetConfig().Id.ToString());
        }
    }

    public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
    {

    }
    #region close

    protected override bool GetIsCanClose()
    {
        // Closing is allowed only when time has run out and no level score is still waiting for
        // its pillow fly.
        if (_userModel.timeLeft <= 0f)
        {
            if (_scoreLastLevel > 0 || !_flyPillowComplete)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        return false;
    }

    protected override void OnClosed(bool byServer)
    {
        // On a local close, NPC scores and the team award log are recalculated. On a server close,
        // they are left as they are.
        if (!byServer)
        {
            _userModel.RefreshNPCs();
            _userModel.UpdateTeamAwardLog();
        }
    }

    protected override void OnKilled()
    {

    }

    protected override bool IsEverythingFinished()
    {
        // Completion needs both the close cutscene finished and no gift view still open.
        return _userModel.isCloseCutsceneFinished && !_isShowingAwards;
    }
    #endregion
}
