/// <summary>
/// Level skin themes: Normal, which is the zero default, or Halloween.
/// </summary>
public enum LevelSkinType
{
	Normal,
	Halloween
}
