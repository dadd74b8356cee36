/*
 * Info popup for the snowball activity. It shows the per-snowball score in four labels and closes
 * on a background tap, on Escape, or when the activity closes. The background button stays
 * disabled until the intro Spine clip completes, so the panel cannot be dismissed during its
 * intro. The close-event handler is attached when showing starts, the Spine handler when showing
 * finishes, and both are detached when hiding starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class SnowBallActivityInfoUI : PopupPanel
{
    public static SnowBallActivityInfoUI Instance { get; private set; }
    #region public var
    public Button bgBtn;  //背景关闭按钮
    public Spine.Unity.SkeletonGraphic spine;  //界面动画
    public Text scoreOneText;  //积分1
    public Text scoreTwoText;  //积分2
    public Text scoreThreeText;  //积分3
    public Text scoreFourText;  //积分4
    #endregion

    #region public func
    public void ClosePanel()
    {
        // The IsHiding guard stops repeated taps or Escape presses during the hide from requesting
        // a second hide.
        if (!IsHiding() && PopupPanelManager.Current != null)
        {
            //关闭界面
            Tracker.Instance.TrackInfoPanel("1");
            PopupPanelManager.Current.HideSnowBallActivityInfoUI(this);
        }
    }
    #endregion

    #region override
    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        bgBtn.enabled = false;
    }

    // Use this for initialization
    void Start()
    {
        bgBtn.onClick.AddListener(() =>
        {
            ClosePanel();
        });
        // All four labels show the same value, read once in Start. SnowBallActivityConfig must
        // already be initialised, or the labels show +0.
        var score = SnowBallActivityConfig.Instance.GetPerSnowScore();
        scoreOneText.text = string.Format("+{0}", score);
        scoreTwoText.text = string.Format("+{0}", score);
        scoreThreeText.text = string.Format("+{0}", score);
        scoreFourText.text = string.Format("+{0}", score);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }

    protected override void OnShowEffectStart()
    {
        bgBtn.enabled = false;
        base.OnShowEffectStart();

        Tracker.Instance.TrackInfoPanel("0");

        QuabeRex.EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();

        // A DefaultMix of 0 makes the switch from the intro clip to the idle clip immediate. The
        // idle clip is queued with no delay and does not loop.
        spine.AnimationState.Data.DefaultMix = 0;
        spine.AnimationState.SetAnimation(0, "chuxian", false);
        spine.AnimationState.AddAnimation(0, "moren", false, 0);
        spine.AnimationState.Complete += SpineComplete;
    }

    protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return PopupEffectType.NONE;
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        spine.AnimationState.Complete -= SpineComplete;
        QuabeRex.EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
    }

    public override bool CanEscape()
    {
        // When the base refuses, nothing closes. Otherwise the close starts and true reports the
        // Escape as handled.
        if (!base.CanEscape())
            return false;
        ClosePanel();
        return true;
    }

    private void OnActivityClosed(ActivityType typeValue)
    {
        if (typeValue == ActivityType.SnowballEvent)
        {
            // Skips panels that are inactive or already hiding, so a close that is already under
            // way is not triggered twice.
            if (gameObject.activeInHierarchy && !IsHiding()) {
                ClosePanel();
            }
        }
    }
    #endregion

    #region Spine
    private void SpineComplete(Spine.TrackEntry trackEntry)
    {
        // Matches by substring, so any completing clip whose name contains chuxian unlocks the
        // background button.
        if (trackEntry.animation.Name.Contains("chuxian"))
        {
            bgBtn.enabled = true;
        }
    }
    #endregion
}
