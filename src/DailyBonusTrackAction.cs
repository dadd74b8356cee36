/// <summary>
/// Steps of the daily bonus box, reported to the tracker.
/// </summary>
public enum DailyBonusTrackAction
{
    ShowBox,
    HideBox,
    ClaimReward
}
