/// <summary>
/// Names the columns of the guitar streak static table.
/// </summary>
public enum GuitarStreakConfigEnum
{
	beginCutscenePath_House,
	endCutscenePath_House,
}
