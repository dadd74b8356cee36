/*
 * Runs the combination package sale as an activity that uses few framework hooks: it reports no
 * map entry, no level button decoration, no cutscenes and no available level types. The controller
 * owns the activity's user model and marks the opening and closing cutscene flags as both
 * triggered and finished, so the start and close stages complete without anything being played.
 * Refresh raises _isNeedAutoShowActivityMainUI at most once per map visit while the activity is
 * started, and OnReadyToShowMapScene lowers it again. Once the gift is bought through SetComplete,
 * or the remaining time runs out, the activity may close.
 */
using QuabeRex;
using QuabeRex.Utils;

public class CombinationPackageSaleActivityController : ActivityController
{
    // 入口
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/ASetofNewSales_Package/ASetofNewSales_PackageEntry.prefab";
    // 主界面
    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/ASetofNewSales_Package/ASetofNewSales_Package.prefab";
    
    /// <summary>
    /// Created with the controller and never reassigned in this class, so OnStarted, Refresh,
    /// GetIsCanClose, OnClosed and IsEverythingFinished read it without a null check.
    /// </summary>
    private CombinationPackageSaleActivityUserModel _userModel = new CombinationPackageSaleActivityUserModel();
    /// <summary>
    /// 需要自动弹出活动主界面，如果超过常规自动展示时间，则该字段将为true
    /// </summary>
    public bool _isNeedAutoShowActivityMainUI;

    public CombinationPackageSaleActivityController()
    {
    }

    /// <summary>
    /// 购买礼包成功，设置活动结束
    /// </summary>
    public void SetComplete()
    {
        if (_userModel != null)
        {
            // Once isCompleted is set, GetIsCanClose returns true even if timeLeft is still
            // positive.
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

    public override string[] GetDownloadResNames()
    {
        // The download step fetches both of these asset bundle names before the activity's art is
        // used.
        return new[]
        {
            "combinationpackagesaleactivity.ab", "combinationsaleactivitycommon.ab"
        };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Combination_Package_Sale;
    }

    public override string GetActivityName()
    {
        return "Combination_Package_Sale礼包促销活动";
    }

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override ActivityEntry GetEntry()
    {
        // Returning null here matches ContainsMapEntry returning false; the map button is built
        // separately by CombinationPackageSaleEntry from ENTRY_PREFAB_PATH.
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
        // With no start or close cutscene paths, OnStarted and OnClosed set the cutscene flags
        // directly so the lifecycle does not wait for a cutscene.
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
        // Clearing the flag here lets Refresh test the conditions again on a later tick and raise
        // it anew.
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
        // Both flags are set together because no opening cutscene exists, so the activity counts
        // it as already played.
        _userModel.isOpenCutsceneTriggered = true;
        _userModel.isOpenCutsceneFinished = true;
    }

    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {
    }

    // 玩家点击播放游戏按钮，准备开始游戏
    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
    }

    // 关卡界面实例化完成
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

    public override bool Refresh(float delta)
    {
        // The flag is only considered when the base refresh reports success, and this method
        // returns that same result.
        if (base.Refresh(delta))
        {
            // All four conditions must hold: the main map scene is active, the flag is not yet
            // raised, the period is Started, and TimeManager.IsCrossDay reports a day change
            // between lastRefreshTime and lastAutoShowMainUITime. For example, if the last auto
            // show fell on an earlier day than the last refresh, the flag is raised.
            if (Singleton<GameManager>.Instance.IsActiveMainMapScene()
                && !_isNeedAutoShowActivityMainUI
                && GetPeriod() == ActivityPeriod.Started
                && TimeManager.IsCrossDay(_userModel.lastRefreshTime, _userModel.lastAutoShowMainUITime))
            {
                _isNeedAutoShowActivityMainUI = true;
            }

            return true;
        }

        return false;
    }

    protected override bool GetIsCanClose()
    {
        // Closing is allowed after purchase or when timeLeft reaches zero or below; with timeLeft
        // 0 and no purchase, it still returns true.
        return _userModel.isCompleted || _userModel.timeLeft <= 0;
    }

    protected override void OnClosed(bool byServer)
    {
        // Setting isCloseCutsceneFinished is what IsEverythingFinished reports. The triggered
        // flag, together with isClosed, makes the user model serialize in cleared form.
        _userModel.isCloseCutsceneTriggered = true;
        _userModel.isCloseCutsceneFinished = true;
    }

    protected override void OnKilled()
    {
    }

    protected override bool IsEverythingFinished()
    {
        // Finished depends only on the close cutscene flag, which only OnClosed sets in this
        // class.
        return _userModel.isCloseCutsceneFinished;
    }
}
