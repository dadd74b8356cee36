/*
 * Runs an ice cream truck daily event. Each won level that qualifies adds one food, up to 30.
 * Reaching 2, 5, 9, 15, 18, 23 and 30 grants milestone rewards, and the truck on the map shows
 * more customers as the count grows. AddFood raises a refresh flag that UpdateMapItemsStatus
 * consumes when it spawns, shows or destroys the truck. That method may in turn raise a
 * camera-move flag, which CheckBlockMapSceneAutoShow consumes while choosing, by priority, among
 * the start, mid and close cutscenes and the camera move. DelayOption sends a local mail based on
 * the data of the last closed run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;


public class FoodTruckActivityController : ActivityController
{
	/// <summary>
	/// MID_FOOD_COUNT is both a reward milestone and the threshold for the mid cutscene;
	/// MAX_FOOD_COUNT caps food and marks the event completed.
	/// </summary>
	public const int MID_FOOD_COUNT = 15;
	public const int MAX_FOOD_COUNT = 30;

	public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/DailyEventFoodTruck/MapUIFoodTruckBox.prefab";
	public const string ICON_IMG = "Assets/Art/AbResources/DailyEventFoodTruck/FoodTruckIcon.png";
	public const string LV_BTN_IMG = "Assets/Art/AbResources/DailyEventFoodTruck/FoodTruckLevelIcon.png";
	public const string SOUND_ICE_CREAN_DROP = "Assets/Art/AbResources/DailyEventFoodTruck/Ice_Cream_Drop_SFX.wav";
	public const string SOUND_ICE_REWARD_FLY_IN = "Assets/Art/AbResources/DailyEventFoodTruck/Reward_Fly_In.wav";
	
	/// <summary>
	/// currAwards holds the last granted list until the next map show or init. The delay infos are
	/// registered with a float.MaxValue duration, so they stay until ClearDelayInfos removes them.
	/// </summary>
	public List<SystemAwardItem> currAwards = null;
	public PropertyViewDelayInfo<int> currGoldDelayInfo = null;
	public PropertyViewDelayInfo<EnergyStruct> currEnergyDelayInfo = null;
	
	private FoodTruckActivityUserModel _userModel = new FoodTruckActivityUserModel();
	/// <summary>
	/// _shouldRefreshCustomers is set by AddFood and cleared by UpdateMapItemsStatus;
	/// _shouldMoveCamera is set there and cleared by CheckBlockMapSceneAutoShow.
	/// </summary>
	private bool _shouldRefreshCustomers = false;
	private bool _shouldMoveCamera = false;
	
	public override ActivityType GetActivityType()
	{
		return ActivityType.DailyEvent_FoodTruck_B;
	}
	
	public override string GetActivityName()
	{
		return "冰淇淋卡车活动";
	}

	public override string[] GetDownloadResNames()
	{
		return new string[]{"dailyeventfoodtruck.ab", "c101.ab"};
	}
	
	public override bool ContainsMapEntry()
	{
		return true;
	}
	
	public override bool ContainsLvBtnDeco()
	{
		return true;
	}
	
	public override ActivityUserModel GetUserModel()
	{
		return _userModel;
	}
	
	public override ActivityEntry GetEntry()
	{
		return FoodTruckActivityEntry.Instance;
	}
	
	public override ActivityMapPlayBtnDeco GetMapPlayBtnDeco()
	{
		return FoodTruckActivityLvBtnDeco.Instance;
	}

	protected override bool GetIsMapItemsReady()
	{
		return IcecreamCar.instance != null;
	}
	
	protected override void OnInited()
	{
		currAwards = null;
		if (currGoldDelayInfo != null || currEnergyDelayInfo != null)
		{
			ClearDelayInfos();
		}
		_shouldRefreshCustomers = false;
		_shouldMoveCamera = false;
	}
	
	protected override void OnUserModelDeserialized()
	{
		// Period 0 means before the mid cutscene, and CheckMidCutscenePlay sets 1; a save loaded
		// with period 1 and more than 15 food moves to 2, e.g. period 1 with 16 food becomes 2.
		if (_userModel.period == 1 && _userModel.foodCount > MID_FOOD_COUNT)
		{
			_userModel.period = 2;
		}
	}
	
	public override void OnUserLogin(bool launch)
	{
		
	}
	
	protected override void OnReadyToShowMapScene(MapType mapType)
	{
		currAwards = null;
		ClearDelayInfos();
	}
	
	protected override void OnMapSceneShown(MapType mapType)
	{
	}
	
	protected override void OnPreStarted()
	{
	}
	
	protected override void OnStarted()
	{
	}
	
	protected override void UpdateMapItemsStatus(HopEnvStatus status)
	{
		// Outside the main map scene, or while visiting, the truck is only hidden, not destroyed.
		if (!Singleton<GameManager>.Instance.IsMainMapScene() || status == HopEnvStatus.Visit)
		{
			if (IcecreamCar.instance != null)
			{
				IcecreamCar.instance.gameObject.SetActive(false);
			}
			return;
		}
		
		// Between start and close, until the close cutscene has finished, the truck should exist;
		// it is spawned only when none exists and the scene is not the activity map, with path and
		// name formats filled in from the current map.
		if (ActivityManager.IsStarted2Closed(GetPeriod()) && !_userModel.isCloseCutsceneFinished)
		{
			if (IcecreamCar.instance == null && !Singleton<GameManager>.Instance.IsActivityMap())
			{
				var itemPath = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemPath(ActivityType.DailyEvent_FoodTruck_B), Singleton<GameManager>.Instance.User.CurrentMap.ToString());
				var itemName = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemName(ActivityType.DailyEvent_FoodTruck_B), Singleton<GameManager>.Instance.User.CurrentMap.ToString());
				var prefab = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(itemPath);
				if (prefab != null)
				{
					var cloneObj = GameObject.Instantiate(prefab);
					cloneObj.name = itemName;

					// Clicking the spawned truck goes to OnFoodTruckClicked.
					EventTriggerListener.Get(cloneObj).onClick += OnFoodTruckClicked;
				}
			}

			if (IcecreamCar.instance != null)
			{
				// The truck stays hidden until the opening cutscene has been triggered.
				IcecreamCar.instance.gameObject.SetActive(_userModel.isOpenCutsceneTriggered);

				if (_shouldRefreshCustomers)
				{
					// Customer tiers are 1–2 food → 1, 3–5 → 2, 6–8 → 3, 9–11 → 4 and 12 or more →
					// 5; with 0 food nothing is refreshed. For example, 7 food gives tier 3.
					if (_userModel.foodCount >= 1 && _userModel.foodCount <= 2)
					{
						IcecreamCar.instance.RefreshCustomer(1);
					}
					else if (_userModel.foodCount >= 3 && _userModel.foodCount <= 5)
					{
						IcecreamCar.instance.RefreshCustomer(2);
					}
					else if (_userModel.foodCount >= 6 && _userModel.foodCount <= 8)
					{
						IcecreamCar.instance.RefreshCustomer(3);
					}
					else if (_userModel.foodCount >= 9 && _userModel.foodCount <= 11)
					{
						IcecreamCar.instance.RefreshCustomer(4);
					}
					else if (_userModel.foodCount >= 12)
					{
						IcecreamCar.instance.RefreshCustomer(5);
					}
					_shouldRefreshCustomers = false;
					
					// The camera moves only when the count sits exactly on a tier's lower bound,
					// on the House map during Started; e.g. reaching 6 queues a move for the next
					// auto-show check.
					if (_userModel.foodCount == 1 ||
					    _userModel.foodCount == 3 ||
					    _userModel.foodCount == 6 ||
					    _userModel.foodCount == 9 ||
					    _userModel.foodCount == 12)
					{
						if (Singleton<GameManager>.Instance.User.CurrentMap == MapType.House && GetPeriod() == ActivityPeriod.Started)
						{
							_shouldMoveCamera = true;
						}
					}
				}
			}
		}
		else if (IcecreamCar.instance != null)
		{
			// Outside that window the customers are reset to 0 and the truck is destroyed
			// immediately.
			IcecreamCar.instance.RefreshCustomer(0);
			UnityEngine.Object.DestroyImmediate(IcecreamCar.instance.gameObject);
		}
		

	}
	
	private void ClearDelayInfos()
	{
		// Without a current UserInfo nothing is removed and both fields keep their values.
		if (UserInfo.Current != null)
		{
			if (currGoldDelayInfo != null)
			{
				UserInfo.Current.goldPropertyView.RemoveDelayInfo(currGoldDelayInfo);
				currGoldDelayInfo = null;
			}
			if (currEnergyDelayInfo != null)
			{
				UserInfo.Current.energyPropertyView.RemoveDelayInfo(currEnergyDelayInfo);
				currEnergyDelayInfo = null;
			}
		}	
	}
	
	public void AddFood()
	{
		// At the cap it returns before raising the refresh flag, so no more food or rewards are
		// added.
		if (_userModel.foodCount == MAX_FOOD_COUNT)
		{
			return;
		}
		
		_shouldRefreshCustomers = true;
		_userModel.AddFood();
		// A milestone pays only when the count after AddFood equals it; the milestones 2, 5, 9,
		// 15, 18, 23 and 30 map to reward indexes 1–7 for the tracker, and the last argument is 0
		// in period 0 and 1 otherwise.
		if (_userModel.foodCount == 2)
		{
			var items = _userModel.GetAwardsConfig(2);
			AddAwards(items);
			Tracker.Instance.TrackGetIceRewards(GetConfig().Id, 1, items, _userModel.period == 0 ? 0 : 1);
		}
		else if (_userModel.foodCount == 5)
		{
			var items = _userModel.GetAwardsConfig(5);
			AddAwards(items);
			Tracker.Instance.TrackGetIceRewards(GetConfig().Id, 2, items, _userModel.period == 0 ? 0 : 1);
		}
		else if (_userModel.foodCount == 9)
		{
			var items = _userModel.GetAwardsConfig(9);
			AddAwards(items);
			Tracker.Instance.TrackGetIceRewards(GetConfig().Id, 3, items, _userModel.period == 0 ? 0 : 1);
		}
		else if (_userModel.foodCount == MID_FOOD_COUNT)
		{
			var items = _userModel.GetAwardsConfig(MID_FOOD_COUNT);
			AddAwards(items);
			Tracker.Instance.TrackGetIceRewards(GetConfig().Id, 4, items, _userModel.period == 0 ? 0 : 1);
		}
		else if (_userModel.foodCount == 18)
		{
			var items = _userModel.GetAwardsConfig(18);
			AddAwards(items);
			Tracker.Instance.TrackGetIceRewards(GetConfig().Id, 5, items, _userModel.period == 0 ? 0 : 1);
		}
		else if (_userModel.foodCount == 23)
		{
			var items = _userModel.GetAwardsConfig(23);
			AddAwards(items);
			Tracker.Instance.TrackGetIceRewards(GetConfig().Id, 6, items, _userModel.period == 0 ? 0 : 1);
		}
		else if (_userModel.foodCount == MAX_FOOD_COUNT)
		{
			var items = _userModel.GetAwardsConfig(MAX_FOOD_COUNT);
			AddAwards(items);
			Tracker.Instance.TrackGetIceRewards(GetConfig().Id, 7, items, _userModel.period == 0 ? 0 : 1);
		}
		
		// isCompleted drives GetIsCanClose and the choice between the complete and end close
		// cutscenes.
		if (_userModel.foodCount >= MAX_FOOD_COUNT)
		{
			_userModel.isCompleted = true;
		}
	}
	
	private void AddAwards(List<SystemAwardItem> awards)
	{
		if (awards != null)
		{
			foreach (var systemItem in awards)
			{
				// Energy and diamond items also get a display delay, and only the last item of
				// each type stays in its field; every item is granted either way.
				if (systemItem.type == SysteItemType.UnlimitEnergy)
				{
					currEnergyDelayInfo = UserInfo.Current.energyPropertyView.AddDelayInfo(float.MaxValue, new EnergyStruct(0, systemItem.num), true);
				}
				else if (systemItem.type == SysteItemType.Diamond)
				{
					currGoldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, systemItem.num, true);
				}
				
				Singleton<GameManager>.Instance.User.GetAward(systemItem, TrackGotSource.FoodTruckActivity);
			}
		}
		
		// The list is stored even when null, replacing the previous one.
		currAwards = awards;
	}

	protected override string GetStartCutscenePath(MapType mapType)
	{
		switch(mapType)
		{
		case MapType.House:
			return IcecreamConfig.Instance.staticItem.beginCutscenePath_House;
		case MapType.Island:
			return IcecreamConfig.Instance.staticItem.beginCutscenePath_Island;
		case MapType.Downtown:
			return IcecreamConfig.Instance.staticItem.beginCutscenePath_Downtown;
		}
		return null;
	}

	protected override string GetCloseCutscenePath(MapType mapType)
	{
		switch(mapType)
		{
		case MapType.House:
			// The completed variant is chosen when isCompleted is set, the end variant otherwise;
			// maps other than these three get null.
			return _userModel.isCompleted ? IcecreamConfig.Instance.staticItem.completeCutscenePath_House : IcecreamConfig.Instance.staticItem.endCutscenePath_House;
		case MapType.Island:
			return _userModel.isCompleted ? IcecreamConfig.Instance.staticItem.completeCutscenePath_Island : IcecreamConfig.Instance.staticItem.endCutscenePath_Island;
		case MapType.Downtown:
			return _userModel.isCompleted ? IcecreamConfig.Instance.staticItem.completeCutscenePath_Downtown : IcecreamConfig.Instance.staticItem.endCutscenePath_Downtown;
		}
		return null;
	}
	
	private string GetMidCutsceneName()
	{
		if (Singleton<GameManager>.Instance.User.CurrentMap == MapType.House)
		{
			return IcecreamConfig.Instance.staticItem.midCutscenePath_House;
		}
		else if (Singleton<GameManager>.Instance.User.CurrentMap == MapType.Island)
		{
			return IcecreamConfig.Instance.staticItem.midCutscenePath_Island;
		}
		else if (Singleton<GameManager>.Instance.User.CurrentMap == MapType.Downtown)
		{
			return IcecreamConfig.Instance.staticItem.midCutscenePath_Downtown;
		}
		return null;
	}
	
	protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
	{
		// The finished cutscene is identified by comparing its path with what each getter returns
		// for the current map; after the start cutscene the main UI opens only during Started.
		if (cutscenePath == GetStartCutscenePath(Singleton<GameManager>.Instance.User.CurrentMap))
		{
			if (GetPeriod() == ActivityPeriod.Started)
			{
				PopupPanelManager.Current.ShowFoodTruckActivityMainUI(true);
			}
		}
		else if(cutscenePath == GetCloseCutscenePath(Singleton<GameManager>.Instance.User.CurrentMap))
		{
			//activity clossed cutscene, do nothing
		}
		else if (cutscenePath == GetMidCutsceneName())
		{
			// After the mid cutscene the UI reopens only while time remains, with truck customers
			// restored first.
			if (_userModel.timeLeft > 0)
			{
				if (IcecreamCar.instance != null)
					IcecreamCar.instance.RecoverCheckCustom();
				
				PopupPanelManager.Current.ShowFoodTruckActivityMainUI(true);
			}
		}
	}

	private bool CheckMidCutscenePlay()
	{
		// Period is set to 1 right after queuing the cutscene, so it plays once per run.
		if (_userModel.period == 0 && _userModel.foodCount >= MID_FOOD_COUNT && Singleton<GameManager>.Instance.IsActiveMainMapScene() && IcecreamCar.instance != null && GetPeriod() == ActivityPeriod.Started && GetStatus() == ActivityStatus.Normal)
		{
			PlayCutscene(GetMidCutsceneName(), CutsceneStartType.Event);
			_userModel.period = 1;
			return true;
		}
		return false;
	}
	
	public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
	{
	}
	
	public override bool CheckBlockMapSceneAutoShow(MapType mapType)
	{
		// The checks run in priority order (start, mid, close, camera move), and the first match
		// returns true, so the later ones wait for a later call.
		if (CheckPlayStartCutscene() != null)
		{
			Tracker.Instance.TrackOpenIceTruck(GetConfig().Id);
			return true;
		}
		
		if (CheckMidCutscenePlay())
		{
			return true;
		}
		
		if (CheckPlayCloseCutscene() != null)
		{
			IcecreamCar.instance.RefreshCustomer(0);
			
			return true;
		}
		
		if (mapType == MapType.House && _shouldMoveCamera)
		{
			// The camera move plays only on House, and the flag is cleared so it plays once per
			// milestone.
			PlayCutscene(IcecreamConfig.Instance.staticItem.cameraMoveCutscene, CutsceneStartType.OtherNoBlock);
			_shouldMoveCamera = false;
			return true;
		}
		
		return false;
	}
	
	private void LoadHouseMap()
	{
		LoadingTips.Instance.Show(true, GotoHouseMap, LoadingAnimBase.LoadingAnimType.MapSwitchAnim);
	}
	
	private void GotoHouseMap()
	{
		HopEnvController.Current.ChangeMap(MapType.House.ToString());
	}

	public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
	{
        // In cheat mode, other level types count as well.
        if (Singleton<GameManager>.Instance.IsCheat)
        {
            return levelStatus != null && (levelStatus.IsMainOrBonusLevel() || levelStatus.IsOtherLevel());
        }
		return levelStatus != null && levelStatus.IsMainOrBonusLevel();
	}
	
	public override void OnEnteredLevelScene(LevelStatus levelStatus)
	{
	}
	
	protected override void OnLevelStarted(LevelStatus levelStatus)
	{
	}
	
	protected override void OnLevelWined(LevelStatus levelStatus)
	{
		// One food is added per qualifying win.
		if (IsCanGetAwardsInLevel(levelStatus))
		{
			AddFood();
		}
	}
	
	public override void OnLevelCompleted(LevelStatus levelStatus)
	{

	}
	
	public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
	{
	}
	
	private void OnFoodTruckClicked(GameObject go)
	{
		if (GetPeriod() == ActivityPeriod.Started)
		{
			// Clicks work only during Started and when the truck reports itself clickable; the UI
			// opens with false here, while it opens with true after cutscenes.
			if (IcecreamCar.instance != null && IcecreamCar.instance.IsCanClick())
			{
				PopupPanelManager.Current.ShowFoodTruckActivityMainUI(false);
			}
		}
	}
	
	protected override bool GetIsCanClose()
	{
		// The event may close once food is complete or time has run out.
		return _userModel.isCompleted || _userModel.timeLeft <= 0;
	}
	
	protected override void OnClosed(bool byServer)
	{
		_shouldRefreshCustomers = false;
	}
	
	protected override void OnKilled()
	{
		_shouldRefreshCustomers = false;
	}
	
	protected override bool IsEverythingFinished()
	{
		// The event counts as finished only after its close cutscene has finished.
		return _userModel.isCloseCutsceneFinished;
	}

	public static void DelayOption()
	{
		// pair[0] is the closed config and pair[1] the closed user data; the mail is added once,
		// when a local day has passed since lastRefreshTime, and the sent flag is written into
		// that user data.
		var pair = Singleton<ActivityManager>.Instance.GetLastCloseConfigAndUserData(ActivityType.DailyEvent_FoodTruck_B);
		if (pair != null)
		{
			var cfgJson = pair[0];
			var userDataJson = pair[1];
			if (!userDataJson.GetBool("hasSentMail", false))
			{
				var lastRefreshTime = userDataJson.GetLong("lastRefreshTime");
				if (TimeManager.IsCrossDayLocal(lastRefreshTime, false))
				{
					MailManager.current.AddLocalMail("Localmail_FoodTruck");
					userDataJson.Set("hasSentMail", true);
				}
			}
			var controller = Singleton<ActivityManager>.Instance.GetController<FoodTruckActivityController>(ActivityType.DailyEvent_FoodTruck_B);
			// The live user model is updated only when the mail was sent and the running config is
			// the same activity instance as the closed data.
			if (controller != null
			    && userDataJson.GetBool("hasSentMail", false)
			    && controller.GetConfig().Id == cfgJson.GetInt("activityID"))
			{
				controller.GetUserModel().hasSentMail = true;
			}
		}
	}
}
