/*
 * Intro popup for the toy car racing event. It shows the remaining time, and its close and join
 * buttons send a tracking call. The panel closes itself when the event model is missing or its
 * time has run out, both when it starts showing and on every frame. Join hands off to the team
 * selection popup.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class ToyCarRacingActivityIntroUI : PopupPanel
{
	public Text	timeLabel;
	private ActivityUserModel _userModel;
	
	/// <summary>
	/// Starts at -1 so the first Update always writes the label.
	/// </summary>
	private double _lastTimeLeft = -1.0;
	
	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		
		_userModel = Singleton<ActivityManager>.Instance.GetUserModel(ActivityType.ToyCarEvent);
		if (_userModel == null || _userModel.timeLeft <= 0)
		{
            OnCloseBtnClicked();
            return;
		}
	}
	
	void Update()
	{
		if (_userModel == null || _userModel.timeLeft <= 0)
		{
            OnCloseBtnClicked();
            return;
		}
		
		// The label is only reformatted when the model's time changes, not every frame.
		if(timeLabel != null && _userModel != null && _lastTimeLeft != _userModel.timeLeft)
        {
            timeLabel.text = UserInfo.FormatUnlimitedTime((int)_userModel.timeLeft);
            _lastTimeLeft = _userModel.timeLeft;
        }		
	}
	
	public void ClosePanel()
	{		
		PopupPanelManager.Current.HideToyCarRacingActivityIntroUI(this);
	}
	
	public void OnCloseBtnClicked()
	{
		// The IsHiding guard stops repeated calls from Update during the hide animation from
		// tracking and hiding again.
		if (!IsHiding())
		{
			// The first tracking argument comes from the panel's animation data cast to bool. The
			// second is "2" for close here and "1" for join below.
			Tracker.Instance.TrackToyCarPanel((bool)_popupPanelAnimInfo.data ? "0" : "1", "2", Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent).GetConfig().Id.ToString());
			ClosePanel();
		}
	}
	
	public void OnJoinBtnClicked()
	{
		Tracker.Instance.TrackToyCarPanel((bool)_popupPanelAnimInfo.data ? "0" : "1", "1", Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent).GetConfig().Id.ToString());
		ClosePanel();
		PopupPanelManager.Current.ShowToyCarRacingActivitySelectTeamUI();
	}

    public override bool CanEscape()
    {
		if (!base.CanEscape())
			return false;

        // Escape closes the panel whenever the base class allows escaping.
        ClosePanel();
        return true;
    }
}
