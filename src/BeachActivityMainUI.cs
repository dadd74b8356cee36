/*
 * Start popup for the beach event. On show it plays the intro animations of the two side
 * decorations, fetches the event's user model and tracks the opening; on hide the decorations play
 * their outro. Each frame it mirrors the remaining time into the label and closes itself when the
 * time runs out or no model exists. The OK button hides the panel and raises the map-entry event,
 * while close and escape both go through ClosePanel.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using QuabeRex;

public class BeachActivityMainUI : PopupPanel 
{
    public SkeletonGraphic decoL;
    public SkeletonGraphic decoR;
    public Text timeLabel;

    private ActivityUserModel _userModel = null;

    /// <summary>
    /// Starts at -1 so that the first Update writes the label for any non-negative remaining time.
    /// </summary>
    double _lastTimeLeft = -1;

    public static BeachActivityMainUI instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        instance = null;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        ShowDecos();

        _userModel = Singleton<ActivityManager>.Instance.GetUserModel(ActivityType.Summer_Event_A);
        Tracker.Instance.TrackBeachPartyPanel("0");
    }

    private void ShowDecos()
    {
        decoL.AnimationState.SetAnimation(0, "in", false);
        // Each Complete handler removes itself before switching to "still", so later completions
        // on that track don't restart the pose.
        decoL.AnimationState.Complete += OnDecoLShowComplete;
        decoR.AnimationState.SetAnimation(0, "in", false);
        decoR.AnimationState.Complete += OnDecoRShowComplete;
    }

    private void OnDecoLShowComplete(Spine.TrackEntry trackEntry)
    {
        decoL.AnimationState.Complete -= OnDecoLShowComplete;
        decoL.AnimationState.SetAnimation(0, "still", false);
    }

    private void OnDecoRShowComplete(Spine.TrackEntry trackEntry)
    {
        decoR.AnimationState.Complete -= OnDecoRShowComplete;
        decoR.AnimationState.SetAnimation(0, "still", false);
    }

    protected override void OnHideEffectStart()
    {
        base.OnHideEffectStart();
        HideDecos();
    }

    private void HideDecos()
    {
        decoL.AnimationState.SetAnimation(0, "out", false);
        decoR.AnimationState.SetAnimation(0, "out", false);
    }

    private void Update()
    {
        if(_userModel == null)
        {
            ClosePanel();
            return;
        }

        // The label is rewritten only when the value changes. A value at or below zero closes the
        // panel through ClosePanel.
        if(_lastTimeLeft != _userModel.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;

            if(_lastTimeLeft <= 0)
            {
                ClosePanel();
            }
        }
    }

    public void OnOkBtnClocked()
    {
        PopupPanelManager.Current.HideBeachActivityMainUI(this);
        EventManager.ExecuteEvent("EnteryBeachActivityMap");
        Tracker.Instance.TrackBeachPartyPanel("2");
    }

    public void ClosePanel()
    {
        if(IsHiding()) return;
        Tracker.Instance.TrackBeachPartyPanel("1");
        PopupPanelManager.Current.HideBeachActivityMainUI(this);
    }

    public override bool CanEscape()
    {
        if(!base.CanEscape()) return false;
        ClosePanel();
        return true;
    }
}
