/// <summary>
/// Keys for a snowball score tier: the needed score, award type, rewards, skins and icons.
/// </summary>
public enum KeySnowBallScoreConfEnum
{
	grade,//组
	needScore,
	awardType,
	completeRewards,
	awards,
	completeTaskSkins,
	completeTaskIcon,
	skins,
	icon,
}
