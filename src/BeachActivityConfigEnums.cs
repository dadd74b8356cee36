/// <summary>
/// Names the tables of the beach activity file, in the order BeachActivityConfig reads them:
/// common settings, levels, awards, Tiffany's stand points.
/// </summary>
public static class BeachActivityConfigEnums
{
	public static readonly string[] fileNames = new string[] { "BeachActivityCommonConf", "BeachActivityLevels", "BeachActivityAwards", "BeachActivityTiffanyStandPoint" };
}
