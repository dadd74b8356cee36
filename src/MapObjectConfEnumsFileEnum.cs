/// <summary>
/// Names four map object tables: objects, skins, skin info and skin groups.
/// </summary>
public enum MapObjectConfEnumsFileEnum
{
	ObjectConfig,
	SkinConfig,
	SkinInfoConfig,
	SkinGroupConfig,
}
