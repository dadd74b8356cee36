/// <summary>
/// A single member that names the AreaConfig map table.
/// </summary>
public enum MapAreaConfEnumsFileEnum
{
	AreaConfig,
}
