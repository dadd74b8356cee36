/// <summary>
/// Names the tables in the daily bonus file.
/// </summary>
public enum DailyBonusEnumsFileEnum
{
	DailyBonus,
	DailyBonusCutscene,
}
