/*
 * Runs a Thanksgiving gift sale activity with no map entry, decoration, cutscenes or level hooks.
 * OnStarted records whether the first gift's IAP key has already been bought. Refresh raises
 * _isNeedAutoShowActivityMainUI on the active main map while the activity is Started and
 * TimeManager.IsCrossDay holds for the last refresh and last auto-show times, and
 * OnReadyToShowMapScene clears the flag. The activity can close once SetComplete has run or time
 * is out, and OnClosed marks the close cutscene finished, which is what IsEverythingFinished
 * checks.
 */
using QuabeRex;
using UnityEngine;

public class ThanksGivingSaleActivityController : ActivityController
{
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/ThanksgivingSale/ThanksgivingSaleEntry.prefab";
    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/ThanksgivingSale/ThanksgivingPurchase.prefab";

    /// <summary>
    /// Once Refresh sets it, it stays true until OnReadyToShowMapScene resets it.
    /// </summary>
    public bool _isNeedAutoShowActivityMainUI;

    private ThanksGivingSaleActivityUserModel _userModel = new ThanksGivingSaleActivityUserModel();

    /// <summary>
    /// Completing lets GetIsCanClose return true before timeLeft runs out.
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
        return new string[] { "thanksgivingsale.ab" };
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.Feature_Thanksgiving_Sale;
    }

    public override string GetActivityName()
    {
        return "感恩节礼包促销活动";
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
        // The flags are set before the ActivityManager check, so they are recorded even when the
        // method returns early and leaves firstGiftPurchaseState unchanged.
        _userModel.isOpenCutsceneTriggered = true;
        _userModel.isOpenCutsceneFinished = true;

        if (QuabeRex.Singleton<ActivityManager>.Instance == null)
        {
            return;
        }

        // firstGiftPurchaseState becomes 1 if the first gift's IAP key was already purchased, and
        // 0 otherwise.
        bool bHasBuyGift1 = QuabeRex.Singleton<GameManager>.Instance.User.HasPurchasedIAPKey(PromotionThanksGiving.Instance.FirstGift.iapKey);

        if (bHasBuyGift1)
        {
            _userModel.firstGiftPurchaseState = 1;
        }
        else
        {
            _userModel.firstGiftPurchaseState = 0;
        }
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
        // Acts only when the base refresh reports true, and passes that result through unchanged.
        if (base.Refresh(delta))
        {
            if (QuabeRex.Singleton<GameManager>.Instance.IsActiveMainMapScene())
            {
                // Refresh only raises the flag and never lowers it, so once set it persists
                // through later refreshes.
                if (!_isNeedAutoShowActivityMainUI && GetPeriod() == ActivityPeriod.Started && TimeManager.IsCrossDay(_userModel.lastRefreshTime, _userModel.lastAutoShowMainUITime, false))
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
        return _userModel.isCompleted || _userModel.timeLeft <= 0;
    }

    protected override void OnClosed(bool byServer)
    {
        // Set on every close regardless of byServer, so IsEverythingFinished becomes true right
        // after closing.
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
