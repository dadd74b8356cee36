/// <summary>
/// A single member that names the ObjectNameConfig configuration table.
/// </summary>
public enum MapObjectNameConfEnumsFileEnum
{
	ObjectNameConfig,
}
