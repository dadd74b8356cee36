/// <summary>
/// Global snowball setting keys: level bounds, streak cap, scoring, operation count and the opening
/// cutscene.
/// </summary>
public enum KeySnowBallStaticConfEnum
{
	maxLv,
	beginLv,
	streakMax,
	addScore,
	addNpcCategory,
	perSnowScore,
	operateCount,
	beginCutscenePath,
}
