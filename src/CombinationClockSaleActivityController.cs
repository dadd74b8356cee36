/*
 * Activity controller for the clock combination sale. It offers no map entry, level button
 * decoration, cutscene or level hook, and mostly holds the user model and a flag asking for the
 * main UI to pop up. Refresh raises that flag while the activity has started on the main map,
 * OnReadyToShowMapScene lowers it, and the promotion lowers it again after a successful auto
 * popup. Start and close set their cutscene flags to triggered and finished together, so the
 * activity counts as finished as soon as it closes.
 */
using QuabeRex;

public class CombinationClockSaleActivityController : ActivityController
{
    /// <summary>
    /// CombinationClockSaleEntry loads this prefab as the content of its map button.
    /// </summary>
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/ASetofNewSales_Clock/ASetofNewSales_ClockEntry.prefab";
    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/ASetofNewSales_Clock/ASetofNewSales_Clock.prefab";

    //首页弹窗刷新的标志ActivityManager
    public bool _isNeedAutoShowActivityMainUI = false;

    /// <summary>
    /// Created together with the controller and returned by GetUserModel; the lifecycle hooks below
    /// write straight into this instance.
    /// </summary>
    private CombinationClockSaleActivityUserModel _userModel = new CombinationClockSaleActivityUserModel(); 

    /// <summary>
    /// Marking the model completed lets GetIsCanClose return true even while time is still left.
    /// </summary>
    public void SetComplete()
    {
        if (_userModel != null) {
            _userModel.isCompleted = true;
        }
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
    /// Names of the asset bundles to download for this activity.
    /// </summary>
    public override string[] GetDownloadResNames()
    {
        return new string[]{"combinationclocksaleactivity.ab", "combinationsaleactivitycommon.ab"};
    }

    // ReSharper disable once ConvertToAutoProperty
    public override ActivityType GetActivityType()
    {
        return ActivityType.Combination_Clock_Sale;
    }

    public override string GetActivityName()
    {
        return "Combination_Clock_Sale礼包促销活动";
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

    /// <summary>
    /// Lowering the flag before the map scene shows drops any popup request left from earlier;
    /// Refresh can raise it again on a later tick.
    /// </summary>
    protected override void OnReadyToShowMapScene(MapType mapType)
    {
        _isNeedAutoShowActivityMainUI = false;
    }

    protected override void OnMapSceneShown(MapType mapType)
    {
    }

    protected override void OnPreStarted()
    {
    }

    protected override void OnStarted()
    {
        // GetStartCutscenePath returns null, so both start flags are set at once and the start
        // counts as played.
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

    /// <summary>
    /// 关卡完成时触发（点击继续以及统计相关）
    /// </summary>
    /// <param name="levelStatus"></param>
    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
    }
    
    /// <summary>
    /// 进入关卡地图小黄鸭经过各种原因没移动就离开
    /// </summary>
    /// <param name="levelStatus"></param>
    public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
    {
    }

    /// <summary>
    /// 检测无堵塞实现自动弹窗
    /// </summary>
    /// <param name="mapType"></param>
    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {

    }

    /// <summary>
    /// 检测有堵塞是否实现自动弹窗
    /// </summary>
    /// <param name="mapType"></param>
    /// <returns></returns>
    public override bool CheckBlockMapSceneAutoShow(MapType mapType)
    {
        return false;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
    }

    public override bool Refresh(float delta)
    {
        // ReSharper disable once InvertIf
        if (base.Refresh(delta)) {
            // The flag goes up only when all four hold: the main map is active, no request is
            // pending, the period is Started, and TimeManager.IsCrossDay reports lastRefreshTime
            // and lastAutoShowMainUITime as different days. After a shown popup the promotion
            // copies lastRefreshTime into lastAutoShowMainUITime, so the test stays false until
            // the refresh time moves to another day.
            if (GameManager.Instance.IsActiveMainMapScene() 
                && _isNeedAutoShowActivityMainUI == false
                && GetPeriod() == ActivityPeriod.Started
                && TimeManager.IsCrossDay(_userModel.lastRefreshTime, _userModel.lastAutoShowMainUITime)) {
                _isNeedAutoShowActivityMainUI = true;
            }
            return true;
        }
        return false;
    }

    protected override bool GetIsCanClose()
    {
        // Closable once the gift is marked completed, or once timeLeft is zero or negative.
        return _userModel.isCompleted || _userModel.timeLeft <= 0;
    }

    protected override void OnClosed(bool byServer)
    {   
        // There is no close cutscene, so both flags are set together; IsEverythingFinished then
        // returns true right after closing.
        _userModel.isCloseCutsceneTriggered = true;
        _userModel.isCloseCutsceneFinished = true;
    }

    protected override void OnKilled()
    {
    }

    protected override bool IsEverythingFinished()
    {
        return _userModel.isCloseCutsceneFinished;
    }
}
