/*
 * Runs the guitar streak activity popup, which shows a countdown, the current streak and three
 * award animations, and steps the awards forward to the new streak since the popup was last shown.
 * Awake resolves the activity controller and user model. OnShowEffectStart sets the awards to the
 * count recorded at the last showing and registers for activity-close events. OnShowEffectDone
 * plays the transition to the current count and records it back to the model. Both buttons stay
 * disabled until that transition has been chosen, and every close path goes through ClosePanel,
 * which logs a tracking event and hands the panel to the popup manager.
 */
using Spine.Unity;
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class GuitarStreakActivityMainUI : PopupPanel
{
    public Text titleLabel;
    public Text infoText;
    public Text timeLabel;
    public GameObject streakParent;
    public UITextLanguage streakLabel;
    public HighLightButton playBtn;
    public HighLightButton closeBtn;

    public SkeletonGraphic firstAward;
    public SkeletonGraphic secondAward;
    public SkeletonGraphic thirdAward;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no popup is alive.
    /// </summary>
    public static GuitarStreakActivityMainUI Instance { get; private set; }

    private GuitarStreakActivityController _controller;
    private GuitarStreakActivityUserModel _userModel;

    /// <summary>
    /// True when OnShowEffectDone must play a transition because the capped streak differs from the
    /// count recorded at the last showing.
    /// </summary>
    private bool _isUpdateAnim;
    /// <summary>
    /// Starts at -1 so the first Update always writes the time label, since timeLeft is then either
    /// positive or the panel closes.
    /// </summary>
    private double _lastTimeLeft = -1;

    public void ClosePanel()
    {
        // Returns early if already hiding, so repeated calls, such as each Update frame after time
        // runs out, hide the panel only once.
        if (IsHiding()
            || PopupPanelManager.Current == null)
        {
            return;
        }
        playBtn.enabled = true;
        closeBtn.enabled = true;
        _isUpdateAnim = false;
        // Tracking code "1" marks a close. It needs the model and the config, so it is skipped
        // when the activity could not be resolved.
        if (_userModel != null && _controller != null && _controller.GetConfig() != null)
        {
            Tracker.Instance.TrackMSPanel("1", (string) _popupPanelAnimInfo.data, _userModel.timeLeft.ToString(),
                _userModel.streakCount.ToString(), _controller.GetConfig().Id.ToString());
        }
        PopupPanelManager.Current.HideGuitarStreakActivityMainUI(this);
    }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        // The controller may be null when the activity is not running. The model then stays null,
        // and the show and update paths close the panel.
        _controller = ActivityManager.Instance.GetController<GuitarStreakActivityController>(ActivityType.DailyEvent_GuitarStreak);
        if (_controller != null)
        {
            _userModel = _controller.GetUserModel<GuitarStreakActivityUserModel>();
        }
        // Buttons start disabled and are enabled in OnShowEffectDone or ClosePanel.
        playBtn.enabled = false;
        closeBtn.enabled = false;
        titleLabel.text = LangConfig.Current.GetLangByKey("MusicStreak_BasePop_Title");
        infoText.text = LangConfig.Current.GetLangByKey("MusicStreak_BasePop_Content");
    }

    private void Start()
    {
        playBtn.onClick.AddListener(() =>
        {
            // Code "2" marks the play action. It is logged before ClosePanel logs its own "1"
            // event.
            Tracker.Instance.TrackMSPanel("2", (string) _popupPanelAnimInfo.data, _userModel.timeLeft.ToString(),
                _userModel.streakCount.ToString(), _controller.GetConfig().Id.ToString());
            ClosePanel();


            // Opens the start box for the current map level, tagged as coming from this activity.
            PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal,
                ShowStartBoxReason.fromGuitarStreakActivity);
        });
        closeBtn.onClick.AddListener(ClosePanel);
    }

    private void Update()
    {
        // Closes as soon as the activity time runs out or when no model exists.
        if (_userModel == null || _userModel.timeLeft <= 0)
        {
            ClosePanel();
            return;
        }
        // Formats the label only when the value changed, so no string is built on frames where the
        // time is unchanged.
        if (_lastTimeLeft != _userModel.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        
        if (_userModel == null)
        {
            ClosePanel();
            return;
        }

        SoundManager.Instance.PlayGuitarSound();
        playBtn.enabled = false;
        closeBtn.enabled = false;
        // Marks the popup as seen and stores the current round count in the model.
        _userModel.isFirstOpened = true;
        _userModel.mainUiRecordRoundCount = _userModel.roundCount;
        
        // Paired with the unregister in OnHideEffectStart.
        EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
        // The switches below handle counts 0 to 3, so the streak is capped by MAX_STREAK_COUTN
        // before use.
        int count = Mathf.Min(_userModel.streakCount, GuitarStreakActivityController.MAX_STREAK_COUTN);
        if (count > 0)
        {
            // The count is appended to the label's language key, so each count picks its own text.
            streakLabel.langKeyTail = count.ToString();
            streakParent.SetActive(true);
        }
        else
        {
            streakParent.SetActive(false);
        }
        
        // Restores the state from the previous showing. The award at the recorded count loops
        // "still_1" and the others sit on "still_0"; a record of 0 leaves all three on "still_0".
        switch (_userModel.mainUiRecordCount)
        {
            case 0:
                firstAward.AnimationState.SetAnimation(0, "still_0", false);
                secondAward.AnimationState.SetAnimation(0, "still_0", false);
                thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                break;
            case 1:
                firstAward.AnimationState.SetAnimation(0, "still_1", true);
                secondAward.AnimationState.SetAnimation(0, "still_0", false);
                thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                break;
            case 2:
                firstAward.AnimationState.SetAnimation(0, "still_0", false);
                secondAward.AnimationState.SetAnimation(0, "still_1", true);
                thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                break;
            case 3:
                firstAward.AnimationState.SetAnimation(0, "still_0", false);
                secondAward.AnimationState.SetAnimation(0, "still_0", false);
                thirdAward.AnimationState.SetAnimation(0, "still_1", true);
                break;
        }

        _isUpdateAnim = true;
        // With no change since the last showing, OnShowEffectDone skips the transition and only
        // enables the buttons.
        if (_userModel.mainUiRecordCount == count)
        {
            _isUpdateAnim = false;
        }
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        if (_userModel == null)
        {
            ClosePanel();
            return;
        }

        if (!_isUpdateAnim)
        {
            playBtn.enabled = true;
            closeBtn.enabled = true;
            return;
        }
        
        // Transition rule: the award for the new count plays "strike_1" and then loops "still_1",
        // the award for the old count plays "strike_2", and the remaining awards snap to
        // "still_0".
        int count = Mathf.Min(_userModel.streakCount, GuitarStreakActivityController.MAX_STREAK_COUTN);
        switch (count)
        {
            // For example, a recorded count of 2 and a streak now of 0 take the second branch: the
            // second award plays "strike_2" and the other two snap to "still_0".
            case 0:
                if (_userModel.mainUiRecordCount == 1)
                {
                    firstAward.AnimationState.SetAnimation(0, "strike_2", false);
                    
                    // DefaultMix 0 makes this award switch without a crossfade, and the setting
                    // stays on this animation state for later transitions too.
                    secondAward.AnimationState.Data.DefaultMix = 0;
                    secondAward.AnimationState.SetAnimation(0, "still_0", false);
                    
                    thirdAward.AnimationState.Data.DefaultMix = 0;
                    thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                }
                else if (_userModel.mainUiRecordCount == 2)
                {
                    firstAward.AnimationState.Data.DefaultMix = 0;
                    firstAward.AnimationState.SetAnimation(0, "still_0", false);

                    secondAward.AnimationState.SetAnimation(0, "strike_2", false);
                    
                    thirdAward.AnimationState.Data.DefaultMix = 0;
                    thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                }
                else
                {
                    firstAward.AnimationState.Data.DefaultMix = 0;
                    firstAward.AnimationState.SetAnimation(0, "still_0", false);
                    
                    secondAward.AnimationState.Data.DefaultMix = 0;
                    secondAward.AnimationState.SetAnimation(0, "still_0", false);
                    
                    thirdAward.AnimationState.SetAnimation(0, "strike_2", false);
                }
                break;
            case 1:
                firstAward.AnimationState.SetAnimation(0, "strike_1", false);
                // Set after "strike_1" starts but before "still_1" is queued, so "strike_1" still
                // blends in while the switch to the looping "still_1" is immediate.
                firstAward.AnimationState.Data.DefaultMix = 0;
                firstAward.AnimationState.AddAnimation(0, "still_1", true, 0);
                
                if (_userModel.mainUiRecordCount == 0)
                {
                    secondAward.AnimationState.Data.DefaultMix = 0;
                    secondAward.AnimationState.SetAnimation(0, "still_0", false);
                    
                    thirdAward.AnimationState.Data.DefaultMix = 0;
                    thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                }
                else if (_userModel.mainUiRecordCount == 2)
                {
                    secondAward.AnimationState.SetAnimation(0, "strike_2", false);
                    
                    thirdAward.AnimationState.Data.DefaultMix = 0;
                    thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                }
                else
                {
                    secondAward.AnimationState.Data.DefaultMix = 0;
                    secondAward.AnimationState.SetAnimation(0, "still_0", false);
                    
                    thirdAward.AnimationState.SetAnimation(0, "strike_2", false);
                }
                break;
            case 2:
                secondAward.AnimationState.SetAnimation(0, "strike_1", false);
                secondAward.AnimationState.Data.DefaultMix = 0;
                secondAward.AnimationState.AddAnimation(0, "still_1", true, 0);
                
                if (_userModel.mainUiRecordCount == 0)
                {
                    firstAward.AnimationState.Data.DefaultMix = 0;
                    firstAward.AnimationState.SetAnimation(0, "still_0", false);
                    
                    thirdAward.AnimationState.Data.DefaultMix = 0;
                    thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                }
                else if (_userModel.mainUiRecordCount == 1)
                {
                    firstAward.AnimationState.SetAnimation(0, "strike_2", false);
                    
                    thirdAward.AnimationState.Data.DefaultMix = 0;
                    thirdAward.AnimationState.SetAnimation(0, "still_0", false);
                }
                break;
            case 3:
                thirdAward.AnimationState.SetAnimation(0, "strike_1", false);
                thirdAward.AnimationState.Data.DefaultMix = 0;
                thirdAward.AnimationState.AddAnimation(0, "still_1", true, 0);
                
                if (_userModel.mainUiRecordCount == 0)
                {
                    firstAward.AnimationState.Data.DefaultMix = 0;
                    firstAward.AnimationState.SetAnimation(0, "still_0", false);
                    
                    secondAward.AnimationState.Data.DefaultMix = 0;
                    secondAward.AnimationState.SetAnimation(0, "still_0", false);
                }
                else if (_userModel.mainUiRecordCount == 2)
                {
                    firstAward.AnimationState.Data.DefaultMix = 0;
                    firstAward.AnimationState.SetAnimation(0, "still_0", false);
                    
                    secondAward.AnimationState.SetAnimation(0, "strike_2", false);
                }
                break;
        }

        // Saving the count makes the next showing start from this state and skip the transition if
        // the streak is unchanged.
        _userModel.mainUiRecordCount = count;
        playBtn.enabled = true;
        closeBtn.enabled = true;
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        // Unregistering here stops a hidden panel from receiving activity-close events.
        EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
    }

    /// <summary>
    /// When the base allows escaping, the panel closes itself through ClosePanel, so the tracking
    /// event and button reset run just as they do for the close button.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        ClosePanel();
        return true;
    }
    
    private void OnActivityClosed(ActivityType typeValue)
    {
        if (typeValue == ActivityType.DailyEvent_GuitarStreak)
        {
            // Ignores close events while the panel is inactive or already hiding, so it is not
            // hidden twice.
            if (gameObject.activeInHierarchy && !IsHiding())
            {
                ClosePanel();
            }
        }
    }
}
