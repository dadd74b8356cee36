/// <summary>
/// A single member that names the LevelSetConf configuration file.
/// </summary>
public enum LevelSetConfEnumsFileEnum
{
	LevelSetConf,
}
