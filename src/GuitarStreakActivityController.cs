/*
 * Runs a win-streak activity in which qualifying level wins raise a streak, and that streak,
 * capped at MAX_STREAK_COUTN, picks which list of auto-start props is awarded. OnInited builds the
 * award table. OnLevelStarted moves the current streak into lastStreakCount and zeroes it, and
 * OnLevelWined restores it plus one, so a lost or abandoned level leaves the streak at zero. A win
 * also sets _mapItemPlayAnim, which the next CheckNoBlockMapSceneAutoShow turns into one map item
 * animation. On the map, UpdateMapItemsStatus creates, shows or destroys the map item, and
 * CheckBlockMapSceneAutoShow chooses between cutscenes and the main UI popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FullSerializer;
using QuabeRex;
using UnityEngine;

public class GuitarStreakActivityController : ActivityController
{
    public const string MAIN_UI_PREFAB = "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/GuitarStreakMain.prefab";
    public const string MAIN_ADD_FIVE_PREFAB = "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/GuitarStreakGiveUp.prefab";
    public const string ICON_PREFAB = "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/GuitarStreakEntry.prefab";
    public const string LV_BTN_IMG = "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/GuitarStreak_LevelIcon.png";
    public const string LEVEL_START_PROP_GUITAR_PREFAB = "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/LevelStartPropGuitar.prefab";
    public const string SOUND_ICE_CREAN_DROP = "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/Guitar_Event.wav";
    public const string LEVEL_USE_PROP_EFFECT = "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/bomb_jita.prefab";

    /// <summary>
    /// Highest streak with its own award tier. Larger streaks reuse the last tier, and
    /// GetIsCanAutoShowMainUI treats them as out of range.
    /// </summary>
    public const int MAX_STREAK_COUTN = 3;

    /// <summary>
    /// Set by a qualifying win and cleared when a level starts or after the animation plays, so the
    /// map item animates at most once per win.
    /// </summary>
    private bool _mapItemPlayAnim;

    private GuitarStreakActivityUserModel _userModel = new GuitarStreakActivityUserModel();
    /// <summary>
    /// Indexed by streak count: slot 0 is an empty list, and slots 1 to 3 hold the props for that
    /// streak. OnInited fills it.
    /// </summary>
    private List<List<SystemAwardItem>> _awardsConf = new List<List<SystemAwardItem>>();

    public int GetStreakCount(bool isPlayingLevel)
    {
        // During a level, streakCount has already been zeroed by OnLevelStarted, so the value held
        // before the level is read from lastStreakCount instead.
        if (isPlayingLevel)
        {
            return _userModel.lastStreakCount;
        }
        else
        {
            return _userModel.streakCount;
        }
    }

    public List<SystemAwardItem> GetAwardsByStreakCount(bool isPlayingLevel)
    {
        // Returns null until OnInited has filled the table.
        if (_awardsConf == null || _awardsConf.Count <= 0)
        {
            return null;
        }
        // The loop returns the entry at index streackCount, or null when that index is negative or
        // past the table. A streak of 5 clamps to 3 and returns the four-prop list, and a streak
        // of 0 returns the empty list.
        int streackCount = Math.Min(GetStreakCount(isPlayingLevel), MAX_STREAK_COUTN);
        for (int i = 0; i < _awardsConf.Count; ++i)
        {
            if (i == streackCount)
            {
                return _awardsConf[i];
            }
        }
        return null;
    }

    public override bool ContainsMapEntry()
    {
        return true;
    }

    public override bool ContainsLvBtnDeco()
    {
        return true;
    }

    public override string[] GetDownloadResNames()
    {
        return new string[] { "dailyeventguitarstreak.ab", "c107.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.DailyEvent_GuitarStreak;
    }

    public override string GetActivityName()
    {
        return "吉他连胜活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override ActivityEntry GetEntry()
    {
        return GuitarStreakActivityEntry.Instance;
    }

    public override ActivityMapPlayBtnDeco GetMapPlayBtnDeco()
    {
        return GuitarStreakActivityLvBtnDeco.Instance;
    }

    public override bool GetIsCanShowLvBtnDeco()
    {
        // Hides the decoration when the base check fails or the streak is negative.
        if (!base.GetIsCanShowLvBtnDeco() || _userModel == null || _userModel.streakCount < 0)
        {
            return false;
        }

        return true;
    }

    protected override bool GetIsMapItemsReady()
    {
        return GuitarStreakActivityMapItem.Instance != null;
    }

    protected override string GetStartCutscenePath(MapType mapType)
    {
        // Only the House map has start and close cutscenes. Island and Downtown get null and are
        // handled by setting the cutscene flags directly in OnStarted and OnClosed.
        if (mapType == MapType.House)
        {
            return GuitarStreakConfig.Instance.staticItem.beginCutscene_House;
        }
        return null;
    }

    protected override string GetCloseCutscenePath(MapType mapType)
    {
        if (mapType == MapType.House)
        {
            return GuitarStreakConfig.Instance.staticItem.endCutscene_House;
        }
        return null;
    }

    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        // Cheat mode also accepts levels for which IsOtherLevel is true. Otherwise only main or
        // bonus levels count, and a null status never does.
        if (QuabeRex.Singleton<GameManager>.Instance.IsCheat)
        {
            return levelStatus != null && (levelStatus.IsMainOrBonusLevel() || levelStatus.IsOtherLevel());
        }

        return levelStatus != null && levelStatus.IsMainOrBonusLevel();
    }

    public override bool IsNeedShowLevelAwardsUI(LevelStatus levelStatus)
    {
        return false;
    }

    protected override void OnInited()
    {
        // Clearing first keeps the table at four entries if initialisation runs more than once.
        _awardsConf.Clear();
        _awardsConf.Add(new List<SystemAwardItem>());
        List<SystemAwardItem> newRound = new List<SystemAwardItem>();
        newRound.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Square, 1));
        _awardsConf.Add(newRound);
        List<SystemAwardItem> winStreak2 = new List<SystemAwardItem>();
        winStreak2.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Square, 1));
        winStreak2.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.ColorBomb, 1));
        _awardsConf.Add(winStreak2);
        List<SystemAwardItem> winStreak3 = new List<SystemAwardItem>();
        winStreak3.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Square, 1));
        winStreak3.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.ColorBomb, 1));
        winStreak3.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Line_H, 1));
        winStreak3.Add(new SystemAwardItem(SysteItemType.AutoStartProp, AutoStartPropType.Line_V, 1));
        _awardsConf.Add(winStreak3);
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
        // Island and Downtown have no start cutscene, so the open cutscene is marked done
        // immediately and the characters and resident elements are refreshed for the new state.
        if(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap == MapType.Island
            || QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap == MapType.Downtown)
        {
            _userModel.isOpenCutsceneTriggered = true;
            _userModel.isOpenCutsceneFinished = true;

            CheckUnlockCharacters();
            RefreshResidentElements();
        }

        Tracker.Instance.TrackOpenMS(GetConfig().Id.ToString());
    }

    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {
        // Outside the main map scene, or while visiting, the map item is only hidden; it is
        // neither created nor destroyed.
        if (!QuabeRex.Singleton<GameManager>.Instance.IsMainMapScene() || status == HopEnvStatus.Visit)
        {
            if (GuitarStreakActivityMapItem.Instance != null)
            {
                GuitarStreakActivityMapItem.Instance.gameObject.SetActive(false);
            }
            return;
        }

        // From start until close, and until the close cutscene finishes, the item should exist.
        // Otherwise it is destroyed.
        if (ActivityManager.IsStarted2Closed(GetPeriod()) && !_userModel.isCloseCutsceneFinished)
        {
            // Creates the item only when none exists and the current scene is not an activity map.
            // The asset path and object name come from format strings filled with the current map
            // name.
            if (GuitarStreakActivityMapItem.Instance == null && !QuabeRex.Singleton<GameManager>.Instance.IsActivityMap())
            {
                string itemPath = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemPath(ActivityType.DailyEvent_GuitarStreak), QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap.ToString());
                string itemName = string.Format(ActivityCommonConfig.Instance.GetActivityMapItemName(ActivityType.DailyEvent_GuitarStreak), QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap.ToString());
                GameObject prefab = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(itemPath);
                if (prefab != null)
                {
                    GameObject mapItem = GameObject.Instantiate(prefab);
                    mapItem.name = itemName;
                }
                else
                {
                    // A missing prefab is only logged, which leaves the map without the item.
                    MTDebug.LogError(itemPath + " has downloaded but load failed!");
                }
            }

            // Instance is read again after the load attempt. The item stays hidden until the open
            // cutscene has been triggered.
            if (GuitarStreakActivityMapItem.Instance != null)
            {
                GuitarStreakActivityMapItem.Instance.gameObject.SetActive(_userModel.isOpenCutsceneTriggered);
            }
        }
        else
        {
            if (GuitarStreakActivityMapItem.Instance != null)
            {
                GameObject.DestroyImmediate(GuitarStreakActivityMapItem.Instance.gameObject);
            }
        }
    }

    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
        // Drops any pending success animation from an earlier win that was never shown.
        _mapItemPlayAnim = false;

        // For a streak of 2 at level start, lastStreakCount becomes 2 and streakCount becomes 0. A
        // win then sets streakCount to 3, while a loss or leaving the level keeps it at 0.
        if(IsCanGetAwardsInLevel(levelStatus))
        {
            _userModel.lastStreakCount = _userModel.streakCount;
            _userModel.streakCount = 0;
        }
    }

    public override void OnEnteredLevelScene(LevelStatus levelStatus)
    {
        
    }

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        if(IsCanGetAwardsInLevel(levelStatus))
        {
            _mapItemPlayAnim = true;
            // Rebuilds the streak from the value saved at level start rather than incrementing
            // streakCount, which OnLevelStarted zeroed.
            _userModel.streakCount = _userModel.lastStreakCount + 1;
            // A streak of 1 means a new run began, so the round counter advances once per run.
            if (_userModel.streakCount == 1)
            {
                _userModel.roundCount ++;
            }
            // The first argument is the award tier capped at MAX_STREAK_COUTN, and the raw streak
            // is sent separately. A streak of 4 sends tier 3 and streak 4.
            Tracker.Instance.TrackGotMSRewards(Mathf.Min(_userModel.streakCount, MAX_STREAK_COUTN).ToString(), _userModel.roundCount.ToString(),
                _userModel.streakCount.ToString(), GetConfig().Id.ToString());
        }
    }

    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
    }

    public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
    {
    }

    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
        // Plays the map item's success animation after a win without blocking, then clears the
        // flag so it does not repeat.
        if (_mapItemPlayAnim && GuitarStreakActivityMapItem.Instance != null)
        {
            GuitarStreakActivityMapItem.Instance.PlayLevelSucceedAnim();
            _mapItemPlayAnim = false;
        }
    }

    public override bool CheckBlockMapSceneAutoShow(MapType mapType)
    {
        // Checks run in priority order and stop at the first thing shown: start cutscene, close
        // cutscene, first-open main UI on Island or Downtown, then the main UI when the streak
        // changed. Returning true reports that something was shown.
        if (CheckPlayStartCutscene() != null)
        {
            return true;
        }      

        if (CheckPlayCloseCutscene() != null)
        {
            return true;
        }

        if(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap == MapType.Island
            || QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap == MapType.Downtown)
        {
            // On Island and Downtown, the popup is shown while isFirstOpened is false, because
            // these maps skip the start cutscene after which OnCutsceneCompleted opens the main
            // UI.
            if (ActivityManager.IsStarted2Closed(GetPeriod()) && !_userModel.isCloseCutsceneFinished && !_userModel.isFirstOpened && PopupPanelManager.Current != null)
            {
                PopupPanelManager.Current.ShowGuitarStreakActivityMainUI("0");
                Tracker.Instance.TrackMSPanel("0", "0", _userModel.timeLeft.ToString(), _userModel.streakCount.ToString(), GetConfig().Id.ToString());
                return true;
            }
        }        

        if (GetIsCanAutoShowMainUI() && PopupPanelManager.Current != null)
        {
            PopupPanelManager.Current.ShowGuitarStreakActivityMainUI("0");
            Tracker.Instance.TrackMSPanel("0", "0", _userModel.timeLeft.ToString(), _userModel.streakCount.ToString(), GetConfig().Id.ToString());
            return true;
        }

        return false;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
        // After the House start cutscene, the main UI opens directly if the activity is in the
        // Started period.
        if (cutscenePath == GuitarStreakConfig.Instance.staticItem.beginCutscene_House && GetPeriod() == ActivityPeriod.Started)
        {
            PopupPanelManager.Current.ShowGuitarStreakActivityMainUI("0");
            Tracker.Instance.TrackMSPanel("0", "0", _userModel.timeLeft.ToString(), _userModel.streakCount.ToString(), GetConfig().Id.ToString());
        }
    }

    protected override bool GetIsCanClose()
    {
        // Waits for time to run out and, when the map entry is shown, for its animation to stop,
        // so closing does not cut the animation off.
        return _userModel.timeLeft <= 0 && (!GetIsCanShowMapEntry() || !GetEntry().isPlayingAnim);
    }

    protected override void OnClosed(bool byServer)
    {
        // Island and Downtown have no close cutscene, so it is marked done here. On House, the
        // flags are left untouched here.
        if(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap == MapType.Island
            || QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap == MapType.Downtown)
        {
            _userModel.isCloseCutsceneTriggered = true;
            _userModel.isCloseCutsceneFinished = true;

            CheckUnlockCharacters();
            RefreshResidentElements();
        }
           
        // Hides the main UI only when it is active, not already hiding, and a popup manager
        // exists.
        if (GuitarStreakActivityMainUI.Instance != null && GuitarStreakActivityMainUI.Instance.gameObject.activeInHierarchy && !GuitarStreakActivityMainUI.Instance.IsHiding() && PopupPanelManager.Current != null)
        {
            PopupPanelManager.Current.HideGuitarStreakActivityMainUI(GuitarStreakActivityMainUI.Instance);
        }
    }

    protected override void OnKilled()
    {
    }

    protected override bool IsEverythingFinished()
    {
        // Finished once the close cutscene is marked finished, which OnClosed does directly on
        // Island and Downtown.
        return _userModel.isCloseCutsceneFinished;
    }

    private bool GetIsCanAutoShowMainUI()
    {
        if (!QuabeRex.Singleton<GameManager>.Instance.IsActiveMainMapScene())
        {
            return false;
        }

        if (GetPeriod() != ActivityPeriod.Started)
        {
            return false;
        }

        if (_userModel.isCloseCutsceneFinished)
        {
            return false;
        }

        // Streaks outside 0 to MAX_STREAK_COUTN are not auto-shown, so a streak of 4 returns
        // false.
        if (GetStreakCount(false) < 0 || GetStreakCount(false) > MAX_STREAK_COUTN)
        {
            return false;
        }

        // Shows the UI only when the round or the streak differs from the recorded pair. With a
        // record of round 2 and streak 1, a win that makes the streak 2 returns true.
        if (_userModel.mainUiRecordRoundCount == _userModel.roundCount
            && _userModel.mainUiRecordCount == _userModel.streakCount)
        {
            return false;
        }

        return true;
    }
}
