/// <summary>
/// Adds a promotion-style activity to the ActivityController lifecycle but opts out of almost every
/// hook. It reports no map entry, no level-button decoration, no cutscene paths and no playable
/// level types, so it only acts when it starts and when it closes. On each of those it marks the
/// matching cutscene flags on the user model as triggered and finished at once, because no cutscene
/// is supplied, and then refreshes resident elements. Whether it may close and whether it counts as
/// finished both depend only on the user model's remaining time.
/// </summary>
public class AmazonFeaturePromotionController : ActivityController
{
    /// <summary>
    /// This one user model instance is returned by GetUserModel, and the start, close and timeLeft
    /// checks all read or write this same object.
    /// </summary>
    private AmazonFeaturePromotionUserModel _userModel = new AmazonFeaturePromotionUserModel();

    #region override IActivityController

    // basic
    public override ActivityType GetActivityType()
    {
        return ActivityType.feature_promotion_amazon;
    }

    public override string GetActivityName()
    {
        return "亚马逊促销礼包";
    }

    public override string[] GetDownloadResNames()
    {
        return new string[] { "amazongift.ab" };
    }

    public override bool ContainsMapEntry()
    {
        return false;
    }

    public override bool ContainsLvBtnDeco()
    {
        return false;
    }

    // user & config create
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
        return false;
    }

    // basic events
    protected override void OnInited()
    {

    }

    protected override void OnUserModelDeserialized()
    {
        
    }

    protected override void OnPreStarted()
    {
        
    }

    protected override void OnStarted()
    {
        // There is no start cutscene path, so the open cutscene is marked both triggered and
        // finished here instead of waiting for OnCutsceneCompleted.
        _userModel.isOpenCutsceneTriggered = true;
        _userModel.isOpenCutsceneFinished = true;

        CheckUnlockCharacters();

        RefreshResidentElements();
    }

    public override void OnUserLogin(bool launch)
    {
    }

    // map view & events
    protected override void OnReadyToShowMapScene(MapType mapType)
    {

    }

    protected override void OnMapSceneShown(MapType mapType)
    {

    }

    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {

    }

    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {

    }

    public override bool CheckBlockMapSceneAutoShow(MapType mapType)
    {
        return false;
    }

    // level flow events
    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        // No level type is accepted, which is why the level flow handlers below are left empty.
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

    // cutscene events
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
    }

    // remove events
    protected override bool GetIsCanClose()
    {
        // A timeLeft of exactly 0 already allows closing, and IsEverythingFinished uses the same
        // test.
        return _userModel.timeLeft <= 0;
    }

    protected override void OnClosed(bool byServer)
    {
        // This mirrors OnStarted: with no close cutscene path, the close flags are set directly
        // before the refresh.
        _userModel.isCloseCutsceneTriggered = true;
        _userModel.isCloseCutsceneFinished = true;

        RefreshResidentElements();
    }

    protected override void OnKilled()
    {

    }

    protected override bool IsEverythingFinished()
    {
        return _userModel.timeLeft <= 0;
    }

    #endregion

}
