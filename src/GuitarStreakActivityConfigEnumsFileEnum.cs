/// <summary>
/// Names the tables in the guitar streak activity file.
/// </summary>
public enum GuitarStreakActivityConfigEnumsFileEnum
{
	GuitarStreakStaticConf,
}
