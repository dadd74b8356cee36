/// <summary>
/// Keys for snowball NPC data: category, count, refresh range, per-level score range and refresh
/// time.
/// </summary>
public enum KeySnowBallNpcDataConfEnum
{
	npcCategory,
	count,
	refreshMin,
	refreshMax,
	oneLevelScoreMin,
	oneLevelScoreMax,
	refreshTime,
}
