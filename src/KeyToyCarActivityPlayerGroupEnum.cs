/// <summary>
/// Player group keys: a daily minimum pass count plus four NPC group slots.
/// </summary>
public enum KeyToyCarActivityPlayerGroupEnum
{
	DailyMinPassCount,
	NPCGroup1,
	NPCGroup2,
	NPCGroup3,
	NPCGroup4,
}
