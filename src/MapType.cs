/// <summary>
/// InValid is -1, so House is 0 and the maps that follow count up from it.
/// </summary>
public enum MapType
{
    InValid=-1,
    House,              // 主基地
    Island,             // 沙滩活动地图
    BeachParty,         // 老版沙滩活动地图
    Halloween,          // 万圣节活动地图
    Downtown,           // 市镇
	house1,             // 主基地1 时间限定装饰活动house1
	house2              // 主基地2 时间限定装饰活动house2
}
