/// <summary>
/// Names the map task and event configuration tables.
/// </summary>
public enum MapTaskConfEnumsFileEnum
{
	TaskConfig,
	EventConfig,
}
