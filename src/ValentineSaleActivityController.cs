/*
 * Controls a sale promotion with no map entry, button decoration, cutscene or level role; it does
 * lifecycle bookkeeping and raises a daily request to show its purchase UI. Starting marks the
 * opening cutscene done, closing marks the ending done, and the activity may close once
 * SetComplete has been called or its time runs out. Refresh raises _isNeedAutoShowActivityMainUI
 * on the active main map, and the flag is dropped each time a map scene is about to show.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

public class ValentineSaleActivityController : ActivityController
{

    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_Icon1.prefab";
    public const string PREOPEN_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_ForeshownPopup.prefab";
    public const string MAINUI_PREFAB_PATH = "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_BuyPopup.prefab";
    public const string AB_RES_NAME = "valentinesale.ab";

    /// <summary>
    /// Raised by Refresh and reset in OnReadyToShowMapScene.
    /// </summary>
    public bool _isNeedAutoShowActivityMainUI = false;
   
    private ValentineSaleActivityUserModel _userModel = new ValentineSaleActivityUserModel();
    
    //完成礼包后设置促销活动完成
    public void SetComplete()
    {
        if(_userModel != null)
        {
            // Setting isCompleted lets GetIsCanClose allow the close before the time runs out.
            _userModel.isCompleted = true;
        }
    }

    #region 主地图相关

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
        
		return new string[]{AB_RES_NAME};
    
    }

    public override ActivityType GetActivityType()
    {
        return ActivityType.ValentineSale;
    }

    public override string GetActivityName()
    {
        return "情人节礼包促销活动";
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
    #endregion

    #region 关卡相关
    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        return false;
    }
    #endregion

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
        // With no opening cutscene, both flags are set as soon as the activity starts.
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
        return false;
    }

    protected override void OnCutsceneCompleted(string cutscenePath, string cutsceneName)
    {

    }

    public override bool Refresh(float delta)
    {
        if (base.Refresh(delta))
        {

            // Raises the flag only on the active main map while the activity runs, and only when a
            // day boundary separates the last refresh time from the last auto-show time. It is
            // checked only on refreshes the base accepts.
            if (GameManager.Instance.IsActiveMainMapScene()
                && !_isNeedAutoShowActivityMainUI
                && GetPeriod() == ActivityPeriod.Started
                && TimeManager.IsCrossDay(_userModel.lastRefreshTime, _userModel.lastAutoShowMainUITime, false))
            {
                _isNeedAutoShowActivityMainUI = true;
            }

            return true;
        }

        return false;
    }

    protected override bool GetIsCanClose()
    {
        // Either a completed purchase or an expired timer allows closing.
        return _userModel.isCompleted || _userModel.timeLeft <= 0d;
    }

    protected override void OnClosed(bool byServer)
    {
        // With no closing cutscene, both flags are set directly, which makes IsEverythingFinished
        // true.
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
