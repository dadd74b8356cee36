/*
 * Map entry for the SaveMoney activity. It shows an icon that reflects how full the pot is and
 * opens the piggy-bank popup on click. The static Instance is set in Awake and cleared in
 * OnDestroy only if it still points to this entry. UpdateView loads the icon once and shows the
 * entry only if the sprite loaded. Update reloads the sprite when the activity's time left changes
 * and the icon path for the current money state differs from the last one.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class SaveMoneyActivityEntry : ActivityEntry
{
	[SerializeField] private Text _timeLabel;
	[SerializeField] private Image _icon;
	
	/// <summary>
	/// The last entry to awaken. OnDestroy clears it only while this entry still owns it.
	/// </summary>
	public static SaveMoneyActivityEntry Instance{ get; private set; }

	/// <summary>
	/// Path of the sprite currently in _icon. Update compares against it so the same asset is not
	/// loaded again.
	/// </summary>
	private string _lastIconPath = string.Empty;
	private double _lastTimeLeft = -1;

	#region Utilities

	private ActivityController controller
	{
		get
		{
			return Singleton<ActivityManager>.Instance.GetController(ActivityType.DailyEvent_SaveMoney, false);
		}
	}

	private SaveMoneyActivityController activityController
	{
		get
		{
			return Singleton<ActivityManager>.Instance.GetController<SaveMoneyActivityController>(ActivityType.DailyEvent_SaveMoney, false);
		}
	}

	private ActivityPeriod status
	{
		get
		{
			return Singleton<ActivityManager>.Instance.GetActivityPeriod(ActivityType.DailyEvent_SaveMoney);
		}
	}

	private SaveMoneyActivityUserModel activityUserModel
	{
		get
		{
			return (SaveMoneyActivityUserModel)controller.GetUserModel();
		}
	}

	#endregion

	#region implemented abstract members of ActivityEntry

	protected override void Awake() 
	{
		base.Awake();
		Instance = this;
	}

	public override void UpdateView (bool isCanShow)
	{
		if (!isCanShow)
		{
			this.Hide();
			return;
		}

		// When controller is null, neither Show nor Hide runs, so the visibility stays as it was.
		if (controller != null)
		{
			// The sprite is loaded only once here; later money-state changes are handled in
			// Update.
			if(_icon.sprite == null)
			{
				this._lastIconPath = GetMapIconPath();
				_icon.sprite = Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>(this._lastIconPath, null);
			}
			
			// A failed load leaves the sprite null and keeps the entry hidden.
			if (_icon.sprite != null)
			{
				Show ();
			}
			else
			{
				Hide ();
			}
		}
	}

	private string GetMapIconPath()
	{
		// Maps the money state to one of three icons. Any state other than Full or
		// ReceiveMininumButNotFull gets the first icon.
		SaveMoneyState state = activityController.GetSaveMoneyState();
		// Only Full doesn't allow to receive
		if (state == SaveMoneyState.Full)
		{
			// Blue
			return "Assets/Art/AbResources/Activity/DailyEventSaveMoney/SaveMoneyIconStatus3.png";
		}
		else if(state == SaveMoneyState.ReceiveMininumButNotFull)
		{
			// Green
			return "Assets/Art/AbResources/Activity/DailyEventSaveMoney/SaveMoneyIconStatus2.png";
		}
		else
		{
			// Normal
			return "Assets/Art/AbResources/Activity/DailyEventSaveMoney/SaveMoneyIconStatus1.png";
		}
	}

	protected override void Update ()
	{
		base.Update ();

		if (status == ActivityPeriod.Started && activityUserModel != null)
		{
			// A change in time left triggers the icon check, so the path is computed once per
			// change rather than every frame. _lastTimeLeft advances even when the controller
			// status is not Normal.
			if (_lastTimeLeft != activityUserModel.timeLeft)
			{
				// When the activity controller is active
				if (controller != null && controller.GetStatus() == ActivityStatus.Normal)
				{
					// Check whether need upadte icon
	                string currIconPath = GetMapIconPath();
	                if(_lastIconPath != currIconPath)
	                {
	                    _lastIconPath = currIconPath;
						_icon.sprite = Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>(currIconPath, null);
	                }
                }
				_lastTimeLeft = activityUserModel.timeLeft;
			}
		}
	}

	public override void OnClick ()
	{
		base.OnClick ();
		if (controller != null && controller.GetPeriod() == ActivityPeriod.Started)
		{
			// Passing false makes the popup treat this as a manual show.
			PopupPanelManager.Current.ShowSaveMoneyActivityBox(false);
			// Clicking the piggy too
			Tracker.Instance.TrackPiggyBankPanel(0, 1);
		}
	}

	public override ActivityType GetActivityType ()
	{
		return ActivityType.DailyEvent_SaveMoney;
	}

	protected override ActivityUserModel GetUserModel ()
	{
		return activityUserModel;
	}
	
	protected override Text GetTimeLabel()
	{
		return _timeLabel;
	}
	
	#endregion
	
	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
