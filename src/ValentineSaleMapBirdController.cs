/*
 * Drives the Valentine login bird on the map. PlayCutscene plays a start cutscene chosen by day
 * and map. When it finishes, an already claimed day plays the closing cutscene at once; otherwise
 * the day's rewards are granted and tracked, and a gift view opens with PlayEndScene as its
 * callback. Day 5 uses the end cutscene, and the end of that cutscene deactivates the bird. Update
 * refreshes a countdown label once per second and, at zero, deactivates the bird or flags the
 * missing fifth award. CreatePrefab spawns the bird for the current map.
 */
using UnityEngine;
using CinemaDirector;
using QuabeRex;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using QuabeRex.Utils;

public class ValentineSaleMapBirdController : ActivityMapBaseController {
    public const string MissingMaxAwardMailId = "Localmail_Promotion_Valentine";
    private const string AwardGiftBoxPath = "Assets/Art/AbResources/Activity/ValentineSale/ValentineGift.prefab";
    
    /// <summary>
    /// Set by Update when time runs out before the fifth day's reward was taken.
    /// </summary>
    public bool needGotFifthAward = false;
    [SerializeField]
    private Text _timeColdDown;
    private static ValentineSaleMapBirdController _instance = null;
    /// <summary>
    /// Once true, Update skips all countdown work.
    /// </summary>
    private bool _showHide = false;

    public static ValentineSaleMapBirdController Instance {
        get { return _instance; }
    }

    /// <summary>
    /// Name of the start cutscene started by PlayCutscene; only the end of that cutscene triggers
    /// the reward step.
    /// </summary>
    private string currentCutSceneName = null;
    /// <summary>
    /// -1 until PlayCutscene runs, and the finish handler ignores every cutscene while it is
    /// negative.
    /// </summary>
    private int currentDay = -1;
    /// <summary>
    /// Set only for day 5 by PlayEndScene; the end of that cutscene deactivates the bird object.
    /// </summary>
    private string endCutsceneName = null;
    private ValentineBirdLoginRewardItem _awardItem;

    protected override void Awake() {
        base.Awake();
        _instance = this;

        // Registered in Awake and removed in OnDestroy, so the handler lives exactly as long as
        // the component.
        EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinishedCB);
    }

    private void OnPointerClick(UnityEngine.GameObject obj) {
        if (CanClick()) {
        }
    }

    private bool CanClick() {
        return !MapManager.Current.IsPause();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        _instance = null;

        EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinishedCB);
    }

    private void OnCutsceneFinishedCB(CinemaDirector.Cutscene cutscene, CutsceneStartType startType) {
        if (currentDay < 0 || cutscene == null) {
            return;
        }
        //End Cutscene
        if (!string.IsNullOrEmpty(endCutsceneName)) {
            // Checked before the start cutscene match, so the end of the day-5 cutscene
            // deactivates the bird and skips the reward step.
            if (cutscene.name == endCutsceneName) {
                this.gameObject.SetActive(false);
                return;
            }
        }
        if  (string.IsNullOrEmpty(currentCutSceneName) || cutscene.name!=currentCutSceneName) {
            return;
        }
        //已经领过直接播放剧情
        if (BirdLoginController.Instance.GetUserModel().HasRewardGot(currentDay)) {
            PlayEndScene();
            return;
        }
        //还没领过
        int chooseAwardNum = BirdLoginController.Instance.GetUserModel().HasGotNum() + 1;
        int timeLeft = (int)BirdLoginController.Instance.GetUserModel().timeLeft;
        Tracker.Instance.TrackGotLovegift(currentDay.ToString(), chooseAwardNum.ToString(), currentDay.ToString(), timeLeft.ToString());
        //总计统计
        if (currentDay == 5) {
            Tracker.Instance.TrackCloseLovegift("0", timeLeft.ToString());
        }
        else if (currentDay == 1) {
            Tracker.Instance.TrackOpenLovegift();
        }

        PropertyViewDelayInfo<int> diamondDelayInfo = null;
        PropertyViewDelayInfo<EnergyStruct> energyDelayInfo = null;
        PropertyViewDelayInfo<int> coinDelayInfo = null;
        // The day is marked claimed before its rewards are granted and the gift view opens.
        BirdLoginController.Instance.GetUserModel().SetAwardGet(currentDay);
        for (int i = 0; i < _awardItem.rewards.Count; i++) {
            SystemAwardItem tempAward = _awardItem.rewards[i];
            GameManager.Instance.User.GetAward(tempAward, TrackGotSource.ValentineDailyBird);
            if (tempAward.type == SysteItemType.Diamond) {
                // Each delay info is passed on to the gift view below; if several rewards share a
                // type, only the last one's info is kept.
                diamondDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, tempAward.num, false);
            }
            else if (tempAward.type == SysteItemType.Energy) {
                // Energy and UnlimitEnergy both write energyDelayInfo, so when both are present
                // only the later one reaches the view.
                energyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(tempAward.num, 0), false);
            }
            else if (tempAward.type == SysteItemType.UnlimitEnergy) {
                energyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, tempAward.num), false);
            }
        }

        //播放关闭的End剧情，立刻领取
        OpenGiftView.Data data = new OpenGiftView.Data(_awardItem.rewards, AwardGiftBoxPath, diamondDelayInfo, energyDelayInfo, coinDelayInfo, string.Empty, true, "Lovegift_Title", string.Empty, string.Empty, PlayEndScene);
        PopupPanelManager.Current.ShowOpenGiftView(data);
    }

    public void PlayCutscene(int day) {
        currentDay = day;
        //播放开始剧情,并更新按钮图标
        _awardItem = ValentineSaleConfig.Instance.GetRewardsItemByDayCount(currentDay);
        // Day 1 maps to the begin cutscene and any other day to the first bird cutscene for House,
        // Island or Downtown; any other map gives null, which is logged.
        string fileName = GetStartCutscenePath(currentDay, GameManager.Instance.User.CurrentMap);
        if (string.IsNullOrEmpty(fileName)) {
            MTDebug.LogError(string.Format("[ValentineSaleMapBirdController]当前场景{0},第{1}天的剧情未空", GameManager.Instance.User.CurrentMap, currentDay));
            return;
        }
        CinemaDirector.Cutscene cs = CutsceneManager.Current.Play(fileName, CutsceneStartType.Event, true);
        if (cs == null) {
            MTDebug.LogError(string.Format("[ValentineSaleMapBirdController]剧情播放失败，当前场景{0},第{1}天的剧情找不到", GameManager.Instance.User.CurrentMap, currentDay));
            return;
        }
        // Keeps the played cutscene's name so that OnCutsceneFinishedCB reacts only to this one.
        currentCutSceneName = cs.name;
    }
    private string GetStartCutscenePath(int day,MapType mapType) {
        if (mapType == MapType.House) {
            if(day==1) {
                return ValentineSaleConfig.Instance.staticItem.beginCutscene_House;
            } else {
                return ValentineSaleConfig.Instance.staticItem.bird1Cutscene_House;
            }
        }
        else if (mapType == MapType.Island) {
            if (day == 1) {
                return ValentineSaleConfig.Instance.staticItem.beginCutscene_Island;
            } else {
                return ValentineSaleConfig.Instance.staticItem.bird1Cutscene_Island;
            }
        }
        else if (mapType == MapType.Downtown) {
            if (day == 1) {
                return ValentineSaleConfig.Instance.staticItem.beginCutscene_Downtown;
            } else {
                return ValentineSaleConfig.Instance.staticItem.bird1Cutscene_Downtown;
            }
        }
        return null;
    }
    private void PlayEndScene() {
        if (currentDay < -1) {
            MTDebug.LogError("[ValentineSaleMapBirdController] 当前天数无效！");
            return;
        }
        MapType mapType = GameManager.Instance.User.CurrentMap;
        string fileName = string.Empty;
        if (mapType == MapType.House) {
            // Day 5 picks the map's end cutscene, and any other day the second bird cutscene.
            if(currentDay == 5) {
                fileName = ValentineSaleConfig.Instance.staticItem.endCutscene_House;
            } else {
                fileName = ValentineSaleConfig.Instance.staticItem.bird2Cutscene_House;
            }
        }
        else if (mapType == MapType.Island) {
            if (currentDay == 5) {
                fileName = ValentineSaleConfig.Instance.staticItem.endCutscene_Island;
            } else {
                 fileName = ValentineSaleConfig.Instance.staticItem.bird2Cutscene_Island;
            }
        }
        else if (mapType == MapType.Downtown) {
            if (currentDay == 5) {
                fileName = ValentineSaleConfig.Instance.staticItem.endCutscene_Downtown;
            } else {
                 fileName = ValentineSaleConfig.Instance.staticItem.bird2Cutscene_Downtown;
            }
        }
        if (string.IsNullOrEmpty(fileName)) {
            MTDebug.LogError(string.Format("[ValentineSaleMapBirdController]剧情End播放失败，当前场景{0},第{1}天的剧情找不到", GameManager.Instance.User.CurrentMap, currentDay));
            return;
        }
        Cutscene cs = CutsceneManager.Current.Play(fileName, CutsceneStartType.Event, true);
        // Only day 5 records the name, so only that cutscene's end deactivates the bird.
        if(currentDay == 5 && cs!=null) {
            endCutsceneName = cs.name;
        }
    }

    #region Click
    private void OnClick() {
        // The login panel opens only while the fifth reward has not been taken.
        if (!BirdLoginController.Instance.GetUserModel().fifthGet) {
            if (PopupPanelManager.Current != null) {
                PopupPanelManager.Current.ShowBirdLoginMainUI(ValentineLoveGiftPanelSource.BirdCage, "No");
            }
        }
    }
    #endregion
    /// <summary>
    /// Starts at 1 so that the first Update refreshes the label at once.
    /// </summary>
    private float _lastTime = 1f;
    private void Update() {
        if (_showHide) { return; }
        _lastTime += Time.deltaTime;
        // Adds up frame time and refreshes at most once a second; at 60 fps that is about every 60
        // frames.
        if (_lastTime >= 1f) {
            int timeLast = (int)BirdLoginController.Instance.GetUserModel().timeLeft;
            if (timeLast <= 0) {
                // While the map is paused the label shows zero and _lastTime is not reset, so this
                // check repeats each frame until the pause ends.
                if (MapManager.Current != null && MapManager.Current.IsPause()) {
                    //暂停计时Part
                    _timeColdDown.text = UserInfo.FormatUnlimitedTime(0);
                    return;
                }
                else {
                    // Ends further countdown work; the bird stays active only when the fifth
                    // reward is still owed.
                    _showHide = true;
                    if (!BirdLoginController.Instance.GetUserModel().fifthGet) {
                            needGotFifthAward = true;
                    }
                    else {
                        gameObject.SetActive(false);
                    }
                }
            }
            // A negative time left is shown as zero.
            timeLast = Mathf.Max(timeLast, 0);
            _timeColdDown.text = UserInfo.FormatUnlimitedTime(timeLast);
            _lastTime = 0f;
        }
    }

    public static void CreatePrefab() {
        // Nothing is spawned on an activity map. The configured path and name are format strings
        // whose {0} is filled with the current map type's name.
        if (!GameManager.Instance.IsActivityMap()) {
            string itemPath = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemPath(ActivityType.ValentineSale), GameManager.Instance.User.CurrentMap.ToString());
            string itemName = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemName(ActivityType.ValentineSale), GameManager.Instance.User.CurrentMap.ToString());
            GameObject prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(itemPath);
            if (prefab != null) {
                UnityEngine.GameObject obj = GameObject.Instantiate(prefab);
                obj.name = itemName;
                if (MapManager.Current != null) {
                    // The spawned object is registered with the map manager only if one exists.
                    MapManager.Current.LoadDataOfGameObject(obj, true);
                }
            }
        }
    }

}
