/// <summary>
/// NPC group keys: a daily pass range, a pillow-per-mission range and a refresh speed.
/// </summary>
public enum KeyToyCarActivityNPCGroupEnum
{
	minDailyPass,
	maxDailyPass,
	minPillowCountPerMission,
	maxPillowCountPerMission,
	refreshSpeed,
}
