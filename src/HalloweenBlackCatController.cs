/*
 * Runs a seasonal sale activity that has no map entry or level hooks; its only visible effect is a
 * close cutscene on the House map. Starting marks the open cutscene done, and the activity can
 * close once SetComplete has run or time is out. If it closes without being completed, OnClosed
 * marks the close cutscene finished so it is skipped. If it was completed, the flags are left for
 * the close cutscene, which IsNeedPlayCloseCutscene and CheckBlockMapSceneAutoShow allow only on
 * House and in the active main map scene.
 */
using FullSerializer;
using QuabeRex;
using UnityEngine;

public class HalloweenBlackCatController : ActivityController
{
    private const string _CUTSCENE_CLOSE_HOUSE = "Assets/Art/AbResources/Activity/BlackCatSale/Cutscenes/E_Seasonal_Halloween_BlackCat_Intro.prefab";

    private HalloweenBlackCatUserModel _userModel = new HalloweenBlackCatUserModel();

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
        return new string[] { "c106.ab", "c106_model.ab", "halloween_gift.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Feature_Halloween_Blackcat;
    }

    public override string GetActivityName()
    {
        return "万圣节黑猫促销";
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
        if (mapType == MapType.House)
        {
            return _CUTSCENE_CLOSE_HOUSE;
        }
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
        // There is no start cutscene, so the open cutscene is recorded as already triggered and
        // finished.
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
        // Blocks other map-scene auto-shows only when the main map scene is active and a close
        // cutscene is due.
        if (QuabeRex.Singleton<GameManager>.Instance.IsActiveMainMapScene()
            && CheckPlayCloseCutscene() != null)
        {
            return true;
        }
        return false;
    }

    protected override bool IsNeedPlayCloseCutscene()
    {
        // Adds a House requirement on top of the base check, so the close cutscene waits until the
        // player is on House.
        return base.IsNeedPlayCloseCutscene() && QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap == MapType.House;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
        if (cutscenePath == GetCloseCutscenePath(QuabeRex.Singleton<GameManager>.Instance.User.CurrentMap))
        {
        }
    }

    protected override bool GetIsCanClose()
    {
        // A completed sale can close even with time left; for example, timeLeft 30 with
        // isCompleted true returns true.
        return _userModel.isCompleted || _userModel.timeLeft <= 0;
    }

    protected override void OnClosed(bool byServer)
    {
        if (!_userModel.isCompleted)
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
        // For a completed activity this waits for the close cutscene flags, because OnClosed
        // leaves them unset in that case.
        return _userModel.isCloseCutsceneFinished;
    }

    /// <summary>
    /// Marks the sale completed, which allows closing before timeLeft reaches zero and stops
    /// OnClosed from skipping the close cutscene.
    /// </summary>
    public void SetComplete()
    {
        _userModel.isCompleted = true;
    }
}
