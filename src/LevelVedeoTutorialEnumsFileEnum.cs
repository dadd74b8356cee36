/// <summary>
/// A single member that names the LevelVideoTutorial configuration file.
/// </summary>
public enum LevelVedeoTutorialEnumsFileEnum
{
	LevelVideoTutorial,
}
