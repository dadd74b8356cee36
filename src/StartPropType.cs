/// <summary>
/// Count equals the number of start props above it (4, counting None).
/// </summary>
public enum StartPropType
{
	None = 0,
	Stripe,			//	START1：横条特效
	Square,			//	START2：方块
	ColorBomb,		//	START3：彩色炸弹
	Count
}
