/*
 * Rewarded-video button that grants one energy per watched ad. On success it spends one of the
 * remaining energy views, plays the fly-in effect for a single item, adds 1 energy through
 * EnergyStatus.AddEnergy with the VideoAds source, and tracks the reward.
 */
using UnityEngine;

public class AdsButtonEnergy: AdsButton
{
    [SerializeField]
    private FlyProp flyProp;

    protected override string placement
    {
        get
        {
            // This uses the same placement scheme as the other ad buttons: "P1_ADD_LIFE", plus the
            // config index when it is non-zero.
            return "P1_ADD_LIFE" + (GameManager.Instance.User == null || GameManager.Instance.User.videoAdsModel.adsConfigIndex == 0 ? string.Empty :
                     GameManager.Instance.User.videoAdsModel.adsConfigIndex.ToString());
        }
    }

    public override void ShowOver(bool succ)
    {
        base.ShowOver(succ);
        if (succ)
        {
            GameManager.Instance.User.videoAdsModel.remainCountEnergy--;
            // The fly effect shows the same amount of 1 that AddEnergy grants and GetAward reports
            // as ".1".
            flyProp.item.num = 1;
            flyProp.Fly();
            GameManager.Instance.User.EnergyStatus.AddEnergy(1, TrackGotSource.VideoAds);
            TrackReward();
        }

        CheckVisibleAndSetActive(false);
    }

    public override bool CheckClosed()
    {
        // A configured maximum of zero or less closes this ad type.
        return VideoAdsConfig.Current.energyShowCountMax <= 0;
    }

    protected override bool CheckCountEnough()
    {
        return GameManager.Instance.User.videoAdsModel.remainCountEnergy <= 0;
    }

    public override string GetAward()
    {
        return UserModel.GetSystemId(SysteItemType.Energy) + ".1";
    }

    public override VideoAdsTrackSource GetTrackSource()
    {
        return VideoAdsTrackSource.EnergyBox;
    }

    protected override int GetUnlockLevel()
    {
        return VideoAdsConfig.Current.energyUnlockLevel;
    }
}
