/// <summary>
/// Steps of an interstitial ad, reported to the tracker.
/// </summary>
public enum InterstitialAdsTrackAction
{
    ConditionSatisified,
    ConditionSatififiedButNotPlay,
    BeginPlay,
    PlayOver,
    ClickToStore
}
