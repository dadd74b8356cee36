/*
 * Cooldown video button on the extra-moves popup; a completed video restarts the Add5 cooldown and
 * grants the moves through the parent AddFiveStep.
 */
using QuabeRex;
using UnityEngine;

public class AdsButtonColdDownAdd5 : AdsButtonColdDown
{
  protected override string placement
  {
    // Index 0 or no user gives EXTRA_MOVES alone; otherwise the index is appended.
    get { return "EXTRA_MOVES" + (Singleton<GameManager>.Instance.User != null && Singleton<GameManager>.Instance.User.videoAdsModel.adsConfigIndex != 0 ? Singleton<GameManager>.Instance.User.videoAdsModel.adsConfigIndex.ToString() : string.Empty); }
  }

  protected override int NextResetTime()
  {
    return Singleton<GameManager>.Instance.User.videoAdsModel.nextResetTimeAdd5;
  }

  public override void ShowOver(bool succ)
  {
    base.ShowOver(succ);

    if (succ)
    {
      TrackReward();
      Singleton<GameManager>.Instance.User.videoAdsModel.ResetTimeAdd5();

      // The button must sit under an AddFiveStep, which ignores the call while sliding or after
      // confirming.
      GetComponentInParent<AddFiveStep>().OnAdd5MovesAds();
    }
  }

  protected override bool CheckAddFiveNotFirstTime()
  {
    // True once the level log records an add-five use.
    return LevelController.Current.levelLog.addFiveStep != 0;
  }

  public override bool CheckClosed()
  {
    return !VideoAdsConfig.Current.addFiveAdsOpen;
  }

  public override VideoAdsTrackSource GetTrackSource()
  {
    return VideoAdsTrackSource.AddFive;
  }

  public override string GetAward()
  {
    return UserModel.GetSystemId(SysteItemType.Prop, PropsType.Add5Moves) + ".1";
  }

  protected override int GetUnlockLevel()
  {
    return VideoAdsConfig.Current.AddFiveUnlockLevel;
  }
}
