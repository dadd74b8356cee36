/*
 * Shows the player's chosen toy car before a race and leads into the level start box. On show, it
 * sets the car's localized name, reveals that car's name container and spawns that car's Spine
 * prefab. It plays the "in" animation once, then switches to a looping "still". Start records
 * tracking, closes the panel, marks the tutorial done and opens the start box for the current map
 * level. The panel closes itself if the event is missing, over or reported closed.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class ToyCarRacingActivityStartRaceUI : PopupPanel
{
	public Transform carContainer;
	public Text [] carNames;
	public GameObject[] carNameContainers;

	private SkeletonGraphic _carSpine;
	
	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		
		ToyCarRacingActivityUserModel userModel = Singleton<ActivityManager>.Instance.GetUserModel<ToyCarRacingActivityUserModel>(ActivityType.ToyCarEvent);
		if (userModel == null || userModel.timeLeft <= 0)
		{
			ClosePanel();
			return;
		}
		
		foreach (Text text in carNames)
		{
			// Every name label gets the same text, keyed by car id. For example, car 2 uses
			// "DailyEvent_ToyCar_Name_2".
			text.text = LangConfig.Current.GetLangByKey("DailyEvent_ToyCar_Name_" + userModel.carId);
		}

		int namecount = carNameContainers.Length;
		for(int i = 0;i < namecount;i ++)
		{
			// Only container carId-1 is active.
			carNameContainers[i].SetActive(i == userModel.carId - 1);
		}
		
		// The prefab path is chosen by car id. For example, car 2 loads ToyCar_Spine2.prefab.
		_carSpine = UnityEngine.Object.Instantiate<SkeletonGraphic>(Singleton<AssetBundleManager>.Instance.LoadAsset<SkeletonGraphic>(string.Format("Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCar_Spine{0}.prefab", userModel.carId.ToString())));
		_carSpine.transform.SetParent(carContainer);
		// SetParent keeps world position by default, so the local transform is reset to sit
		// exactly at the container's origin.
		_carSpine.transform.localPosition = Vector3.zero;
		_carSpine.transform.localScale = Vector3.one;
		_carSpine.transform.localEulerAngles = Vector3.zero;
		
		_carSpine.AnimationState.SetAnimation(0, "in", false);
		// The Complete handler swaps to the looping "still" animation once "in" finishes.
		_carSpine.AnimationState.Complete += OnCarInComplete;

		Tracker.Instance.TrackToyCarJoinSuccess("0", Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent).GetConfig().Id.ToString());
		EventManager.RegisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
	}

	private void OnActivityClosed(ActivityType activityType)
	{
		if (activityType == ActivityType.ToyCarEvent)
		{
			ClosePanel();
		}
	}

	void OnCarInComplete(Spine.TrackEntry trackEntry)
	{
		_carSpine.AnimationState.SetAnimation(0, "still", true);
	}
	
	public void OnStartBtnClicked()
	{
		Tracker.Instance.TrackToyCarJoinSuccess("1", Singleton<ActivityManager>.Instance.GetController(ActivityType.ToyCarEvent).GetConfig().Id.ToString());
		ClosePanel();
		Singleton<TutorManager>.Instance.TutoDone();
		SoundManager.Instance.MapLevelButtonOn();
		PopupPanelManager.Current.ShowStartBox(MapUINormal.GetPlayLevelID(), PopupPanelWayType.Normal, ShowStartBoxReason.fromToyCarRacingActivity);
	}
	
	public void ClosePanel()
	{
		if (!IsHiding())
		{
			// Unregisters the activity-close listener once, inside the IsHiding guard, before
			// hiding.
			EventManager.UnregisterEvent<ActivityType>("ActivityManager.EVT_ACTIVITY_CLOSE", OnActivityClosed);
			PopupPanelManager.Current.HideToyCarRacingActivityStartRaceUI(this);
		}
	}

    public override bool CanEscape()
	{
		if (!base.CanEscape())
			return false;

		return true;
    }
}
