/*
 * Queued order action that opens the daily bonus entry once the game is ready for it.
 */
using QuabeRex;
using UnityEngine;

public class OrderActionDailyBonus : IOrderAction {

	public OrderActionDailyBonus ()
    {
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.DailyBonus;
    }

    /// <summary>
    /// Returning false keeps the action queued while the map environment is busy. Otherwise it
    /// unregisters itself first, so it runs once. If the daily bonus bundle is missing, it starts a
    /// high-priority download and leaves completion to
    /// HopUIDailyBonusEntry.OnAssetDownloadComplete.
    /// </summary>
    public bool Execute()
    {
        if(Singleton<GameManager>.Instance.CurrSceneType == SceneType.MapScene)
        {
            if (HopEnvController.Current.Status != HopEnvStatus.Normal)
                return false;
        }

        OrderActionManager.UnRegisterAction(this);

        if (Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, "dailybonus.ab"))
        {
            EventManager.RegisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", HopUIDailyBonusEntry.Instance.OnAssetDownloadComplete);

            Singleton<AssetBundleManager>.Instance.SetMissingAssetsHighestPriority(true, "dailybonus.ab");

            Singleton<AssetBundleManager>.Instance.DownloadMissingAssets(true, "dailybonus.ab");

            return true;
        }

        if (Singleton<GameManager>.Instance.User.dailybonus.Check(0))
        {
            #region 设置弃牌界面播放的剧情
            // Only before today's tip has been shown, and only on the main map, is the current
            // map's cutscene queued; a map without an entry yields a null name.
            if (!Singleton<GameManager>.Instance.User.dailybonus.hasShowTipToday
                && Singleton<GameManager>.Instance.IsMainMapScene())//判断每日奖励的红点,是否要在地图播放剧情
            {
                //需要播放剧情
                MapManager.Current.NextCutsceneId = DailyBonusCutsceneConfig.instance.
                    GetCutsceneName(Singleton<GameManager>.Instance.User.CurrentMap);
            }
            #endregion

            HopUIDailyBonusEntry.Instance.Show();
        }
        return true;
    }
}
