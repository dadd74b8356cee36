/// <summary>
/// Names the tables in the balloon activity file.
/// </summary>
public enum BalloonActivityConfigEnumsFileEnum
{
	BalloonActivityStaticConf,
	BalloonActivityCommonConf,
	BalloonActivityPlayerGroup,
	BalloonActivityNPCGroup,
	BalloonActivityBaseAwardsB,
	BalloonActivityRankAwards,
}
