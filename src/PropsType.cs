/// <summary>
/// Count is not a prop; it equals the number of props above it (5, counting None), so any new prop
/// goes above it.
/// </summary>
public enum PropsType
{
	None = 0,
	Spoon,			//	START3：勺子
	Cross,			//	START1：橙色十字
    ColorBomb,		//	START2：彩色炸弹
	Add5Moves,
    Count,
}
