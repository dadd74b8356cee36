/// <summary>
/// Names the tables in the toy car activity file.
/// </summary>
public enum ToyCarActivityConfigEnumsFileEnum
{
	ToyCarStaticConf,
	ToyCarActivityCommonConf,
	ToyCarActivityPlayerGroup,
	ToyCarActivityNPCGroup,
	ToyCarActivityPersonalAwards,
	ToyCarActivityTeamAwards,
}
