/// <summary>
/// Why an interstitial ad whose conditions held was not played.
/// </summary>
public enum InterstitialAdsFailedReason
{
    None,
    NetworkNotReachable,
    NotReady
}
