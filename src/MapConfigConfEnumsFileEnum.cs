/// <summary>
/// A single member that names the MapConfig configuration table.
/// </summary>
public enum MapConfigConfEnumsFileEnum
{
	MapConfig,
}
