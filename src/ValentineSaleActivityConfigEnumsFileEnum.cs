/// <summary>
/// Names the tables in the Valentine sale activity file.
/// </summary>
public enum ValentineSaleActivityConfigEnumsFileEnum
{
	ValentineSaleStaticConf,
	ValentineBirdRewardsConf,
}
