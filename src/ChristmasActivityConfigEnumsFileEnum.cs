/// <summary>
/// Names the tables in the Christmas activity file.
/// </summary>
public enum ChristmasActivityConfigEnumsFileEnum
{
	ChristmasActivity,
	ChristmasActivityCommonConf,
}
