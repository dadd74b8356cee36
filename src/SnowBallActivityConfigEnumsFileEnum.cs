/// <summary>
/// Names the six snowball activity configuration tables, from static through rank award.
/// </summary>
public enum SnowBallActivityConfigEnumsFileEnum
{
	SnowBallStaticConf,
	SnowBallLevelConf,
	SnowBallUserCategoryConf,
	SnowBallNpcDataConf,
	SnowBallScoreConf,
	SnowBallRankAwardConf,
}
