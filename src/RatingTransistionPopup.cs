/// <summary>
/// Shown after the player says they do not like the game: asks whether they want to tell what to
/// make better, which opens the feedback box.
/// </summary>
public class RatingTransistionPopup : PopupPanel
{
    public void OnFeedback()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideRatingTransistionPopup(this);
        PopupPanelManager.Current.ShowRatingGameFeedbackBox();
    }

    public void OnClose()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        Tracker.Instance.TrackEvaluation(2);
        PopupPanelManager.Current.HideRatingTransistionPopup(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }
}
