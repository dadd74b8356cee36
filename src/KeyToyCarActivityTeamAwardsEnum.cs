/// <summary>
/// A single key, awards, for a toy car team award row.
/// </summary>
public enum KeyToyCarActivityTeamAwardsEnum
{
	awards,
}
