/// <summary>
/// Keys that pair a day count with its Valentine bird rewards.
/// </summary>
public enum KeyValentineBirdRewardsConfEnum
{
	dayCount,
	rewards,
}
