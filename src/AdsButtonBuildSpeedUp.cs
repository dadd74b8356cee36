/*
 * Rewarded-video button that, after a completed video, spends one of the user's remaining
 * speed-ups and cuts the linked task's build time by the configured hours.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class AdsButtonBuildSpeedUp : AdsButton
{
  [HideInInspector]
  public TaskInfo taskInfo;
  [SerializeField]
  private Text _text;

  protected override string placement
  {
    // Index 0 or no user gives SHORTEN_BUILD_TIME; index 2 gives SHORTEN_BUILD_TIME2.
    get { return "SHORTEN_BUILD_TIME" + (Singleton<GameManager>.Instance.User != null && Singleton<GameManager>.Instance.User.videoAdsModel.adsConfigIndex != 0 ? Singleton<GameManager>.Instance.User.videoAdsModel.adsConfigIndex.ToString() : string.Empty); }
  }

  protected override void Awake()
  {
    base.Awake();

    _text.text = string.Format(LangConfig.Current.GetLangByKey("timeDisplay.hours"), VideoAdsConfig.Current.buildingSpeedUpHours);
  }

  public override void ShowOver(bool succ)
  {
    base.ShowOver(succ);

    if (succ)
    {
      // taskInfo must be assigned before the video ends; with 1 hour configured SBuildTime drops
      // by 3600.
      Singleton<GameManager>.Instance.User.videoAdsModel.remainCountBuildingSpeedUp -= 1;

      taskInfo.SBuildTime -= VideoAdsConfig.Current.buildingSpeedUpSecs;

      TrackReward();
    }

    // Visibility is rechecked after every outcome, without sending a track event.
    CheckVisibleAndSetActive(false);
  }

  protected override bool CheckCountEnough()
  {
    // True when no speed-ups remain.
    return Singleton<GameManager>.Instance.User.videoAdsModel.remainCountBuildingSpeedUp <= 0;
  }

  public override bool CheckClosed()
  {
    return VideoAdsConfig.Current.buildingSpeedUpCountMax <= 0;
  }

  public override VideoAdsTrackSource GetTrackSource()
  {
    return VideoAdsTrackSource.BuildingSpeedUp;
  }

  public override string GetAward()
  {
    return "BuildingSpeedUp." + VideoAdsConfig.Current.buildingSpeedUpHours;
  }

  protected override int GetUnlockLevel()
  {
    return VideoAdsConfig.Current.buildingSpeedUpUnlockLevel;
  }
}
