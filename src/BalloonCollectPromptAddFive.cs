/*
 * Prompt for the balloon daily event that shows the level log's bombGenerateCountForEventC
 * counter. Keep playing and close both hide it through the popup manager, and only closing also
 * raises CLOSE_EVENT. Each show and each button press is tracked with the event config id.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class BalloonCollectPromptAddFive : PopupPanel
{
    public const string CLOSE_EVENT = "BalloonCollectPromptAddFive_CLOSE_EVENT";

    [SerializeField] private Text _textCountCollected;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _textCountCollected.text = LevelController.Current.levelLog.bombGenerateCountForEventC.ToString();
        // Tracker codes are "0" when shown, "1" for keep playing and "2" for close.
        Tracker.Instance.TrackBalloonKeepPlay("0", Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_Balloon_A, false).GetConfig().Id.ToString());
    }

    public void KeepPlaying()
    {
        // Clicks are ignored while the show or hide animation runs, so one press cannot hide or
        // track twice.
        if (IsShowingOrHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideBalloomPromptAddFive(this);
        Tracker.Instance.TrackBalloonKeepPlay("1", Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_Balloon_A, false).GetConfig().Id.ToString());
    }

    public void OnClose()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideBalloomPromptAddFive(this);
        EventManager.ExecuteEvent(CLOSE_EVENT);
        Tracker.Instance.TrackBalloonKeepPlay("2", Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_Balloon_A, false).GetConfig().Id.ToString());
    }

    public override bool CanEscape()
    {
        // Escape only closes when the base class allows it, and then it counts as a close rather
        // than keep playing.
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }
}
