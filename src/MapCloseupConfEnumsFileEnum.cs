/// <summary>
/// A single member that names the Closeup map configuration table.
/// </summary>
public enum MapCloseupConfEnumsFileEnum
{
	Closeup,
}
