/// <summary>
/// Runs the Combination_Tea_Sale activity with the same bare lifecycle as the sofa sale: no map
/// entry, play button decoration, level hooks or cutscenes, and one
/// CombinationTeaSaleActivityUserModel for progress. Opening and closing set their cutscene flags
/// to finished directly, so IsEverythingFinished holds right after OnClosed. It can close after
/// SetComplete or when timeLeft is used up. Refresh raises the public _isNeedAutoShowActivityMainUI
/// flag on the main map, PromotionCombinationTeaSale reads and clears it when it pops the offer,
/// and OnReadyToShowMapScene also clears it.
/// </summary>
public class CombinationTeaSaleActivityController : ActivityController
{
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/ASetofNewSales_Tea/ASetofNewSales_TeaEntry.prefab";
    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/ASetofNewSales_Tea/ASetofNewSales_Tea.prefab";
    
    /// <summary>
    /// Built with the controller and not reassigned in this class; GetUserModel hands out this same
    /// instance to the promotion.
    /// </summary>
    private CombinationTeaSaleActivityUserModel _userModel = new CombinationTeaSaleActivityUserModel();

    /// <summary>
    /// Written by the promotion as well, which sets it false after the offer panel opens
    /// automatically.
    /// </summary>
    public bool _isNeedAutoShowActivityMainUI = false;

    /// <summary>
    /// Sets isCompleted, which lets GetIsCanClose pass before the time runs out.
    /// </summary>
    public void SetComplete()
    {
        if (_userModel != null)
        {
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
    /// The tea bundle and the common bundle that the sofa controller also lists.
    /// </summary>
    public override string[] GetDownloadResNames()
    {
        return new string[]
        {
            "combinationteasaleactivity.ab",
            "combinationsaleactivitycommon.ab"
        };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Combination_Tea_Sale;
    }

    public override string GetActivityName()
    {
        return "Combination_Tea_Sale礼包促销活动";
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
        // nothing
    }

    protected override void OnUserModelDeserialized()
    {
        // nothing
    }

    public override void OnUserLogin(bool launch)
    {
        // nothing
    }

    protected override void OnReadyToShowMapScene(MapType mapType)
    {
        // Reset on every map scene show, so only a Refresh after this point can request a popup.
        _isNeedAutoShowActivityMainUI = false;
    }

    protected override void OnMapSceneShown(MapType mapType)
    {
        // nothing
    }

    protected override void OnPreStarted()
    {
        // nothing
    }

    protected override void OnStarted()
    {
        // With a null start cutscene path, both opening flags are set here in one step.
        _userModel.isOpenCutsceneTriggered = true;
        _userModel.isOpenCutsceneFinished = true;
    }

    protected override void UpdateMapItemsStatus(HopEnvStatus status)
    {
        // nothing
    }

    protected override void OnLevelStarted(LevelStatus levelStatus)
    {
        // nothing
    }

    public override void OnEnteredLevelScene(LevelStatus levelStatus)
    {
        // nothing
    }

    protected override void OnLevelWined(LevelStatus levelStatus)
    {
        // nothing
    }

    public override void OnLevelCompleted(LevelStatus levelStatus)
    {
        // nothing
    }

    public override void OnLevelLeavedWithoutMove(LevelStatus levelStatus)
    {
        // nothing
    }

    public override void CheckNoBlockMapSceneAutoShow(MapType mapType)
    {
        // nothing
    }

    public override bool CheckBlockMapSceneAutoShow(MapType mapType)
    {
        // nothing
        return false;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {
        // nothing
    }

    public override bool Refresh(float delta)
    {
        if (base.Refresh(delta))
        {
            // Raised only on the main map, only if not already raised, only in the Started period,
            // and only when IsCrossDay holds for lastRefreshTime against lastAutoShowMainUITime;
            // the promotion sets the latter to lastRefreshTime after each auto popup, so the next
            // test compares against that popup's time.
            if (QuabeRex.Singleton<GameManager>.Instance.IsActiveMainMapScene()
                && !_isNeedAutoShowActivityMainUI
                && GetPeriod() == ActivityPeriod.Started
                && TimeManager.IsCrossDay(_userModel.lastRefreshTime, _userModel.lastAutoShowMainUITime))
            {
                _isNeedAutoShowActivityMainUI = true;
            }

            // Returns what base.Refresh returned; the flag logic has no effect on it.
            return true;
        }

        return false;
    }

    protected override bool GetIsCanClose()
    {
        // Closable once SetComplete has run or timeLeft is zero or below.
        return _userModel.isCompleted || _userModel.timeLeft <= 0;
    }

    protected override void OnClosed(bool byServer)
    {
        // With a null close cutscene path, both close flags are set here, which makes
        // IsEverythingFinished return true.
        _userModel.isCloseCutsceneTriggered = true;
        _userModel.isCloseCutsceneFinished = true;
    }

    protected override void OnKilled()
    {
        // nothing
    }

    protected override bool IsEverythingFinished()
    {
        return _userModel.isCloseCutsceneFinished;
    }
}
