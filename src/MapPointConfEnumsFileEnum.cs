/// <summary>
/// Names three map point tables: points, talks and click feedback.
/// </summary>
public enum MapPointConfEnumsFileEnum
{
	MapPointConfig,
	TalkConfig,
	ClickFeedbackConfig,
}
