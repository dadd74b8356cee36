/// <summary>
/// Entry of a rewarded video, reported with each video ad event.
/// </summary>
public enum VideoAdsTrackSource
{
    AddFive,
    BuildingSpeedUp,
    EnergyBox,
    LevelWin,
    Task,
    TaskReward
}
