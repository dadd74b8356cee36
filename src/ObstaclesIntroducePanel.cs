/*
 * Shows a level's obstacle tutorial video in a popup and gates its Continue button. On show it
 * builds slide-down and slide-up curves for mainContent, sets the VideoPlayer URL from the popup
 * data, and looks up the tutorial config for the current level. On beach or Halloween activity
 * levels the video lock applies only the first time per level, recorded in the activity's user
 * model. Update counts the lock down and enables Continue at zero. Continue or escape slides the
 * panel up, and the end of that slide hides the panel and starts the level.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class ObstaclesIntroducePanel : PopupPanel
{
    [SerializeField]
    private Button _continueButton;
    [SerializeField] private VideoPlayer _videoPlayer;
    private bool _videoPlaying = false;

    private CurveTemplate _slideDown, _slideUp;

    private float _extraY = 0f;

    /// <summary>
    /// Seconds left before Continue unlocks; at zero or below, Update does nothing. It is set to 8
    /// at show to mark the video path and becomes videoForceShowTime after the slide-down, unless
    /// it was already zeroed by EnableContinue or a video error.
    /// </summary>
    private double _vidioLength;

    private LevelVideoTutorialConfig.Item _itemConfig;

    [SerializeField] private UITextLanguage _des;

    /// <summary>
    /// "1" after EnableContinue unlocked the button at show, otherwise "0"; OnContinue reports it.
    /// </summary>
    private string _trackType = "0";

    protected override void PlayShowEffectSound()
    {
        SoundManager.Instance.PopupWindowDown();
    }

    protected override void PlayHideEffectSound()
    {
    }


    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return PopupEffectType.NONE;
    }

    /// <summary>
    /// Unlocks at once and zeroes the timer so Update stops overriding the button.
    /// </summary>
    private void EnableContinue()
    {
        _continueButton.interactable = true;
        _trackType = "1";
        _vidioLength = 0;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _continueButton.interactable = false;
        // The slide distance grows with camera size, e.g. orthographicSize 5 gives 5 * 100 + 580 =
        // 1080.
        _extraY = Camera.main.orthographicSize * 100 + 580;
        _slideDown = AssetUtility.CreateCurveTemplate("YunSlideDown");
        _slideUp = AssetUtility.CreateCurveTemplate("YunSlideUp");
        _slideDown.info.delay = 0f;
        _slideDown.info.duration = 0.85f;
        _slideUp.info.duration = 0.5f;
        _slideDown.info.distanceY = _extraY;
        _slideUp.info.distanceY = _extraY;
        _slideDown.target = mainContent;
        _slideUp.target = mainContent;
        _vidioLength = 8;
        // A playback error unlocks Continue immediately, so a failed video cannot trap the player.
        _videoPlayer.errorReceived += (source, message) =>
        {
            _continueButton.interactable = true;
            _vidioLength = 0;
        };
        _videoPlayer.source = VideoSource.Url;
        _videoPlayer.url = _popupPanelAnimInfo.data as string;
        _slideDown.isExecute = true;
        _itemConfig = LevelVideoTutorialConfig.Current.GetItem(GameManager.Instance.CurrLevelStatus.Level);
        // The show event is tracked with the value left from the previous show before it is reset.
        Track(_itemConfig.id.ToString(), "0", _trackType);
        _trackType = "0";
        var beachCC =
            ActivityManager.Instance.GetController<BeachActivityController>(ActivityType.Summer_Event_A, false);
        var halloweenCC =
            ActivityManager.Instance.GetController<HalloweenActivityController>(ActivityType.Halloween_Event_A, false);
        //策划要求特别处理这两个保卫找鱼骨的显示规则，其他活动地图的糖果如果也要求这样可以借鉴
        if (GameManager.Instance.CurrLevelStatus.IsBeachActivityLevel() && beachCC != null)
        {
            //沙滩活动地图第一次才显示视频，后面只显示图文指引，该标记记录上次视频指引的地图
            var userModel = beachCC.GetUserModel() as BeachActivityUserModel;
            // The video lock applies only when this level differs from the last one that showed
            // the video; a repeat visit unlocks at once.
            if (userModel.lastLevelShowVideoTutorial != GameManager.Instance.CurrLevelStatus.Level)
            {
                userModel.lastLevelShowVideoTutorial = GameManager.Instance.CurrLevelStatus.Level;
            }
            else
            {
                EnableContinue();
            }
        }
        else if (GameManager.Instance.CurrLevelStatus.IsHalloweenActivityLevel() && halloweenCC != null)
        {
            //一样的规则
            var userModel = halloweenCC.GetUserModel() as HalloweenActivityUserModel;
            if (userModel.lastLevelShowVideoTutorial != GameManager.Instance.CurrLevelStatus.Level)
            {
                userModel.lastLevelShowVideoTutorial = GameManager.Instance.CurrLevelStatus.Level;
            }
            else
            {
                EnableContinue();
            }
        }
        else
        {
            MTDebug.LogError("ObstaclesIntroducePanel::OnShowEffectStart 异常");
            EnableContinue();
        }
        _videoPlayer.Prepare();
        // If the lock is still pending when the slide-down ends, the configured force-show time
        // replaces the placeholder 8.
        _slideDown.endCallBack = () =>
        {
            _videoPlayer.Play();
            _videoPlaying = true;
            //只在视频播放的地图才屏蔽
            if (_vidioLength > 0)
            {
                _vidioLength = _itemConfig.videoForceShowTime;
            }
        };
        // Starting the level waits for the slide-up, so the panel is off screen first.
        _slideUp.endCallBack = () =>
        {
            PopupPanelManager.Current.HideObstaclesIntroducePanel(this);
            LevelController.Current.LevelDoStart();
        };
        _des.langKey = _itemConfig.descriptionKey;
        _des.Refresh();
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public void OnContinue()
    {
        _continueButton.interactable = false;
        RunMoveOutAction();
        if (_itemConfig != null)
        {
            Track(_itemConfig.id.ToString(), "1", _trackType);
        }
    }

    private void RunMoveOutAction()
    {
        SoundManager.Instance.PopupWindowUp();
        LevelController.Current.OnLevelPreviewMoveOut();
        ForceToMakeOverLayFade();
        _slideUp.isExecute = true;
    }

    private void ForceToMakeOverLayFade()
    {
        _uiBoxOverlayInfo.alphaValue = 0;
        UIBoxOverlay.StaticUpdateView();
    }


    public override bool CanEscape()
    {
        // Escape acts like Continue, but only once the button is unlocked.
        if (!base.CanEscape())
        {
            return false;
        }

        if (!_continueButton.interactable)
        {
            return false;
        }

        OnContinue();
        return true;
    }

    void Update()
    {
        // Each frame subtracts its delta time, e.g. 3 s of forced viewing at 60 fps unlocks after
        // about 180 frames; until then the button is kept disabled.
        if (_vidioLength <= 0) return;
        _vidioLength -= Time.deltaTime;
        if (_vidioLength <= 0)
        {
            _continueButton.interactable = true;
        }
        else
        {
            _continueButton.interactable = false;
        }
    }

    /// <summary>
    /// Only beach and Halloween levels are tracked; other levels send nothing.
    /// </summary>
    private void Track(string guideId, string action, string type)
    {
        if (GameManager.Instance.CurrLevelStatus.IsBeachActivityLevel())
        {
            Tracker.Instance.TrackBeachGuide(guideId, action, type);
        }
        else if (GameManager.Instance.CurrLevelStatus.IsHalloweenActivityLevel())
        {
            Tracker.Instance.TrackHalloweenGuide(guideId, action, type);
        }
    }
}
