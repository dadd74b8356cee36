/*
 * Runs a promotion as an activity that has no map entry, level button decoration, cutscene or
 * level hook of its own, so nearly every override returns false, null or does nothing. Its only
 * state is the user model. Starting marks the open cutscene as already triggered and finished.
 * Whether it can close and whether it is finished both depend on timeLeft alone.
 */
using QuabeRex;
using UnityEngine;

public class DayOfTheDeadPromotionController : ActivityController
{
    /// <summary>
    /// Holds the persisted state that the base class reads through GetUserModel. It is created with
    /// the controller, so it is non-null from construction.
    /// </summary>
    private DayOfTheDeadPromotionUserModel _userModel = new DayOfTheDeadPromotionUserModel();

    public override bool ContainsMapEntry()
    {
        return false;
    }

    public override bool ContainsLvBtnDeco()
    {
        return false;
    }

    public override string[] GetDownloadResNames()
    {
        return new string[] { "dayofthedead_gift.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Feature_DayofDead;
    }

    public override string GetActivityName()
    {
        return "亡灵节促销";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override ActivityEntry GetEntry()
    {
        return null;
    }

    public override ActivityMapPlayBtnDeco GetMapPlayBtnDeco()
    {
        return null;
    }

    protected override bool GetIsMapItemsReady()
    {
        return true;
    }

    protected override string GetStartCutscenePath(MapType mapType)
    {
        return null;
    }

    protected override string GetCloseCutscenePath(MapType mapType)
    {
        return null;
    }

    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        return false;
    }

    protected override void OnInited()
    {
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
        // GetStartCutscenePath returns null, so there is no start cutscene. Both flags are set at
        // once so the activity counts as opened without playing anything.
        _userModel.isOpenCutsceneTriggered = true;
        _userModel.isOpenCutsceneFinished = true;
    }

    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {

    }

    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
        
    }

    public override void OnEnteredLevelScene(LevelStatus levelStatus)
    {
    }

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        
    }

    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
    }

    public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
    {

    }

    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
        
    }

    public override bool CheckBlockMapSceneAutoShow(MapType mapType)
    {
        return false;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
        
    }

    protected override bool GetIsCanClose()
    {
        // Closable once timeLeft reaches zero or below: timeLeft 0 returns true, and timeLeft 1
        // returns false.
        return _userModel.timeLeft <= 0;
    }

    protected override void OnClosed(bool byServer)
    {
        // When isCompleted is false, the close cutscene is marked triggered and finished directly.
        // When it is true, the flags are left as they are.
        if(!_userModel.isCompleted)
        {
            _userModel.isCloseCutsceneTriggered = true;
            _userModel.isCloseCutsceneFinished = true;
        }
    }

    protected override void OnKilled()
    {
    }

    protected override bool IsEverythingFinished()
    {
        // Uses the same timeLeft test as GetIsCanClose, not the close cutscene flags.
        return _userModel.timeLeft <= 0;
    }
}
