/// <summary>
/// Names the columns of the map task table.
/// </summary>
public enum KeyTaskConfigEnum
{
	//地图任务配置表
	active,
	groupPre,
	icon,//图标
	star,//花费星星
	buildTime,//建造时间
	buildFree,
	sBuildCSID,
	eBuildCSID,
	buildIcon,//建造时小立绘
	localMailWhenFinish,
	areaId,
	unLockCharactor,
	unLockFunFact,
	NAME,//名字
}
