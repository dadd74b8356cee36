/// <summary>
/// How a day of the daily bonus row is drawn: a day still to come, a day already claimed, and
/// today's box, which opens to show its rewards.
/// </summary>
public enum DailyBonusRewardItemState
{
    Lock,
    Unlock,
    Active,
}
