/*
 * Intro popup for the HappyCooking activity. It records whether it was opened automatically,
 * passed as a bool in the animation info's data. It tracks show, play and close events with that
 * flag and the activity id. Playing closes the panel and then opens the level start box. A manual
 * close may reopen the main activity UI.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class BakeActivityIntroUI : ActivityPopupPanel
{
    private bool _isAutoShow;
    private bool _needShowLevelStartBox;
    private int _activityID;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        _needShowLevelStartBox = false;
        if (_popupPanelAnimInfo != null && _popupPanelAnimInfo.data != null)
        {
            // data must be a bool here; any other type makes the cast throw.
            _isAutoShow = (bool) _popupPanelAnimInfo.data;
        }

        if (controller != null)
        {
            _activityID = controller.GetConfig().Id;
        }

        Tracker.Instance.TrackCookingPanel(1, _isAutoShow ? 2 : 1, _activityID);
    }

    public void PlayLevel()
    {
        _needShowLevelStartBox = true;
        ClosePanel();
        // ClosePanel clears the flag when the panel is already hiding, so a PlayLevel during the
        // hide animation does not open the start box a second time.
        if (_needShowLevelStartBox)
        {
            Tracker.Instance.TrackCookingPanel(2, _isAutoShow ? 2 : 1, _activityID);

            Singleton<TutorManager>.Instance.TutoDone();
            SoundManager.Instance.MapLevelButtonOn();
            PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal,
                ShowStartBoxReason.fromBakeActivity);

            _needShowLevelStartBox = false;
        }
    }

    protected override void ClosePanel()
    {
        if (!IsHiding())
        {
            base.ClosePanel();
            Tracker.Instance.TrackCookingPanel(3, _isAutoShow ? 2 : 1, _activityID);
            // Reopens the main activity UI only after a plain close of a panel the player opened,
            // and only while the activity has time left.
            if (!_needShowLevelStartBox && !_isAutoShow &&
                Singleton<ActivityManager>.Instance != null &&
                Singleton<ActivityManager>.Instance.GetTimeLeft(ActivityType.HappyCooking) > 0)
            {
                PopupPanelManager.Current.ShowBakeActivityMainUI(true);
            }
        }
        else
        {
            _needShowLevelStartBox = false;
        }
    }

    protected override ActivityType GetActivityType()
    {
        return ActivityType.HappyCooking;
    }

    protected override void OnUpdate()
    {
        // Closes once time runs out; userModel is non-null here because the base Update returns
        // early otherwise.
        if (userModel.timeLeft <= 0)
        {
            ClosePanel();
        }
    }
}
