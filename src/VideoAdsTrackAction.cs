/// <summary>
/// Steps of a rewarded video ad, reported to the tracker.
/// </summary>
public enum VideoAdsTrackAction
{
    ShowEntry,
    HideEntry,
    ClickEntry,
    BeginPlay,
    PlayComplete,
    PlayFailed,
    ClaimReward
}
