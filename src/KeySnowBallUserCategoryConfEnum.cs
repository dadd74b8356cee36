/// <summary>
/// Keys for a snowball player category, with its daily pass count and NPC groups.
/// </summary>
public enum KeySnowBallUserCategoryConfEnum
{
	playerCategory,
	DailyPassCount,
	NPCGroups,
}
