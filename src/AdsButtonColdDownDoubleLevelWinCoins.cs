/*
 * Rewarded-video button on the level-win reward screen. After a successful ad it spends one
 * level-win view, tracks the reward and asks the parent UILevelReward to double the coins. The ad
 * placement name gets the user's ads config index appended when that index is non-zero. The button
 * fades in on Start, and FadeAway disables it and fades it out. Visibility goes through the base
 * checks except on beach activity levels, where the button is always hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class AdsButtonColdDownDoubleLevelWinCoins: AdsButton
{
    private CanvasGroupFade _canvasFade;

    protected override string placement
    {
        get
        {
            // Example: with no user or index 0 the placement is "DOUBLE_REWARDS", and with index 2
            // it is "DOUBLE_REWARDS2".
            return "DOUBLE_REWARDS" + (GameManager.Instance.User == null || GameManager.Instance.User.videoAdsModel.adsConfigIndex == 0 ? string.Empty :
                       GameManager.Instance.User.videoAdsModel.adsConfigIndex.ToString());
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // This needs a CanvasGroupFade on the same GameObject; Start and FadeAway both use this
        // cached reference.
        _canvasFade = GetComponent<CanvasGroupFade>();
    }

    void Start()
    {
        _canvasFade.FadeInAnim();
    }

    public override void ShowOver(bool succ)
    {
        base.ShowOver(succ);
        if (succ)
        {
            TrackReward();
            GameManager.Instance.User.videoAdsModel.remainCountLevelWin--;
            GetComponentInParent<UILevelReward>().DoubleCoins();
        }
        // This runs after failed ads too, so visibility is rechecked either way, with false passed
        // as sendTrack.
        CheckVisibleAndSetActive(false);
    }

    public void FadeAway()
    {
        _button.interactable = false;
        _canvasFade.FadeOutAnim();
    }

    public override bool CheckClosed()
    {
        return VideoAdsConfig.Current.levelWinShowCountMax <= 0;
    }

    public override VideoAdsTrackSource GetTrackSource()
    {
        return VideoAdsTrackSource.LevelWin;
    }

    public override string GetAward()
    {
        if(LevelTopBar.Current == null)
        {
            MTDebug.LogError("AdsButtonColdDownDoubleLevelWinCoins LevelTopBar.Current is null");
            // If the top bar or config is missing, the award string carries -1 as its amount
            // instead of throwing.
            return UserModel.GetSystemId(SysteItemType.Diamond) + ".-1";
        }

        if(VideoAdsConfig.Current == null)
        {
            MTDebug.LogError("AdsButtonColdDownDoubleLevelWinCoins VideoAdsConfig.Current is null");
            return UserModel.GetSystemId(SysteItemType.Diamond) + ".-1";
        }

        // The award is the system id, a dot, then the amount; CoinReward 50 times
        // levelWinCoinsTimes 2 gives id + ".100".
        return UserModel.GetSystemId(SysteItemType.Diamond) + "." + LevelTopBar.Current.CoinReward * VideoAdsConfig.Current.levelWinCoinsTimes;
    }

    protected override bool CheckCountEnough()
    {
        if (GameManager.Instance == null)
        {
            MTDebug.LogError("[AdsButtonColdDownDoubleLevelWinCoins:GameManager.Instance is null]");
            // A missing manager, user or ads model returns true, the same result as having no
            // level-win views left.
            return true;
        }

        if(GameManager.Instance.User == null)
        {
            MTDebug.LogError("[AdsButtonColdDownDoubleLevelWinCoins:GameManager.Instance.User is null]");
            return true;
        }

        if(GameManager.Instance.User.videoAdsModel == null)
        {
            MTDebug.LogError("[AdsButtonColdDownDoubleLevelWinCoins:GameManager.Instance.User.videoAdsModel is null]");
            return true;
        }

        return GameManager.Instance.User.videoAdsModel.remainCountLevelWin <= 0;
    }

    protected override int GetUnlockLevel()
    {
        return VideoAdsConfig.Current.LevelWinUnlockLevel;
    }

    public override void CheckVisibleAndSetActive(bool sendTrack = true)
    {
        // Beach activity levels skip the base visibility logic and deactivate the button directly.
        if (GameManager.Instance.CurrLevelStatus.IsBeachActivityLevel())
        {
            gameObject.SetActive(false);
        }
        else{

            base.CheckVisibleAndSetActive(sendTrack);
        }
    }
}
