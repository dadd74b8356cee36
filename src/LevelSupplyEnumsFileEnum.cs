/// <summary>
/// A single member that names the LevelSupply configuration file.
/// </summary>
public enum LevelSupplyEnumsFileEnum
{
	LevelSupply,
}
