/// <summary>
/// Names the tables of the Halloween activity file, in the order HalloweenActivityConfig reads
/// them: common settings, levels, awards, active points.
/// </summary>
public static class HalloweenActivityConfigEnums
{
	public static readonly string[] fileNames = new string[] { "HalloweenActivityCommonConf", "HalloweenActivityLevels", "HalloweenActivityAwards", "HalloweenActivityPoints" };
}
