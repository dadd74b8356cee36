/// <summary>
/// Stages of the balloon event, saved by number in its user model: before the base reward, after
/// the base reward (ranking), after the ranking reward.
/// </summary>
public enum Period
{
    Period0 = 0,
    PeriodOne = 1,
    PeriodTwo = 2
}
