using UnityEngine.UI;

/// <summary>
/// Lets the player write what to make better; sending reports the text to tracking and thanks the
/// player.
/// </summary>
public class RatingGameFeedbackBox : PopupPanel
{
    public const string SEND_SUCC_KEY = "Rating_Feedback_SendSucc";

    public InputField feedbackInput;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        feedbackInput.text = string.Empty;
    }

    /// <summary>
    /// Nothing is sent while the text is empty.
    /// </summary>
    public void OnSend()
    {
        string feedback = feedbackInput.text.Trim();
        if (IsShowingOrHiding() || feedback.Length == 0)
        {
            return;
        }
        Tracker.Instance.Track("ratingFeedback", feedback);
        PopupPanelManager.Current.HideRatingGameFeedbackBox(this);
        AlertInfo info = new AlertInfo();
        info.content = LangConfig.Current.GetLangByKey(SEND_SUCC_KEY);
        PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_RatingSendSucc, info, AlertType.OK);
    }

    public void OnClose()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideRatingGameFeedbackBox(this);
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
