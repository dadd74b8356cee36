/*
 * Runs the Christmas sale as an activity that has no map entry, no level decoration and no
 * cutscenes, and keeps its progress in a ChristmasSaleActivityUserModel that PromotionChristmas
 * reads and writes. Start and close set their cutscene flags to triggered and finished at once, so
 * the activity counts as finished as soon as it closes. While the sale is started, Refresh raises
 * _isNeedAutoShowActivityMainUI when the model's last refresh time and last auto-show time fall on
 * different days. PromotionChristmas consumes that flag when it pops the sale panel, and
 * OnReadyToShowMapScene clears it.
 */
using SimpleLocalization;
using UnityEngine;
using QuabeRex.Utils;
using QuabeRex.Purchase;
using DG.Tweening;

public class ChristmasSaleActivityController : ActivityController
{
    #region constants
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/ChristmasSale/ChristmasSaleEntry.prefab";

    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/ChristmasSale/ChristmasSalePurchase.prefab";

    public const string PRE_START_TIP_BOX_PATH = "Assets/Art/AbResources/Activity/ChristmasSale/ChristmasSaleBeforeStart.prefab";

    #endregion

    #region Helpers

    /// <summary>
    /// Assigned only here and handed out by GetUserModel; GetIsCanClose reads isCompleted and
    /// timeLeft from it.
    /// </summary>
    private ChristmasSaleActivityUserModel _userModel = new ChristmasSaleActivityUserModel();

    /// <summary>
    /// Public so PromotionChristmas can check it before auto-popping the main UI and clear it after
    /// a successful popup.
    /// </summary>
    public bool _isNeedAutoShowActivityMainUI;

    #endregion Helpers
    /// <summary>
    /// Marking the model completed is the only way GetIsCanClose returns true before the remaining
    /// time runs out.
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

    public override string[] GetDownloadResNames()
    {
        return new string[] { "christmassale.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Feature_Christmas_Sale;
    }

    public override string GetActivityName()
    {
        return "圣诞节礼包促销活动";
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
        // Clears a pending auto-show whenever a map scene is about to be shown, so a flag raised
        // earlier does not carry into the new map.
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
        // Setting both open-cutscene flags together skips the start cutscene, since
        // GetStartCutscenePath supplies none.
        _userModel.isOpenCutsceneTriggered = true;
        _userModel.isOpenCutsceneFinished = true;
        // Reports the start with the first slot's key and the iapId of the first gift from the pay
        // config.
        Tracker.Instance.TrackPromotionStarted("com.matchington.mansion.christmasfree", PromotionChristmas.Instance.FirstGift.iapId);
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

    public override bool Refresh(float delta)
    {
        // Acts only on ticks the base refresh accepts, and passes that result through unchanged.
        if (base.Refresh(delta))
        {
            if (GameManager.Instance.IsActiveMainMapScene())
            {
               
                // The flag is only raised here and stays true until CheckToAutoPopup shows the
                // panel or a map scene is readied again. For example, a panel auto-shown on one
                // day copies that day's refresh time into lastAutoShowMainUITime, so the flag
                // comes back only when a later refresh falls on another day.
                if (!_isNeedAutoShowActivityMainUI &&
                    GetPeriod() == ActivityPeriod.Started &&
                    TimeManager.IsCrossDay(_userModel.lastRefreshTime, _userModel.lastAutoShowMainUITime, false))
                {
                    _isNeedAutoShowActivityMainUI = true;
                }
            }
            return true;
        }

        return false;
    }

    protected override bool GetIsCanClose()
    {
        // The activity can close once SetComplete has been called or the model's remaining time is
        // zero or below.
        return _userModel.isCompleted || _userModel.timeLeft <= 0;
    }

    protected override void OnClosed(bool byServer)
    {
        // The close cutscene flags are set directly because GetCloseCutscenePath returns none,
        // which makes IsEverythingFinished true right after closing.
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
