/*
 * An abstract base that overrides the ActivityController hooks below with neutral defaults.
 * Queries return false or null, the activity type is Undefined, and lifecycle callbacks do
 * nothing. A concrete activity derives from it and overrides only the members its behaviour needs.
 */
using UnityEngine;

public abstract class ActivityControllerTemplete : ActivityController
{
    protected ActivityControllerTemplete()
    {
        
    }

    public override bool ContainsMapEntry()
    {
        return false;
    }

    public override bool ContainsLvBtnDeco()
    {
        return false;
    }

    /// <summary>
    /// Returns null rather than an empty array, so a subclass that downloads nothing can leave this
    /// as is.
    /// </summary>
    public override string[] GetDownloadResNames()
    {
        return null;
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Undefined;
    }

    public override string GetActivityName()
    {
        // The name is derived from GetActivityType, so a subclass that overrides only the type
        // also gets a matching name; with the default type the result is "Undefined".
        return GetActivityType().ToString();
    }

    public override ActivityUserModel GetUserModel()
    {
        return null;
    }

    public override ActivityEntry GetEntry()
    {
        return null;
    }

    public override ActivityMapPlayBtnDeco GetMapPlayBtnDeco()
    {
        return null;
    }

    /// <summary>
    /// False by default, so a subclass that shows map items has to override this to report them as
    /// ready.
    /// </summary>
    protected override bool GetIsMapItemsReady()
    {
        return false;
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

    /// <summary>
    /// Returns false, and the void CheckNoBlockMapSceneAutoShow above does nothing, so by default
    /// this class never blocks the map scene from showing on its own.
    /// </summary>
    public override bool CheckBlockMapSceneAutoShow(MapType mapType)
    {
        return false;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
    }

    /// <summary>
    /// Both this and IsEverythingFinished report false by default; a subclass that can end must
    /// override them.
    /// </summary>
    protected override bool GetIsCanClose()
    {
        return false;
    }

    protected override void OnClosed(bool byServer)
    {
        
    }

    protected override void OnKilled()
    {
        
    }

    protected override bool IsEverythingFinished()
    {
        return false;
    }
}
