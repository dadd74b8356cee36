/// <summary>
/// Keys for a snowball level row: the level number, snow count and score thresholds.
/// </summary>
public enum KeySnowBallLevelConfEnum
{
	level,
	snowCount,
	snowScore,
	completeScore,
}
