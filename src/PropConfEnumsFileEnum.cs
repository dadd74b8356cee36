/// <summary>
/// A single member that names the PropConf configuration file.
/// </summary>
public enum PropConfEnumsFileEnum
{
	PropConf,
}
