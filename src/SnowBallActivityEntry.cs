/*
 * Drives the snowball activity's entry icon. UpdateView decides whether to show it, loading the
 * icon prefab once and binding its label, animated object and score text. OnClick routes to the
 * tutorial or the main panel. ShowAnimation and Update together play a two-second score pop and
 * then run a callback. OnClick and GetUserModel rely on the controller and user model that
 * UpdateView caches, so clicks do nothing until UpdateView has run.
 */
using System;
using UnityEngine;
using QuabeRex;
using UnityEngine.UI;

//  雪球活动入口
public class SnowBallActivityEntry : ActivityEntry
{
    public Text timeLabel;

    public RectTransform icon;

    public GameObject animatorObj;

    public Text flyText;

    SnowBallActivityController _controller;

    SnowBallActivityUserModel _userModel;

    bool _canUpdateTween = false;

    Action _tweenOverAction;

    /// <summary>
    /// Countdown in seconds for the score pop; ShowAnimation resets it to 2 each time it starts the
    /// pop.
    /// </summary>
    float _tweenTime = 2f;

    public static SnowBallActivityEntry Instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }

    private void OnDisable()
    {
        // Disabling the entry clears the playing flag even if the countdown has not finished.
        isPlayingAnim = false;
    }

    protected override void Update() {
        
        base.Update();
        if ( _canUpdateTween )
        {
            // Counts down by frame time. When it reaches zero the stored callback runs once and
            // both flags are cleared, so a later frame does not fire it again.
            _tweenTime -= Time.deltaTime;
            if (_tweenTime <= 0f)
            {
                if (_tweenOverAction != null)
                    _tweenOverAction();
                isPlayingAnim = false;
                _canUpdateTween = false;
            }
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void ShowAnimation( int flyScoreValue, Action actionValue)
    {
        isPlayingAnim = true;
        if (flyText != null)
            flyText.text = string.Format("+{0}", flyScoreValue);
        // The previous callback is dropped, so only the latest ShowAnimation callback runs.
        _tweenOverAction = null;
        if (actionValue != null)
            _tweenOverAction = actionValue;
        if (animatorObj != null)
        {
            // Deactivating first makes the activation take effect again even when the object is
            // already active. If animatorObj is null, the countdown never starts and the callback
            // is not invoked here.
            animatorObj.SetActive(false);
            animatorObj.SetActive(true);
            _tweenTime = 2f;
            _canUpdateTween = true;
        }
    }

    //更新活动入口
    public override void UpdateView(bool isCanShow)
    {
        isPlayingAnim = false;
        if (!isCanShow)
        {
            Hide(false);
            return;
        }
        _controller = Singleton<ActivityManager>.Instance.GetController<SnowBallActivityController>(ActivityType.SnowballEvent, false);
        if (_controller != null)
        {
            _userModel = _controller.GetUserModel() as SnowBallActivityUserModel;
            if (_userModel == null)
            {
                Hide(false);
                return;
            }

            //加载图标
            if (icon == null)
            {
                // The prefab is instantiated only while icon is null; once created, the icon is
                // reused on later calls.
                var prefab = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallEntry.prefab", null);
                if (prefab != null)
                {
                    icon = Instantiate(prefab).GetComponent<RectTransform>();
                    icon.SetParent(GetContent());
                    icon.anchoredPosition3D = Vector3.zero;
                    icon.localEulerAngles = Vector3.zero;
                    icon.localScale = Vector3.one;
                }
                else
                {
                    MTDebug.LogError("Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallEntry.prefab has downloaded but load failed!");
                }
            }
            //icon不为空，显示活动图标
            if (icon != null)
            {
                // The child references are looked up by the names Text, Snow and Snow/Text on
                // every call.
                timeLabel = icon.Find("Text").GetComponent<Text>();
                animatorObj = icon.Find("Snow").gameObject;
                flyText = animatorObj.transform.Find("Text").GetComponent<Text>();
                animatorObj.SetActive(false);
                Show();
            }
            else
            {
                Hide(false);
            }
            
        }
        else
        {
            Hide(false);
        }
    }

    //点击活动入口
    public override void OnClick()
    {
        base.OnClick();
        // Clicks do nothing unless UpdateView found a controller and a user model, a popup manager
        // exists and the activity period is Started.
        if (_controller != null && PopupPanelManager.Current != null && _userModel != null && _controller.GetPeriod() == ActivityPeriod.Started) {
            // A zero score opens the tutorial panel and sends a tracking event carrying the
            // activity config Id.
            if (_userModel.playerScore == 0)
            {
                // 没有进度打开主界面
                if (PopupPanelManager.Current != null)
                {
                    PopupPanelManager.Current.ShowSnowBallActivityTutoUI("1");
                }
                Tracker.Instance.TrackSnowBallPanel("0", "1", _controller.GetConfig().Id.ToString());
            }
            else
            {
                // 飘分时内点击不弹出
                if (_controller.FlyScore != 0)
                {
                    return;
                }
                if (PopupPanelManager.Current != null)
                {
                    PopupPanelManager.Current.ShowSnowBallActivityMainUI(SnowBallActivityMainUI.SHOW_FROM_ENTRY);
                }
            }
        }
    }

    //返回活动类型
    public override ActivityType GetActivityType()
    {
        return ActivityType.SnowballEvent;
    }

    //返回用户数据模块代理
    protected override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    //返回入口倒计时文本
    protected override Text GetTimeLabel()
    {
        return timeLabel;
    }
}
