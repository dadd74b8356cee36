/*
 * Team selection popup for the toy car event. The player taps one of five cars, which ticks that
 * car and enables the join button. Join stores the chosen car on the user model, raises the
 * period-changed event and opens the start race popup. The panel closes if the event is missing or
 * over when shown, or when the activity-close event names this event. Each close path unregisters
 * that listener before hiding.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class ToyCarRacingActivitySelectTeamUI : PopupPanel
{
	public GameObject[] ticks;
	public HighLightButtonBak joinBtn;
	
	/// <summary>
	/// Zero until a car is tapped; the car buttons only pass 1 to 5.
	/// </summary>
	private int _selectedCarId;
	private ToyCarRacingActivityUserModel _userModel;
	
	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		
		_userModel = Singleton<ActivityManager>.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent);
		if (_userModel == null || _userModel.timeLeft <= 0)
		{
			ClosePanel();
			return;
		}

		// The "0" tracking call records the panel being shown, along with the current car and how
		// many selections were made.
		Tracker.Instance.TrackToyCarSelectCar("0", _userModel.carId.ToString(), _userModel.teamSelectCount.ToString(), 
		    Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent).GetConfig().Id.ToString());

		EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
	}

	private void OnActivityClosed(ActivityType activityType)
	{
		if (activityType == ActivityType.ToyCarEvent)
		{
			ClosePanel();
		}
	}
	
	public void OnJoinBtnClicked()
	{
		// The panel is closed before the model is updated. The start race popup opens even if no
		// car was chosen.
		ClosePanel();
		ToyCarRacingActivityUserModel toyCarRacingActivityUserModel =Singleton<ActivityManager>.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent);
		if (_selectedCarId > 0) {
			// Selecting a car sets period 1 and the car id before the event fires, so listeners
			// see the new values.
			toyCarRacingActivityUserModel.period= 1;
		    toyCarRacingActivityUserModel.carId = _selectedCarId;
			EventManager.ExecuteEvent("ToyCarRacingActivityController.EVT_PERIOD_CHANGED");

		    Tracker.Instance.TrackToyCarSelectCar("1", _userModel.carId.ToString(), _userModel.teamSelectCount.ToString(), 
		        Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent).GetConfig().Id.ToString());
		}
		PopupPanelManager.Current.ShowToyCarRacingActivityStartRaceUI();
	}
	
	public void OnCar1Selected()
	{
		OnCarSelected(1);
	}
	
	public void OnCar2Selected()
	{
		OnCarSelected(2);
	}
	
	public void OnCar3Selected()
	{
		OnCarSelected(3);
	}
	
	public void OnCar4Selected()
	{
		OnCarSelected(4);
	}

	public void OnCar5Selected()
	{
		OnCarSelected(5);
	}

	private void OnCarSelected(int id)
	{
		_selectedCarId = id;
		for (int i=0; i<ticks.Length; i++)
		{
			// Only tick index id-1 stays active; with id 3, only ticks[2] is shown.
			ticks[i].SetActive(i == id - 1);
		}
		
		joinBtn.interactable = id > 0;
		// Counts every tap, including tapping the same car again.
		_userModel.teamSelectCount++;
	}
	
	public void ClosePanel()
	{
		if (!IsHiding())
		{
			// Unregisters inside the IsHiding guard, so it happens once per close.
			EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
			PopupPanelManager.Current.HideToyCarRacingActivitySelectTeamUI(this);
		}
	}

	public override bool CanEscape()
	{
		// Unlike the intro popup, escape does not close this panel; it only reports whether the
		// base class allows escaping.
		if (!base.CanEscape())
			return false;

		return true;
	}
}
