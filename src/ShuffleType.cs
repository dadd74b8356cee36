/// <summary>
/// Shuffle rules; the last two make sure elements land in given places.
/// </summary>
public enum ShuffleType
{
	Normal,								//	正常洗牌，随机分配相邻关系
	ContainCellsUnderCurtains,			//	保证洗牌后在窗帘下有element
	ContainCellsUnderPlanks 			//	保证洗牌后边角有element
}
