using UnityEngine;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using System;
using UnityEngine.UI;
#if UNITY_EDITOR
using UnityEditor;
#endif


#pragma warning disable 
public class LevelStart : LevelStartBase, UICacheInfo
{
    private ChristmasStartBoxUI _christmasUI;

    private SnowBallStartBoxUI _snowBallUI;

    public UITextLanguage bonusLevelTitle;
    private const string CHRISTMAS_UI_NAME = "christmasLoginUI";

    #region UICacheInfo
    UIHolderType UICacheInfo.HolderType()
    {
        return UIHolderType.Box;
    }

    bool UICacheInfo.GlobalCache()
    {
        return true;
    }

    GameObject UICacheInfo.CacheGameObject()
    {
        return this.gameObject;
    }
    #endregion

    public LevelStart()
    {
    }

    public static LevelStart Current
    {
        get
        {
            return QuabeRex.Singleton<UIManager>.Instance.GetCacheGameObject<LevelStart>();
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        LevelStatus curLevelStatus = QuabeRex.Singleton<GameManager>.Instance.GetLevelStatus(LevelStartBase._levelid);
        if (curLevelStatus.IsBeachActivityLevel())
        {
            ActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.Summer_Event_A);
            if (controller != null && controller.GetUserModel() != null)
            {
                BeachActivityUserModel userModel = controller.GetUserModel() as BeachActivityUserModel;
                this.bonusLevelTitle.gameObject.SetActive(false);
                this.levelTitle.gameObject.SetActive(true);
                this.levelTitle._arg = (userModel.period + 1) + "-" + (userModel.winCount + 1);
                this.levelTitle.Refresh();
            }
        }
        else
        {
            if (BonusDataManager.Instance.isBonus)
            {
                this.bonusLevelTitle.gameObject.SetActive(true);
                this.levelTitle.gameObject.SetActive(false);
            }
            else
            {
                this.bonusLevelTitle.gameObject.SetActive(false);
                this.levelTitle.gameObject.SetActive(true);
                this.levelTitle._arg = (QuabeRex.Singleton<GameManager>.Instance.User.CurrMaxLevel + 1).ToString();
                this.levelTitle.Refresh();
            }
        }

        #region lucky streak
        if (QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.DailyEvent_LuckyStreak) == ActivityPeriod.Started)
        {
            Transform luckyStreakUI = this.transform.Find("luckyStreakUI");
            LuckyStreakActivityUserModel userModel = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_LuckyStreak).GetUserModel() as LuckyStreakActivityUserModel;
            if (userModel.streakCount > 0 && QuabeRex.Singleton<GameManager>.Instance.GetLevelStatus(LevelStartBase._levelid).IsMainOrBonusLevel())
            {
                if (luckyStreakUI == null && QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_LuckyStreak).IsResReady)
                {
                    luckyStreakUI = (Instantiate(QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreak_StartBox.prefab"))).GetComponent<Transform>();
                    luckyStreakUI.gameObject.name = "luckyStreakUI";
                    luckyStreakUI.SetParent(this.transform);
                    luckyStreakUI.localPosition = Vector2.zero;
                    luckyStreakUI.localEulerAngles = Vector3.zero;
                    luckyStreakUI.localScale = Vector3.one;
                    luckyStreakUI.gameObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                }

                if (luckyStreakUI != null)
                {
                    luckyStreakUI.gameObject.SetActive(true);
                    Image icon_grade = luckyStreakUI.Find("GradeIcon").GetComponent<Image>();
                    icon_grade.sprite = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>(string.Format("Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreak_GradeIcon{0}.png", Mathf.Min(userModel.streakCount, LuckyStreakActivityController.MAX_STREAK_COUNT)));
                    Text info_text = luckyStreakUI.Find("info/Text").GetComponent<Text>();
                    info_text.text = LangConfig.Current.GetLangByKey("DailyEvent_Streak_Icon_Common") + userModel.streakCount;
                }
            }
            else
            {
                if (luckyStreakUI != null)
                {
                    luckyStreakUI.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            Transform luckyStreakUI = this.transform.Find("luckyStreakUI");
            if (luckyStreakUI != null)
            {
                GameObject.DestroyImmediate(luckyStreakUI.gameObject, true);
            }
        }
        #endregion

        #region christmas login
        int awardDay = -1;
        ActivityController christmasLoginController = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.ChristmasLogin);
        if (christmasLoginController != null && christmasLoginController.GetPeriod() == ActivityPeriod.Started && QuabeRex.Singleton<GameManager>.Instance.GetLevelStatus(LevelStartBase._levelid).IsMainOrBonusLevel() && christmasLoginController.IsResReady
            && christmasLoginController.GetStatus() == ActivityStatus.Normal)
        {
            ChristmasLoginActivityController cc = christmasLoginController as ChristmasLoginActivityController;
            if (cc != null)
            {
                awardDay = cc.GetAwardDay();
            }
            if (awardDay > 0)
            {
                if (_christmasUI == null)
                {
                    GameObject christmasLoginUI = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/ChristmasLogin/CharstmasStartBox.prefab", true, true);
                    if (christmasLoginUI != null)
                    {
                        christmasLoginUI.transform.SetParent(this.gameObject.transform, false);
                        christmasLoginUI.transform.localScale = Vector3.one;
                        christmasLoginUI.transform.localRotation = Quaternion.identity;
                        _christmasUI = christmasLoginUI.GetComponent<ChristmasStartBoxUI>();
                    }
                }
            }
        }

        if (_christmasUI != null)
        {
            _christmasUI.Refresh(awardDay);
        }
        #endregion

        #region toy car lv btn deco
        if (QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent, false) != null)
        {
            if (QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent).GetIsCanShowLvBtnDeco() && QuabeRex.Singleton<GameManager>.Instance.GetLevelStatus(LevelStartBase._levelid).IsMainOrBonusLevel())
            {
                ToyCarRacingActivityUserModel toyCarRacingActivityUserModel = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent);
                Transform deco = null;
                Transform preBtnContainer = buttonPlay.transform.Find("Content/ToyCarContainer/deco");
                Transform nextBtnContainer = buttonRetry.transform.Find("Content/ToyCarContainer/deco");
                deco = preBtnContainer;
                if (deco == null)
                {
                    deco = nextBtnContainer;
                }
                if (deco == null)
                {
                    string decoPrefabPath = string.Format("Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarLvDecoIcon{0}.prefab", toyCarRacingActivityUserModel.carId.ToString());
                    GameObject decoPrefab = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(decoPrefabPath);
                    if (decoPrefab != null)
                    {
                        deco = UnityEngine.Object.Instantiate(decoPrefab).transform;
                        deco.name = "deco";
                    }
                }
                if (deco != null)
                {
                    Transform btn = LevelStartBase.IsRetry ? buttonRetry.transform : buttonPlay.transform;
                    deco.SetParent(btn.Find("Content/ToyCarContainer"));
                    deco.localPosition = Vector3.zero;
                    deco.localScale = Vector3.one;
                    deco.localEulerAngles = Vector3.zero;
                }
            }
            else
            {
                Transform deco = null;
                Transform preBtnContainer = buttonPlay.transform.Find("Content/ToyCarContainer/deco");
                Transform nextBtnContainer = buttonRetry.transform.Find("Content/ToyCarContainer/deco");
                deco = preBtnContainer;
                if (deco == null)
                {
                    deco = nextBtnContainer;
                }
                if (deco != null)
                {
                    GameObject.DestroyImmediate(deco.gameObject, true);
                }
            }
        }
        else
        {
            Transform deco = null;
            Transform preBtnContainer = buttonPlay.transform.Find("Content/ToyCarContainer/deco");
            Transform nextBtnContainer = buttonRetry.transform.Find("Content/ToyCarContainer/deco");
            deco = preBtnContainer;
            if (deco == null)
            {
                deco = nextBtnContainer;
            }
            if (deco != null)
            {
                GameObject.DestroyImmediate(deco.gameObject, true);
            }
        }
        #endregion

        InitDailyEventBall();
    }

    private void InitDailyEventBall()
    {
        int stage = -1;
        SnowBallActivityController controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent);
        bool show = false;
        if (controller != null && controller.GetPeriod() == ActivityPeriod.Started && QuabeRex.Singleton<GameManager>.Instance.GetLevelStatus(LevelStartBase._levelid).IsMainOrBonusLevel() && controller.IsResReady
            && controller.GetStatus() == ActivityStatus.Normal)
        {
            show = true;
            stage = controller.GetSnowLevel(false);
            if (stage >= 0)
            {
                if (_snowBallUI == null)
                {
                    GameObject snowBallUI = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBall_StartBox.prefab", true, true);
                    if (snowBallUI != null)
                    {
                        snowBallUI.transform.SetParent(this.gameObject.transform, false);
                        snowBallUI.transform.localScale = Vector3.one;
                        snowBallUI.transform.localRotation = Quaternion.identity;
                        _snowBallUI = snowBallUI.GetComponent<SnowBallStartBoxUI>();
                    }
                }
            }
        }

        if (_snowBallUI != null)
        {
            _snowBallUI.Refresh(stage);
        }

        if(_snowBallObjsConfig != null)
        {
            _snowBallObjsConfig.Update(show);
        }
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        if (_christmasUI != null && _christmasUI.gameObject != null && _christmasUI.gameObject.activeSelf)
        {
            _christmasUI.ShowHideAnim();
        }

        if (_snowBallUI != null)
        {
            _snowBallUI.FadeAway();
        }
    }

    #region snow ball bg ui
    [SerializeField]
    private ActivityObjsConfig _snowBallObjsConfig;

    [Serializable]
    public class ActivityObjsConfig
    {
        public List<ActivityObjsConfigItem> items = new List<ActivityObjsConfigItem>();

        public void Update(bool showActivity)
        {
            if(items == null || items.Count == 0)
            {
                return;
            }

            foreach (ActivityObjsConfigItem item in items)
            {
                item.Update(showActivity);
            }

        }
    }

    [Serializable]
    public class ActivityObjsConfigItem
    {
        public string activityObjPath;
        public RectTransform activityObjParent;
        public GameObject normalObj;
        public GameObject activityObj;

        public void Update(bool showActivity)
        {
            if (showActivity && activityObj == null && !string.IsNullOrEmpty(activityObjPath))
            {
                this.activityObj = AssetUtility.InstantiatePrefab(activityObjPath, true, true);
                if(this.activityObj != null && activityObjParent != null)
                {
                    this.activityObj.transform.SetParent(activityObjParent);
                    this.activityObj.transform.localScale = Vector3.one;
                    this.activityObj.transform.localRotation = Quaternion.identity;
                    this.activityObj.transform.localScale = Vector3.one;
                    this.activityObj.transform.localPosition = Vector3.zero;
                }
            }

            if(this.normalObj != null)
            {
                this.normalObj.SetActive(!showActivity);
            }

            if(this.activityObj != null)
            {
                this.activityObj.SetActive(showActivity);
            }
        }
    }
    #endregion

    protected override void Awake()
    {
        if (!QuabeRex.Singleton<UIManager>.Instance.AddCacheGameObject<LevelStart>(this))
        {
            return;
        }
        base.Awake();
    }

    public override Type GetStartBoxType()
    {
        return typeof(LevelStart);
    }
}
#pragma warning restore
