/// <summary>
/// Names the tables in the find ducks activity file.
/// </summary>
public enum FindDucksActivityConfigEnumsFileEnum
{
	FindDucksStaticConf,
}
