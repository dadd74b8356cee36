/// <summary>
/// Personal award tier keys that pair a score with its awards.
/// </summary>
public enum KeyToyCarActivityPersonalAwardsEnum
{
	score,
	awards,
}
