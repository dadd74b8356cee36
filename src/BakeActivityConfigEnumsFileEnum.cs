/// <summary>
/// Names the tables in the bake activity file.
/// </summary>
public enum BakeActivityConfigEnumsFileEnum
{
	BakeActivityStatic,
	BakeActivityCommonConf,
	BakeActivityAwards,
	BakeActivityCakeGroup,
	BakeActivityCakeGroupWeight,
}
