/// <summary>
/// Why a rewarded video entry is hidden.
/// </summary>
public enum VideoAdsTrackHideEntryReason
{
    None,
    NotReady,
    NetworkNotReachable,
    AdsNotOpen,
    HasPaid,
    InstallDayLimit,
    LevelNotEnough,
    IsLowMemoryDevice,
    CountEnough,
    GlobalCountEnough,
    Countdown,
    AllTaskComplete,
    TaskAnimationBlock,
    AddFiveNotFirstTime,
    Closed
}
