/// <summary>
/// Names the tables in the common activity file.
/// </summary>
public enum ActivityCommonConfigEnumsFileEnum
{
	ActivityMapItem,
}
