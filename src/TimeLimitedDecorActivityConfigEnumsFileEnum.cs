/// <summary>
/// Names the tables in the time-limited decoration activity file.
/// </summary>
public enum TimeLimitedDecorActivityConfigEnumsFileEnum
{
	TLDActivityHouseConf,
	TLDActivityObjConf,
	TLDActivityCommonConf,
	TLDActivityCutsceneConf,
	TLDActivityFeedBack,
}
