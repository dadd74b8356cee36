/*
 * Runs a promotion activity that has no map entry, level decoration, cutscenes or level
 * participation, and that tracks only its time on the user model. On start it sets the opening
 * cutscene flags directly, checks character unlocks and refreshes resident elements. On close it
 * sets the close cutscene flags and refreshes again. It can close and counts as finished once
 * timeLeft reaches zero.
 */
using UnityEngine;
using QuabeRex;

public class IOSFeaturePromotionController : ActivityController
{
	private IOSFeaturePromotionUserModel _userModel = new IOSFeaturePromotionUserModel();

	public IOSFeaturePromotionController()
        : base()
    {
    }

	public override ActivityType GetActivityType()
    {
        return ActivityType.Apple_Feature_0801;
    }

    public override System.String GetActivityName()
    {
		return "IOS_20180801_促销礼包";
    }

    public override string[] GetDownloadResNames()
    {
		return new string[] { "commonfeature.ab" };
    }

    public override bool ContainsMapEntry()
    {
		return false;
    }

	public override bool ContainsLvBtnDeco()
    {
		return false;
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
		// Nothing is placed on the map, so map items are reported ready at once.
		return true;
    }

    protected override void OnInited()
    {
		// Do nothing.
	}
    
    protected override void OnUserModelDeserialized()
    {
    }

	protected override void OnPreStarted()
	{
	}

    protected override void OnStarted()
    {
		// Start cutscene paths are null for every map, so these flags are set here rather than by
		// a cutscene.
		_userModel.isOpenCutsceneTriggered = true;
		_userModel.isOpenCutsceneFinished = true;
		CheckUnlockCharacters ();
		RefreshResidentElements ();
	}

	public override void OnUserLogin(bool launch)
	{
	}
    
    protected override void OnReadyToShowMapScene(MapType mapType)
    {
        // Do Nothing.
    }

    protected override void OnMapSceneShown(MapType mapType)
    {
        // Do Nothing.
    }

    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {
		// Do nothing.
    }

    protected override string GetStartCutscenePath(MapType mapType)
    {
		return null;
    }

    protected override string GetCloseCutscenePath(MapType mapType)
    {
		return null;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
		// Do Nothing.
    }

    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
		// Do Nothing.
    }

    public override bool CheckBlockMapSceneAutoShow(MapType mapType)
    {
		return false;
    }

	public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
		// Every level is rejected, so level hooks never grant anything.
		return false;
    }

    public override void OnEnteredLevelScene(LevelStatus levelStatus)
    {
    }

    protected override void OnLevelStarted(LevelStatus levelStatus)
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

	protected override bool GetIsCanClose()
    {
		// Closing depends only on time; zero or negative timeLeft allows it.
		return _userModel.timeLeft <= 0;
    }

    protected override void OnClosed(bool byServer)
    {
		// Close flags are set directly for the same reason as on start, before resident elements
		// are refreshed.
		_userModel.isCloseCutsceneTriggered = true;
		_userModel.isCloseCutsceneFinished = true;
		RefreshResidentElements ();
    }

    protected override void OnKilled()
    {
        // Nothing.
    }

    protected override bool IsEverythingFinished()
    {
        return _userModel.timeLeft <= 0;
    }
}
