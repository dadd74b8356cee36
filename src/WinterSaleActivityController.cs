/*
 * Controls a sale activity with no map entry, level-button decoration, cutscenes or level
 * involvement, so most lifecycle hooks are empty or return null or false. When
 * TimeManager.IsCrossDay returns true for the model's last refresh and last auto-show times,
 * Refresh raises the public _isNeedAutoShowActivityMainUI flag. This happens only while the
 * activity is started and the main map is active, and the flag is lowered at each map-scene
 * preparation. The activity can close after SetComplete marks the model completed or once its time
 * runs out.
 */
using QuabeRex;
using UnityEngine;

public class WinterSaleActivityController : ActivityController
{
    /// <summary>
    //  冬季礼包活动
    /// </summary>
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/WinterSale/WinterSaleEntry.prefab";
    public const string PREOPEN_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/WinterSale/WinterSale_ForeshownPopup.prefab";
    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/WinterSale/WinterSale_BuyPopup.prefab";


    /// <summary>
    /// Readable by other code. Refresh sets it only while it is false, so it remains raised until
    /// OnReadyToShowMapScene resets it.
    /// </summary>
    public bool _isNeedAutoShowActivityMainUI;
    private WinterSaleActivityUserModel _userModel = new WinterSaleActivityUserModel();

    /// <summary>
    /// Once the model is completed, GetIsCanClose returns true regardless of remaining time.
    /// </summary>
    public void SetComplete() {
        if (_userModel != null) {
            _userModel.isCompleted = true;
        }
    }

    #region ActivityController
    public override bool ContainsMapEntry() {
        return false;
    }

    public override bool ContainsLvBtnDeco() {
        return false;
    }

    public override string[] GetDownloadResNames() {
        return new[] { "wintersale.ab" };
    }

    public override ActivityType GetActivityType() {
        return ActivityType.Feature_Winter_Sale;
    }

    public override string GetActivityName() {
        return "冬季礼包促销活动";
    }

    public override ActivityUserModel GetUserModel() {
        return _userModel;
    }

    public override ActivityEntry GetEntry() {
        return null;
    }

    public override ActivityMapPlayBtnDeco GetMapPlayBtnDeco() {
        return null;
    }

    protected override bool GetIsMapItemsReady() {
        return true;
    }

    protected override string GetStartCutscenePath(MapType mapType) {
        return null;
    }

    protected override string GetCloseCutscenePath(MapType mapType) {
        return null;
    }

    public override bool IsLevelTypeAvailable(LevelStatus levelStatus) {
        return false;
    }

    protected override void OnInited() {
    }

    protected override void OnUserModelDeserialized() {

    }

    public override void OnUserLogin(bool launch) {

    }

    protected override void OnReadyToShowMapScene(MapType mapType) {
        // Resetting the flag at each map preparation lets a later Refresh run the cross-day check
        // again.
        _isNeedAutoShowActivityMainUI = false;
    }

    protected override void OnMapSceneShown(MapType mapType) {
    }

    protected override void OnPreStarted() {
    }

    protected override void OnStarted() {
        // GetStartCutscenePath yields null, so there is nothing to play and both open flags are
        // set immediately at start.
        _userModel.isOpenCutsceneTriggered = true;
        _userModel.isOpenCutsceneFinished = true;
    }

    protected override void UpdateMapItemsStatus(HopEnvStatus status) {
    }

    protected override void OnLevelStarted(LevelStatus levelStatus) {

    }

    public override void OnEnteredLevelScene(LevelStatus levelStatus) {
    }

    protected override void OnLevelWined(LevelStatus levelStatus) {

    }

    public override void OnLevelCompleted(LevelStatus levelStatus) {

    }

    public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus) {
    }

    public override void CheckNoBlockMapSceneAutoShow(MapType mapType) {
    }

    public override bool CheckBlockMapSceneAutoShow(MapType mapType) {
        return false;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName) {
    }

    public override bool Refresh(float delta) {
        // The cross-day check happens only when the base refresh returns true, and that result is
        // returned as is.
        if (base.Refresh(delta)) {
            if (GameManager.Instance.IsActiveMainMapScene() && 
                !_isNeedAutoShowActivityMainUI &&
                GetPeriod() == ActivityPeriod.Started && 
                TimeManager.IsCrossDay(_userModel.lastRefreshTime, _userModel.lastAutoShowMainUITime, false))
            {
                _isNeedAutoShowActivityMainUI = true;
            }
            return true;
        }
        return false;
    }

    protected override bool GetIsCanClose() {
        // For example, a model with timeLeft 0 that is not completed may still close.
        return _userModel.isCompleted || _userModel.timeLeft <= 0;
    }

    protected override void OnClosed(bool byServer) {
        // With no close cutscene configured, both flags are set directly when the activity closes.
        _userModel.isCloseCutsceneTriggered = true;
        _userModel.isCloseCutsceneFinished = true;
    }

    protected override void OnKilled() {
    }

    protected override bool IsEverythingFinished() {
        // True right after OnClosed, which sets isCloseCutsceneFinished.
        return _userModel.isCloseCutsceneFinished;
    }
    #endregion
}
