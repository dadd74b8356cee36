/*
 * Rating prompt popup. On show it sets the character's one-star still pose and tracks evaluation
 * code 0. Closing tracks code 2. Confirming or liking tracks code 1, hides the box, opens the
 * store and increments the user's rate-status counter. Disliking hides the box and opens the
 * rating transition popup, and makes no tracking call itself.
 */
using UnityEngine;
using QuabeRex;


public class EvaluationBox : PopupPanel {
	public CharacterUISpine cat;

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		cat.UpdateView("C4_UI_Rating_OneStar", "still", false);
		Tracker.Instance.TrackEvaluation(0);
	}

	public override bool CanEscape()
	{
		if (!base.CanEscape())
		{
			return false;
		}
		// Escape counts as a close, so it also tracks code 2 before returning true.
		this.OnClose();
		return true;
	}

	public void OnClose()
	{
		Tracker.Instance.TrackEvaluation(2);
		PopupPanelManager.Current.HideEvaluationBox(this);
	}

	public void OnConfirm()
	{
		Tracker.Instance.TrackEvaluation(1);
		PopupPanelManager.Current.HideEvaluationBox(this);
		this.GoToEvaluationPage();
		Singleton<GameManager>.Instance.User.RateStatus.Times++;
	}

	private void GoToEvaluationPage()
	{
		Singleton<GameManager>.Instance.GotoStore();
	}

	protected override void OnHideEffectDone()
	{
		base.OnHideEffectDone();
	}

	public void Like(){
		Tracker.Instance.TrackEvaluation(1);
		PopupPanelManager.Current.HideEvaluationBox(this);
		this.GoToEvaluationPage();
		Singleton<GameManager>.Instance.User.RateStatus.Times++;
	}

	public void DisLike(){
		PopupPanelManager.Current.HideEvaluationBox (this);
		PopupPanelManager.Current.ShowRatingTransistionPopup ();
	}
}
