/*
 * Runs the level-win reward popup: it shows a star-award Spine animation and the coin reward, then
 * flies a star and the coins to the player's counters, and can hand over to one activity panel
 * before closing. The static Show stores the delayed star and gold view entries and opens the
 * popup. OnShowEffectStart chooses the award skeleton and starting state and attaches at most one
 * activity panel. curState then drives the flow: Spine completion events move it to a "still"
 * state, a click moves it to an "out" state, and Update waits out the fly timers before
 * CompleteGeneral opens the activity panel or hides the popup.
 */
using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UILevelReward : PopupPanel
{
    public Transform ImageCoinRewardTran;

    public Text LabelCoinReward;

    /// <summary>
    /// The award skeleton in use for this showing, set by InitTiffinySpine to one of the three
    /// serialized skeletons or to a freshly instantiated prefab.
    /// </summary>
    Spine.Unity.SkeletonGraphic starAwardSpine;

    public Spine.Unity.SkeletonGraphic starAwardSpine1;
    public Spine.Unity.SkeletonGraphic starAwardSpine2;
    public Spine.Unity.SkeletonGraphic starAwardSpine3;

    /// <summary>
    /// Reward flow state read by OnClick, OnAnimComplete and Update; activity panel callbacks also
    /// write it.
    /// </summary>
    UIRewardState curState;
    public Text continueWord;
    public Spine.Unity.SkeletonAnimation starFlySpine;
    [SerializeField]
    private RectTransform _tiffinyHolder;
    /// <summary>
    /// Cash before the reward is added, and the expected cash after it; DoubleCoins adds the ad
    /// bonus to the second value.
    /// </summary>
    int curCash;
    int nextCash;
    /// <summary>
    /// Seconds accumulated by Update once an "out" state is reached, compared against the star and
    /// gold fly timings.
    /// </summary>
    float delayTime = 0f;
    /// <summary>
    /// Together with 0.3 s, this sets the star flight length in StartStarFly.
    /// </summary>
    float changeNumberTotalTime = 0.7f;
    /// <summary>
    /// Seconds the coin volley needs, computed by StartGoldFly from the coin count and used by
    /// Update to decide when to finish.
    /// </summary>
    float goldFlyTime = 0f;
    bool starIsFlying = false;
    /// <summary>
    /// True while the star's arrival is still pending; Update clears it after one second of the out
    /// phase, and CompleteGeneral can run only after that.
    /// </summary>
    bool starIsArrived = true;
    /// <summary>
    /// Makes CompleteGeneral run once, even though Update keeps calling it every frame past the
    /// threshold.
    /// </summary>
    bool _generalCompleted = false;
    int coinReward = 0;
    public Transform starFlyCtlPoint1;
    public Transform starFlyCtlPoint2;

    public GameObject flyStarObj;

    public Spine.Unity.SkeletonGraphic bgEffect;

    [SerializeField]
    Button _button;

    bool _isShowingDuckInfo = false;

    FindDucksActivityLvRewardUI _findDuckActivityLvRewardUI;

    bool _isShowingBakeInfo = false;

    BakeActivityLvRewardUI _bakeActivityLvRewardUI;

    bool _isShowingFoodTruckInfo = false;

    FoodTruckActivityLvRewardUI _foodTruckActivityLvRewardUI;

    bool _isShowingSnowBall;
    SnowBallActivityLvRewardUI _snowBallActivityLvRewardUI;


    bool _isShowingSaveMoneyInfo = false;

    SaveMoneyActivityLvRewardUI _saveMoneyActivityLvRewardUI;

    public Transform _moneyGold;

    public Text _moneyGoldText;

    /// <summary>
    /// While true, with the save-money panel shown, clicks are ignored and ShowContinueText does
    /// nothing, so the player can't skip the coin intro.
    /// </summary>
    bool _goldChanging = false;

    private bool ShowDuckInfo
    {
        get
        {
            return ActivityManager.Instance.IsNeedShowLevelAwardsUI(ActivityType.DailyEvent_Ducks, GameManager.Instance.CurrLevelStatus);
        }
    }

    private bool ShowBakeInfo
    {
        get
        {
            return ActivityManager.Instance.IsNeedShowLevelAwardsUI(ActivityType.HappyCooking, GameManager.Instance.CurrLevelStatus);
        }
    }

    private bool ShowFoodTruckInfo
    {
        get
        {
            // The food truck and save-money checks also need the controller's IsResReady, so the
            // panel is attached only when its resources are ready.
            return ActivityManager.Instance.IsNeedShowLevelAwardsUI(ActivityType.DailyEvent_FoodTruck_B, GameManager.Instance.CurrLevelStatus) && ActivityManager.Instance.GetController(ActivityType.DailyEvent_FoodTruck_B).IsResReady;
        }
    }

    private bool ShowSnowBallInfo
    {
        get
        {
            return ActivityManager.Instance.IsNeedShowLevelAwardsUI(ActivityType.SnowballEvent, GameManager.Instance.CurrLevelStatus);
        }
    }

    private bool ShowSaveMoneyInfo
    {
        get
        {
            return ActivityManager.Instance.IsNeedShowLevelAwardsUI(ActivityType.DailyEvent_SaveMoney, GameManager.Instance.CurrLevelStatus) && ActivityManager.Instance.GetController(ActivityType.DailyEvent_SaveMoney).IsResReady;
        }
    }

    private SaveMoneyActivityController SaveMoneyController
    {
        get
        {
            return ActivityManager.Instance.GetController<SaveMoneyActivityController>(ActivityType.DailyEvent_SaveMoney);
        }
    }

    private bool SaveMoneyIsFull
    {
        get
        {
            // When the saved amount has reached MONEY_FULL, the coin intro and the tenfold coin
            // label are skipped.
            return SaveMoneyController.GetLastMoney() >= SaveMoneyActivityController.MONEY_FULL;
        }
    }

    private bool ShowChristmasInfo
    {
        get
        {
            return ActivityManager.Instance.IsNeedShowLevelAwardsUI(ActivityType.ChristmasLogin, GameManager.Instance.CurrLevelStatus) && ActivityManager.Instance.GetController(ActivityType.ChristmasLogin).IsResReady;
        }
    }

    [SerializeField]
    AdsButtonColdDownDoubleLevelWinCoins _adsButton;

    /// <summary>
    /// State for the label count-up after an ad doubles the reward; Update interpolates from the
    /// old count to the target over _coinGrowingTotalTime seconds.
    /// </summary>
    bool _coinCountIsGrowing = false;
    int _coinsCoinsCountBeforeGrow = 0;
    int _targetCoinsCount = 0;
    double _coinGrowingBeginTime = 0;
    double _coinGrowingTotalTime = 0.8f;

    /// <summary>
    /// Doubles the reward after an ad: it starts the label count-up, raises coinReward so the later
    /// coin volley carries the larger amount, and credits only the extra coins to the user.
    /// </summary>
    public void DoubleCoins()
    {
        _coinCountIsGrowing = true;
        _coinGrowingBeginTime = Timmer.localTimeStamp;
        _coinsCoinsCountBeforeGrow = LevelTopBar.Current.CoinReward;
        // The multiplier is 1 plus the config value, truncated to int; for example 40 coins with
        // levelWinCoinsTimes 1 gives 80, so 40 extra coins are credited.
        _targetCoinsCount = (int)(_coinsCoinsCountBeforeGrow * (1 + VideoAdsConfig.Current.levelWinCoinsTimes));
        nextCash += _targetCoinsCount - _coinsCoinsCountBeforeGrow;
        coinReward = _targetCoinsCount;
        GameManager.Instance.User.AddCash(_targetCoinsCount - LevelTopBar.Current.CoinReward, TrackGotSource.VideoAds);
        QuabeRex.EventManager.ExecuteEvent("LEVEL_WIN_GOT_COIN_AD", _targetCoinsCount - LevelTopBar.Current.CoinReward);
        // A delay of float.MaxValue holds the extra gold back from the gold view until
        // StartGoldFly removes this entry and spreads the total over the flying coins.
        _goldDelayInfoAds = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, _targetCoinsCount - LevelTopBar.Current.CoinReward, true);
    }

    PropertyViewDelayInfo<int> _goldDelayInfoAds;
    /// <summary>
    /// Static so Show can store them before the popup instance exists; the instance later removes
    /// them from the star and gold views.
    /// </summary>
    static PropertyViewDelayInfo<int> _starDelayInfo;
    static PropertyViewDelayInfo<int> _goldDelayInfo;

    /// <summary>
    /// Entry point: stores the held-back star and gold view entries, opens the StarAwards popup and
    /// hides the top bar, board and settings bar beneath it.
    /// </summary>
    public static void Show(PropertyViewDelayInfo<int> starDelayInfo, PropertyViewDelayInfo<int> goldDelayInfo)
    {
        _starDelayInfo = starDelayInfo;
        _goldDelayInfo = goldDelayInfo;
        PopupPanelAnimInfo animInfo = new PopupPanelAnimInfo();
        animInfo.popupPanelType = typeof(UILevelReward);
        animInfo.url = "Popup/StarAwards";
        PopupPanelManager.Current.ShowBox(animInfo);

        LevelTopBar.Current.gameObject.SetActive(false);
        LevelController.Current.board.gameObject.SetActive(false);
        SettingsBar.Current.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts the hide animation with trackV3 reset to 0, then tells the reward panel controller
    /// this panel has finished.
    /// </summary>
    public void Hide()
    {
        _popupPanelAnimInfo.trackV3 = 0;
        HidePopupPanel(_popupPanelAnimInfo);
        LevelController.Current.RewardPanelCtrl.FinishOnePanel();
    }

    protected override void OnShowEffectStart()
    {
        // Beach and Halloween activity levels turn off the star display in userInfoParams before
        // the base class applies it.
        if (GameManager.Instance.CurrLevelStatus.IsBeachActivityLevel())
        {
            userInfoParams.showStar = false;
        }
        else if (GameManager.Instance.CurrLevelStatus.IsHalloweenActivityLevel())
        {
            userInfoParams.showStar = false;
        }
        base.OnShowEffectStart();

        starFlySpine.gameObject.SetActive(false);
        _adsButton.CheckVisibleAndSetActive(true);

        // The reward comes from the top bar's count; the label stays invisible until the award
        // skeleton fires an event that calls ShowGoldValue.
        coinReward = LevelTopBar.Current.CoinReward;
        LabelCoinReward.text = coinReward.ToString();
        LabelCoinReward.gameObject.SetAlpha(0);
        continueWord.gameObject.SetActive(false);

        starIsArrived = true;
        _generalCompleted = false;
        _coinCountIsGrowing = false;
        starIsFlying = false;


        // Must run before the event hookup below, because it assigns starAwardSpine and may set
        // curState to ScreenInBonus.
        InitTiffinySpine();



        // Removing before adding keeps a reused skeleton from calling ShowGoldValue twice;
        // clearing the tracks restarts "reward_in" from the beginning.
        starAwardSpine.AnimationState.Event -= ShowGoldValue;
        starAwardSpine.AnimationState.ClearTracks();
        starAwardSpine.AnimationState.Event += ShowGoldValue;
        starAwardSpine.AnimationState.SetAnimation(0, "reward_in", false);
        // Each completion of "reward_in" then reaches OnAnimComplete, which moves the state to a
        // still state.
        starAwardSpine.AnimationState.Complete += OnAnimComplete;


        // The activity panels are checked in a fixed order and only the first match is attached:
        // save money, then food truck, ducks, baking, snowball.
        curCash = GameManager.Instance.User.Cash;
        nextCash = curCash + coinReward;

        _moneyGold.gameObject.SetActive(false);

        if (ShowSaveMoneyInfo)
        {
            GameObject saveMoneyResultObj = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/DailyEventSaveMoney/SaveMoneyActivityLvRewardUI.prefab");
            _saveMoneyActivityLvRewardUI = saveMoneyResultObj.GetComponent<SaveMoneyActivityLvRewardUI>();
            _saveMoneyActivityLvRewardUI.Init();
            Transform holder = transform.Find("SaveMoneyInfo");
            saveMoneyResultObj.transform.SetParent(holder, false);
            // The coin intro runs only while the saved amount is below the cap: 0.8 s to the gold
            // spine, 0.4 s to the gold icon, then 0.5 s before clicks are unblocked, 1.7 s in
            // total.
            if(!SaveMoneyIsFull)
            {
                _goldChanging = true;
                _moneyGold.position = _saveMoneyActivityLvRewardUI.GoldTempleteTransform.position;
                _moneyGold.gameObject.SetActive(true);
                GameObject goldSpine = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/DailyEventSaveMoney/SaveMoneyX10spine.prefab");
                goldSpine.transform.SetParent(_moneyGold.Find("GoldSpine").transform, false);
                goldSpine.SetActive(false);
                gameObject.RunActions(new MTDelayTime(0.8f), new MTCallFunc(() =>
                {
                    goldSpine.SetActive(true);
                })
                , new MTDelayTime(0.4f)
                , new MTCallFunc(() =>
                {
                    _moneyGold.Find("Gold").gameObject.SetActive(true);
                }),
                new MTDelayTime(0.5f)
                , new MTCallFunc(() =>
                {
                    _goldChanging = false;
                    ShowContinueText(true);
                }));
            }
            _isShowingSaveMoneyInfo = true;
        }
        else if (ShowFoodTruckInfo)
        {
            GameObject foodTruckObj = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/DailyEventFoodTruck/FoodTruckActivityLvRewardUI.prefab");
            _foodTruckActivityLvRewardUI = foodTruckObj.GetComponent<FoodTruckActivityLvRewardUI>();
            Transform holder = transform.Find("FoodTruckInfo");
            foodTruckObj.transform.SetParent(holder,false);
            _isShowingFoodTruckInfo = true;
        }
        else if (ShowDuckInfo)
        {
            GameObject duckLvrewardInfo = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/DailyEventFindingDucks/LvRewarDuckInfo.prefab");
            duckLvrewardInfo.transform.SetParent(transform);
            _findDuckActivityLvRewardUI = duckLvrewardInfo.GetComponent<FindDucksActivityLvRewardUI>();
            // The first callback sets the still state that lets a click dismiss the duck panel,
            // and the second closes the popup; the bake and snowball panels below are wired the
            // same way.
            _findDuckActivityLvRewardUI.Init(()=> {
                curState = UIRewardState.ScreenStillFindDuck;
                ShowContinueText(true);
            }, ()=>
            {
                Hide();
            });
            _findDuckActivityLvRewardUI.gameObject.SetActive(true);
            _isShowingDuckInfo = true;
        }
        else if (ShowBakeInfo)
        {
            GameObject obj = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/DailyEventBakingEvent/LvRewarBakeInfo.prefab");
            // If the prefab fails to load, the method returns with the bake flag still false, so
            // CompleteGeneral falls through to Hide; the snowball branch does the same.
            if(obj == null)
            {
                return;
            }
            obj.transform.SetParent(transform);
            _bakeActivityLvRewardUI = obj.GetComponent<BakeActivityLvRewardUI>();
            _bakeActivityLvRewardUI.Init(() => {
                curState = UIRewardState.ScreenStillBake;
                ShowContinueText(true);
            }, () =>
            {
                Hide();
            });
            _bakeActivityLvRewardUI.gameObject.SetActive(true);
            _isShowingBakeInfo = true;
        }
        else if (ShowSnowBallInfo)
        {
            GameObject obj = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/DailyEventSnowBall/LevelWinSnowBall.prefab");
            if (obj == null)
            {
                return;
            }
            obj.transform.SetParent(transform);
            _snowBallActivityLvRewardUI = obj.GetComponent<SnowBallActivityLvRewardUI>();
            _snowBallActivityLvRewardUI.Init(() => {
                curState = UIRewardState.ScreenStillSnowBall;
                ShowContinueText(true);
            }, () =>
            {
                Hide();
            });
            _isShowingSnowBall = true;
        }
    }

    /// <summary>
    /// Plays "in" once, then queues "still_1" as a loop on the same track; used when the snowball
    /// panel enters.
    /// </summary>
    void ShowBgEffect()
    {
        if (bgEffect != null)
        {
            bgEffect.gameObject.SetActive(true);
            if (bgEffect.AnimationState != null)
            {
                bgEffect.AnimationState.SetAnimation(0, "in", false);
                bgEffect.AnimationState.AddAnimation(0, "still_1", true, 0);
            }
        }
    }

    /// <summary>
    /// Plays "out" only when the effect is active in the hierarchy, so it does nothing if
    /// ShowBgEffect never ran.
    /// </summary>
    void HideBgEffect()
    {
        if (bgEffect != null && bgEffect.gameObject.activeInHierarchy)
        {
            if (bgEffect.AnimationState != null)
            {
                bgEffect.AnimationState.SetAnimation(0, "out", false);
            }
        }
    }

    /// <summary>
    /// Instantiates an award skeleton prefab as a child of the popup with identity local transform
    /// and makes it the active starAwardSpine.
    /// </summary>
    private void CreateAwardSpine(string path)
    {
        var ins = AssetUtility.InstantiatePrefab(path);
        starAwardSpine = ins.GetComponent<Spine.Unity.SkeletonGraphic>();
        starAwardSpine.transform.SetParent(transform, false);
        starAwardSpine.transform.localPosition = Vector3.zero;
        starAwardSpine.transform.localScale = Vector3.one;
        starAwardSpine.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Picks the award skeleton and the celebrating character for the level type, in the order
    /// Halloween, beach, Christmas, bonus, plain. Every branch that counts as a bonus sets
    /// ScreenInBonus, so no star flies later. The plain and Christmas non-bonus branches leave
    /// curState as it was.
    /// </summary>
    void InitTiffinySpine()
    {
        RectTransform spine = null;
        if (GameManager.Instance.CurrLevelStatus.IsHalloweenActivityLevel())
        {
            CreateAwardSpine("Assets/Art/AbResources/Activity/HalloweenEvent/SkeletonHalloweenAward.prefab");

            curState = UIRewardState.ScreenInBonus;

            spine = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/HalloweenEvent/UI_Spine_Tiffany.prefab").GetComponent<RectTransform>();
        }
        else if (GameManager.Instance.CurrLevelStatus.IsBeachActivityLevel())
        {
            starAwardSpine = starAwardSpine3;

            curState = UIRewardState.ScreenInBonus;

            spine = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/BeachPartyEvent/UI_Spine_Tiffany.prefab").GetComponent<RectTransform>();
        }
        else if (ShowChristmasInfo)
        {
            // On Christmas levels, bonus and normal levels use different award prefabs, and only
            // the bonus one takes the bonus state.
            if (GameManager.Instance.CurrLevelStatus.IsBonusLevel())
            {
                CreateAwardSpine("Assets/Art/AbResources/Activity/ChristmasLogin/SkeletonHalloweenAward2.prefab");

                curState = UIRewardState.ScreenInBonus;

                spine = AssetUtility.InstantiatePrefab("Popup/UI_Spine_Tiffany").
                    GetComponent<RectTransform>();
            }
            else
            {
                CreateAwardSpine("Assets/Art/AbResources/Activity/ChristmasLogin/SkeletonHalloweenAward1.prefab");
                spine = AssetUtility.InstantiatePrefab("Popup/UI_Spine_Tiffany").
                    GetComponent<RectTransform>();
            }
        }
        else if (GameManager.Instance.CurrLevelStatus.IsBonusLevel())
        {
            starAwardSpine = starAwardSpine2;

            curState = UIRewardState.ScreenInBonus;

            spine = AssetUtility.InstantiatePrefab("Popup/UI_Spine_Tiffany").
                    GetComponent<RectTransform>();
        }
        else
        {
            starAwardSpine = starAwardSpine1;

            spine = AssetUtility.InstantiatePrefab("Popup/UI_Spine_Tiffany").
                    GetComponent<RectTransform>();
        }
        // The character is placed in _tiffinyHolder with a reset transform and loops "Celebrate"
        // for as long as the popup is up.
        spine.SetParent(_tiffinyHolder, false);
        spine.anchoredPosition = Vector3.zero;
        spine.localScale = Vector3.one;
        spine.localRotation = Quaternion.identity;
        spine.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "Celebrate", true);
    }

    /// <summary>
    /// Spine event handler: makes the coin label visible at the point in "reward_in" where the
    /// event fires.
    /// </summary>
    public void ShowGoldValue(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        LabelCoinReward.gameObject.SetAlpha(1);
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        // The listener is added only after the show effect finishes, so clicks during the intro
        // are not handled.
        _button.onClick.AddListener(OnClick);

    }

    /// <summary>
    /// Detaches the click listener and the completion handler added in OnShowEffectStart.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        _button.onClick.RemoveListener(OnClick);
        starAwardSpine.AnimationState.Complete -= OnAnimComplete;
    }

    /// <summary>
    /// Click handler that advances the state machine; states not listed, such as the in and out
    /// states, ignore clicks.
    /// </summary>
    public void OnClick()
    {
        if (_isShowingSaveMoneyInfo && _goldChanging)
        {
            return;
        }
        switch (curState)
        {
            // Only the plain path launches the star; the bonus path runs the same coin handling
            // without it.
            case UIRewardState.ScreenStill:
                OnClickGenaral();
                StartStarFly();
                curState = UIRewardState.ScreenOut;
                break;
            case UIRewardState.ScreenStillBonus:
                OnClickGenaral();
                curState = UIRewardState.ScreenOutBonus;
                break;
            // The activity states hide the prompt and play the panel's Out state; the panel's
            // close callback then calls Hide.
            case UIRewardState.ScreenStillFindDuck:
                continueWord.gameObject.SetActive(false);
                _findDuckActivityLvRewardUI.SetState(FindDucksActivityLvRewardUI.State.Out);
                curState = UIRewardState.ScreenOutFindDuck;
                break;
            case UIRewardState.ScreenStillBake:
                continueWord.gameObject.SetActive(false);
                _bakeActivityLvRewardUI.SetState(BakeActivityLvRewardUI.State.Out);
                curState = UIRewardState.ScreenOutBake;
                break;
            case UIRewardState.ScreenStillSnowBall:
                continueWord.gameObject.SetActive(false);
                HideBgEffect();
                _snowBallActivityLvRewardUI.SetState(SnowBallActivityLvRewardUI.State.Out);
                curState = UIRewardState.ScreenOutSnowBall;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shared click handling for both reward paths: it hides the prompt, ends any count-up, plays
    /// "reward_out" and starts the coin volley.
    /// </summary>
    void OnClickGenaral()
    {
        ShowContinueText(false);
        // If the ad count-up is still running, the label jumps to the final value, since
        // StartGoldFly counts down from coinReward.
        if (_coinCountIsGrowing)
        {
            LabelCoinReward.text = _targetCoinsCount.ToString();
        }
        _adsButton.FadeAway();
        starAwardSpine.AnimationState.ClearTrack(0);
        starAwardSpine.AnimationState.SetAnimation(0, "reward_out", false);

        StartCoroutine(StartGoldFly());

        if (_isShowingFoodTruckInfo)
        {
            _foodTruckActivityLvRewardUI.OnClickPlay();
        }
    }

    void StartStarFly()
    {
        var starFlyObj = starFlySpine.gameObject;
        starFlyObj.SetActive(true);

        // With changeNumberTotalTime 0.7 the flight lasts 1.0 s and the skeleton plays at 1.5
        // times speed.
        float totalTime = (changeNumberTotalTime + 0.3f);

        //设置动画播放速度
        starFlySpine.timeScale = 1.5f / totalTime;

        //星星飞行
        StarFlyToTargetByAnimCurve(flyStarObj, totalTime);
    }

    /// <summary>
    /// While the star flies, the star skeleton copies the tweened object's transform, with scale
    /// multiplied by 100.
    /// </summary>
    private void LateUpdate()
    {
        if (starIsFlying)
        {
            starFlySpine.transform.localPosition = flyStarObj.transform.localPosition;
            starFlySpine.transform.localScale = flyStarObj.transform.localScale * 100;
            starFlySpine.transform.localRotation = flyStarObj.transform.localRotation;
        }

        if (_isShowingSaveMoneyInfo && !SaveMoneyIsFull)
        {
            // Appending "0" shows ten times the label value, matching the changeCount * 10 passed
            // to FlyOneGold; a label of "25" shows "250", and "0" shows "0" rather than "00".
            string gold = LabelCoinReward.text == "0" ? string.Empty : LabelCoinReward.text;
            _moneyGoldText.text = string.Format("{0}0", gold);
        }
    }

    /// <summary>
    /// Moves obj along a Bezier curve from where it is to the star counter while it shrinks to 0.4,
    /// with a trail particle as a child. After a 0.2 s pause both go back to the pool and
    /// starIsFlying is cleared.
    /// </summary>
    void StarFlyToTargetByAnimCurve(GameObject obj, float time, bool scale = true)
    {
        starIsFlying = true;

        GameObject particle = AssetUtility.InstantiatePrefab("Effects/Particle/Gold/Star_flying_y");
        particle.transform.SetParent(obj.transform, false);

        Transform effectHolder = UIManager.Instance.GetHolderByType(UIHolderType.Effect);
        // Reparenting keeps the world position, so the flight starts where the star was drawn; the
        // control points are then converted into the holder's local space.
        obj.transform.SetParent(effectHolder, true);

        MTBezierConfig bezierCfg;
        bezierCfg = new MTBezierConfig();

        bezierCfg.ControlPoint1 = effectHolder.InverseTransformPoint(starFlyCtlPoint1.transform.position);
        bezierCfg.ControlPoint2 = effectHolder.InverseTransformPoint(starFlyCtlPoint2.transform.position);
        bezierCfg.EndPosition = UserInfo.Current.GetStarViewPos(effectHolder);

        obj.gameObject.RunActions(new MTSpawn(new MTBezierTo(time, bezierCfg), new MTScaleTo(time, 0.4f)),
            new MTDelayTime(0.2f), new MTCallFunc(() =>
            {
                starIsFlying = false;
                ObjectPool.PoolDestroy(obj);
                ObjectPool.PoolDestroy(particle);
            }));
    }

    /// <summary>
    /// Coroutine that splits coinReward into coins launched 0.1 s apart, counts the label down and
    /// schedules the gold view to receive each coin's value.
    /// </summary>
    IEnumerator StartGoldFly()
    {
        int coinValue = 5;

        int lastCoinValue = 0;

        // Every coin carries 5 and the last one also takes the remainder: for 23 coins, goldNum is
        // 4 and lastCoinValue is 8, giving 5+5+5+8.
        int goldNum = coinReward / coinValue;
        lastCoinValue = coinValue + (coinReward) % coinValue;
        // Below 5 coins, four coins still fly for show but each carries 0, so the label never
        // counts down.
        if (goldNum == 0)
        {
            coinValue = 0;
            lastCoinValue = 0;
            goldNum = 4;
        }

        var origin = ImageCoinRewardTran.position;
        // For example, 4 coins give 0.8 + 3 * 0.1 = 1.1 s; Update waits until this plus 0.8 s, but
        // never less than 1.6 s.
        goldFlyTime = 0.8f + (goldNum - 1) * 0.1f;
        // The held-back entries from Show and DoubleCoins are replaced by one entry per coin,
        // delayed 0.8 s plus 0.1 s for each index, in line with the launch stagger.
        UserInfo.Current.goldPropertyView.RemoveDelayInfo(_goldDelayInfo);
        if (_goldDelayInfoAds != null)
        {
            UserInfo.Current.goldPropertyView.RemoveDelayInfo(_goldDelayInfoAds);
        }
        for (int i = 0; i < goldNum; ++i)
        {
            UserInfo.Current.goldPropertyView.AddDelayInfo(0.8f + (i * 0.1f), i == goldNum - 1 ? lastCoinValue : coinValue, false);
        }


        int remainReward = coinReward;
        for (int i = 0; i < goldNum; i++)
        {
            int changeCount = i == goldNum - 1? lastCoinValue : coinValue;
            remainReward -= changeCount;
            LabelCoinReward.text = remainReward.ToString();
            var gold = AssetUtility.InstantiatePrefab("Effects/Spine/Gold2");
            gold.transform.position = origin;
            var particle = AssetUtility.InstantiatePrefab("Effects/Particle/Gold/Gold_flying_y");
            particle.transform.SetParent(gold.transform, false);
            EffectController.TrailRendererBugFix(particle);
            var disVec = (Vector2)(UserInfo.Current.goldIcon.transform.position - origin);
            var info = new AnimCurveInfo(gold, disVec.x, disVec.y);
            info.endCallBack = () =>
            {
                UserInfo.Current.goldPropertyView.PlayArrivedAni();
                ObjectPool.PoolDestroy(gold);
            };
            AnimCurveManager.Current.CurveFlyTo(info, "GoldFlyCurve1");
            if(_isShowingSaveMoneyInfo)
            {
                _saveMoneyActivityLvRewardUI.FlyOneGold(_moneyGold.Find("Gold/GoldIcon").transform, changeCount * 10);
            }
            // No wait follows the last coin, so the coroutine ends as soon as it is launched.
            if (i < goldNum - 1)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }


        // Hides the label's grandparent, the whole coin reward group, once every coin has been
        // launched.
        LabelCoinReward.transform.parent.parent.gameObject.SetActive(false);

        if(_isShowingSaveMoneyInfo)
        {
            _moneyGold.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Completion handler for the award skeleton: a finished "in" animation switches to the looping
    /// "reward_still" and shows the prompt; the bonus state goes to ScreenStillBonus.
    /// </summary>
    public void OnAnimComplete(Spine.TrackEntry trackEntry)
    {
        switch (curState)
        {
            case UIRewardState.ScreenIn:
                starAwardSpine.AnimationState.ClearTrack(0);
                starAwardSpine.AnimationState.SetAnimation(0, "reward_still", true);
                ShowContinueText(true);
                curState = UIRewardState.ScreenStill;
                break;
            case UIRewardState.ScreenInBonus:
                starAwardSpine.AnimationState.ClearTrack(0);
                starAwardSpine.AnimationState.SetAnimation(0, "reward_still", true);
                ShowContinueText(true);
                curState = UIRewardState.ScreenStillBonus;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Every show type maps to NONE, so the popup plays no built-in scale effect.
    /// </summary>
    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        switch (showType)
        {
            case PopupPanelWayType.SCALE_EFFECT: return PopupEffectType.NONE;
            default: break;
        }
        return PopupEffectType.NONE;
    }

    /// <summary>
    /// Runs the ad count-up and, in the out states, the timer that ends the reward phase.
    /// </summary>
    public void Update()
    {
        if (_coinCountIsGrowing)
        {
            double deltaTime = Timmer.localTimeStamp - _coinGrowingBeginTime;
            // Linear interpolation truncated to int: going from 50 to 100 over 0.8 s, the label
            // reads 75 at 0.4 s.
            LabelCoinReward.text = ((int)(_coinsCoinsCountBeforeGrow + (_targetCoinsCount - _coinsCoinsCountBeforeGrow) * deltaTime / _coinGrowingTotalTime)).ToString();
            if (deltaTime >= _coinGrowingTotalTime)
            {
                _coinCountIsGrowing = false;
                LabelCoinReward.text = _targetCoinsCount.ToString();
            }
        }
        if (curState == UIRewardState.ScreenOut)
        {
            delayTime += Time.deltaTime;
            // After one second the star's arrival is handled once (held star removed, arrival
            // animation played); only after that can CompleteGeneral fire, once delayTime passes
            // max(goldFlyTime + 0.8, 1.6).
            if (delayTime > Mathf.Max(goldFlyTime + 0.8f, 1.6f) && !starIsArrived)
            {
                CompleteGeneral();
            }
            else if (delayTime > 1f && starIsArrived)
            {
                if (_starDelayInfo != null)
                {
                    UserInfo.Current.starPropertyView.RemoveDelayInfo(_starDelayInfo);
                }
                UserInfo.Current.starPropertyView.PlayArrivedAni();
                starIsArrived = false;
            }

        }
        else if (curState == UIRewardState.ScreenOutBonus)
        {
            // The bonus path uses the same timing but, with no star flown, it only clears the
            // flag.
            delayTime += Time.deltaTime;
            if (delayTime > Mathf.Max(goldFlyTime + 0.8f, 1.6f) && !starIsArrived)
            {
                CompleteGeneral();
            }
            else if (delayTime > 1f && starIsArrived)
            {
                starIsArrived = false;
            }
        }

    }

    /// <summary>
    /// Ends the reward phase once: it hands over to the attached activity panel, or hides the popup
    /// when none is attached.
    /// </summary>
    void CompleteGeneral()
    {
        if (_generalCompleted)
        {
            return;
        }
        _generalCompleted = true;
        // The food truck panel has already been started from OnClickGenaral, so nothing more
        // happens here.
        if (_isShowingFoodTruckInfo)
        {
            return;
        }
        // The save-money panel gets Complete and takes over from here; the popup does not change
        // state or hide itself.
        if(_isShowingSaveMoneyInfo)
        {
            _saveMoneyActivityLvRewardUI.Complete();
            return;
        }
        // The duck, bake and snowball panels play their In state; their callbacks later set the
        // still state that re-enables clicks.
        if (_isShowingDuckInfo)
        {
            _findDuckActivityLvRewardUI.SetState(FindDucksActivityLvRewardUI.State.In);
            curState = UIRewardState.ScreenInFindDuck;
        }
        else if (_isShowingBakeInfo)
        {
            _bakeActivityLvRewardUI.SetState(BakeActivityLvRewardUI.State.In);
            curState = UIRewardState.ScreenInBake;
        }
        else if (_isShowingSnowBall)
        {
            ShowBgEffect();
            _snowBallActivityLvRewardUI.SetState(SnowBallActivityLvRewardUI.State.In);
            curState = UIRewardState.ScreenInSnowBall;
        }
        else
        {
            Hide();
        }
    }

    /// <summary>
    /// Shows or hides the "continue" prompt, but does nothing during the save-money coin intro.
    /// </summary>
    public void ShowContinueText(bool isOpen)
    {
        if (_isShowingSaveMoneyInfo && _goldChanging)
        {
            return;
        }
        continueWord.gameObject.SetActive(isOpen);
    }
}
