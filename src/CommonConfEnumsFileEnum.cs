/// <summary>
/// Names the file that holds the common settings table.
/// </summary>
public enum CommonConfEnumsFileEnum
{
	CommonConf,
}
