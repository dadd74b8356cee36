/// <summary>
/// Two keys that pair a snowball rank with its awards.
/// </summary>
public enum KeySnowBallRankAwardConfEnum
{
	rank,
	awards,
}
