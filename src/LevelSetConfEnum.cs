/// <summary>
/// Level setting keys: rewards, hint interval, tutor switch, maximum opened level and the
/// color-bomb trigger flag.
/// </summary>
public enum LevelSetConfEnum
{
	PassLevelReward,
	BombReward,
	hintInterval,
	OpenTutor,
	maxOpenedLevel,
	IsColorBombTirggerByBomb,
}
