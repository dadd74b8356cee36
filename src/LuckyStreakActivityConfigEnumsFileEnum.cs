/// <summary>
/// Names the LuckyStreak static and rewards configuration tables.
/// </summary>
public enum LuckyStreakActivityConfigEnumsFileEnum
{
	LuckyStreakStaticConf,
	LuckyStreakRewardsConf,
}
