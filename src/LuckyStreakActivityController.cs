/*
 * Tracks a player's run of consecutive won levels and pays a reward tier based on it, while
 * managing a map carriage object and the activity's start and close cutscenes. When a level
 * starts, the stored streak is moved into `_streakCountBeforeLevel` and zeroed. Only a win
 * restores it as the saved value plus one, so leaving or losing a level ends the streak. The same
 * saved value lets `GetAwards(true)` show the pre-level tier during play, and lets the map entry
 * animate when the streak has grown. The carriage is created, shown or destroyed on each
 * `UpdateMapItemsStatus` call, depending on the period and the cutscene flags.
 */
using System.Collections.Generic;
using System;
using QuabeRex;
using UnityEngine;

public class LuckyStreakActivityController : ActivityController
{
	/// <summary>
	/// Highest reward tier; longer streaks keep counting but are paid at this tier.
	/// </summary>
	public const int MAX_STREAK_COUNT = 6;

	public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/MapUILuckyStreak.prefab";
	public const string LEVEL_START_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreak_StartBox.prefab";
	public const string ICON_PREFAB = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreakMapIcon.prefab";
	public const string LV_BTN_IMG = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreak_LevelIcon.png";
	public const string ADD_FIVE_PREFAB = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreak_QuitComfirm.prefab";
	public const string GRADE_ICON_TEMPLETE = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreak_GradeIcon{0}.png";

	private LuckyStreakActivityUserModel _userModel = new LuckyStreakActivityUserModel();
	/// <summary>
	/// Streak value saved at the start of the current level; -1 means no level has started since
	/// init, which also keeps the map-entry update check false.
	/// </summary>
	private int _streakCountBeforeLevel = -1;
	
	
	public override ActivityType GetActivityType()
	{
		return ActivityType.DailyEvent_LuckyStreak;
	}
	
	public override string GetActivityName()
	{
		return "幸运连胜活动";
	}
	
	public override string[] GetDownloadResNames()
	{
		return new string[] { "dailyeventluckystreak.ab", "c103.ab" };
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
		return LuckyStreakActivityEntry.Instance;
	}

	public override ActivityMapPlayBtnDeco GetMapPlayBtnDeco()
	{
		return LuckyStreakActivityLvBtnDeco.Instance;
	}

	public override bool GetIsCanShowLvBtnDeco ()
	{
		// The level-button decoration is shown only while the player has an active streak of at
		// least one.
		return base.GetIsCanShowLvBtnDeco () && _userModel != null && _userModel.streakCount > 0;
	}

	protected override bool GetIsMapItemsReady ()
	{
		return LuckyStreakCarriage.instance != null;
	}

	protected override void OnInited()
	{
		_streakCountBeforeLevel = -1;
	}

	protected override void OnUserModelDeserialized()
	{
	}

	public override void OnUserLogin(bool launch)
	{
	}

	protected override void OnReadyToShowMapScene(MapType mapType)
	{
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

	protected override void UpdateMapItemsStatus (HopEnvStatus status)
	{
		// Outside the main map, or while visiting, an existing carriage is only hidden, not
		// destroyed.
		if (!GameManager.Instance.IsMainMapScene () || status == HopEnvStatus.Visit)
		{
			if(LuckyStreakCarriage.instance != null)
			{
				LuckyStreakCarriage.instance.gameObject.SetActive(false);
			}
			
			return;
		}
		
		// While the period is in the started-to-closed span and the close cutscene hasn't
		// finished, the carriage must exist; otherwise any carriage is destroyed.
		if (ActivityManager.IsStarted2Closed(GetPeriod()) && !_userModel.isCloseCutsceneFinished)
		{	
			if(LuckyStreakCarriage.instance == null && !GameManager.Instance.IsActivityMap())
			{
				// Both the path and object name templates are filled with the current map type's
				// name, so each map loads its own carriage prefab.
				string mapItemPath = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemPath(ActivityType.DailyEvent_LuckyStreak), GameManager.Instance.User.CurrentMap.ToString());
				string mapItemName = string.Format (ActivityCommonConfig.Instance.GetActivityMapItemName (ActivityType.DailyEvent_LuckyStreak), GameManager.Instance.User.CurrentMap.ToString());
				GameObject prefab = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(mapItemPath, null);
				
				if(prefab != null)
				{
					GameObject go = GameObject.Instantiate(prefab);
					go.name = mapItemName;
					
					// Clicks on the spawned carriage open the main panel through
					// `OnMapCarClicked`.
					EventTriggerListener.Get(go).onClick += OnMapCarClicked;
				}
			}
			
			if(LuckyStreakCarriage.instance != null)
			{
				// The carriage stays hidden until the opening cutscene has been triggered.
				LuckyStreakCarriage.instance.gameObject.SetActive(_userModel.isOpenCutsceneTriggered);
			}
		}
		else
		{
			if(LuckyStreakCarriage.instance != null)
			{
				GameObject.DestroyImmediate(LuckyStreakCarriage.instance.gameObject);
			}
		}
	}

	protected override string GetStartCutscenePath (MapType mapType)
	{
		// Each map type has its own configured cutscene; any other map type returns null, meaning
		// no cutscene.
		if (mapType == MapType.House)
			return LuckyStreakConfig.Instance.staticItem.beginCutscene_House;
		else if (mapType == MapType.Island)
			return LuckyStreakConfig.Instance.staticItem.beginCutscene_Island;
		else if (mapType == MapType.Downtown)
			return LuckyStreakConfig.Instance.staticItem.beginCutscene_Downtown;
		else
			return null;
	}

	protected override string GetCloseCutscenePath (MapType mapType)
	{
		if (mapType == MapType.House)
			return LuckyStreakConfig.Instance.staticItem.endCutscene_House;
		else if (mapType == MapType.Island)
			return LuckyStreakConfig.Instance.staticItem.endCutscene_Island;
		else if (mapType == MapType.Downtown)
			return LuckyStreakConfig.Instance.staticItem.endCutscene_Downtown;
		else
			return null;
	}

	protected override void OnCutsceneCompleted (string cutscenePath, string cutsceneName)
	{
		// Identifies the finished cutscene by comparing its path with the current map's start
		// cutscene path.
		if (cutscenePath == GetStartCutscenePath(GameManager.Instance.User.CurrentMap))
		{
			if(LuckyStreakCarriage.instance != null)
			{
				LuckyStreakCarriage.instance.PlayStillAnim();
			}

			// The main panel opens automatically only if the activity is still running; source "0"
			// marks this automatic opening in tracking.
			if(GetPeriod() == ActivityPeriod.Started)
			{
                PopupPanelManager.Current.ShowLuckyStreakActivityMainUI("0");
                Tracker.Instance.TrackLSPanel("0", "0", GetConfig().Id.ToString());
            }
		}
		else if (cutscenePath == GetCloseCutscenePath(GameManager.Instance.User.CurrentMap))
		{
        }
	}

	public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
	{
		if (GameManager.Instance.IsActiveMainMapScene() && LuckyStreakActivityEntry.Instance != null && _userModel != null && GetIsCanShowMapEntry())
		{
			// show start to update the count if complete a streak
			LuckyStreakActivityEntry.Instance.ShowStreakCount (_streakCountBeforeLevel >= 0 && _userModel.streakCount > _streakCountBeforeLevel);
		}
	}
	
	public override bool CheckBlockMapSceneAutoShow(MapType mapType)
	{
		// Returning true blocks other automatic map popups while a start or close cutscene is
		// pending; the open event is tracked only for the start cutscene.
		if (CheckPlayStartCutscene() != null)
		{
			Tracker.Instance.TrackOpenLS(GetConfig().Id.ToString());
			return true;
		}
		else if (CheckPlayCloseCutscene() != null)
		{
			return true;
		}
		
		return false;
	}
	
	public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
	{
		// In cheat mode other level types also count toward the streak; normally only main and
		// bonus levels do.
		if (GameManager.Instance.IsCheat)
			return levelStatus != null && (levelStatus.IsMainOrBonusLevel() || levelStatus.IsOtherLevel());
		else
			return levelStatus != null && levelStatus.IsMainOrBonusLevel();
	}
	
	public override bool IsNeedShowLevelAwardsUI(LevelStatus levelStatus)
	{
		return false;
	}
	
	public override void OnEnteredLevelScene(LevelStatus levelStatus)
	{
	}
	
	protected override void OnLevelStarted(LevelStatus levelStatus)
	{
		if (IsCanGetAwardsInLevel(levelStatus))
		{
			// The streak is zeroed at level start, so it survives only if `OnLevelWined` runs.
			// Example: 3 becomes 0 here and 4 after a win, or stays 0 after a loss.
			_userModel.lastStreakCount = _userModel.streakCount;
			_streakCountBeforeLevel = _userModel.streakCount;
			_userModel.streakCount = 0;
		}
	}

	protected override void OnLevelWined(LevelStatus levelStatus)
	{
		if (IsCanGetAwardsInLevel(levelStatus))
		{
			_userModel.streakCount = _streakCountBeforeLevel + 1;

			// A streak of 1 begins a new round, so `roundCount` counts started streaks.
			if (_userModel.streakCount == 1)
			{
				_userModel.roundCount ++;
			}

			// Awards use the updated streak: winning from 3 pays tier 4, and winning from 8 pays
			// tier 6.
			GameManager.Instance.User.GetAward(GetAwards(false));
            Tracker.Instance.TrackGotLSRewards(Math.Min(_userModel.streakCount, MAX_STREAK_COUNT).ToString(), GetConfig().Id.ToString(), _userModel.roundCount.ToString(), _userModel.streakCount.ToString());
        }
	}

	public override void OnLevelCompleted(LevelStatus levelStatus)
	{

	}

	public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
	{
	}

	private void OnMapCarClicked(GameObject go)
	{
		// Clicks are ignored unless the activity is running, the map isn't paused and the carriage
		// exists; source "2" marks a carriage click.
		if (GetPeriod() == ActivityPeriod.Started && !MapManager.Current.IsPause() && LuckyStreakCarriage.instance != null)
		{		
			LuckyStreakCarriage.instance.PlayClickAnim(null);
            PopupPanelManager.Current.ShowLuckyStreakActivityMainUI("2");
            Tracker.Instance.TrackLSPanel("0", "2", GetConfig().Id.ToString());
        }
	}

	public List<SystemAwardItem> GetAwards(bool isPlayingLevel)
	{
		int streakCount = GetStreakCount (isPlayingLevel);
		List <SystemAwardItem> items = new List<SystemAwardItem>();
		// A streak of zero or below, including the -1 before any level, maps to tier 0; larger
		// values are capped, so 9 becomes tier 6.
		if (streakCount <= 0)
		{
			items = LuckyStreakConfig.Instance.GetRewardsItemsByStreakCount(0);
		}
		else
		{
			items = LuckyStreakConfig.Instance.GetRewardsItemsByStreakCount(Math.Min(streakCount, MAX_STREAK_COUNT));
		}
		
		return items;
	}

	public int GetStreakCount(bool isPlayingLevel)
	{
		// During a level the live streak is already zeroed, so the saved pre-level value is
		// returned instead.
		if (isPlayingLevel)
		{
			return _streakCountBeforeLevel;
		}
		else
		{
			return _userModel.streakCount;
		}
	}
	
	protected override bool GetIsCanClose()
	{
		// Closing waits for time to run out, and also for the map entry to finish animating when
		// the entry is shown.
		return _userModel.timeLeft <= 0 && (!GetIsCanShowMapEntry() || !GetEntry().isPlayingAnim);
	}
	
	protected override void OnClosed(bool byServer)
	{
	}
	
	protected override void OnKilled()
	{
	}
	
	protected override bool IsEverythingFinished()
	{
		return _userModel.isCloseCutsceneFinished;
	}
	
}
