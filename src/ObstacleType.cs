/// <summary>
/// None means the cell has no obstacle.
/// </summary>
public enum ObstacleType
{
    None,           // 无障碍物
	Pretzel,        // 椒盐脆饼
    Bubble,         // 气泡
    Chain,          // 铁链
    Container,      // 收集桶
    IceBlock,        // 冰块
}
