/// <summary>
/// A single member that names the langConf configuration file.
/// </summary>
public enum LangConfEnumsFileEnum
{
	langConf,
}
