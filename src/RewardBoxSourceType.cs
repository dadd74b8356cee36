/// <summary>
/// Source of a reward box; None means no source.
/// </summary>
public enum RewardBoxSourceType
{
    None,
    DailyBonus,   //日常奖励来源
    Gift,         // 半折永久摩天轮来源  
    BonusGift,     //限时的钻石礼包
    BalloonActivity, //气球活动
    BeachActivity,  //沙滩活动

    DeepLink,//Deeplink
    ToyCarActivity, //玩具赛车活动
    BakingActivity, //烤蛋糕活动
    HalloweenActivity,//万圣节活动
    SnowBallActivity,//雪球活动
    BoardGameActivity,//跳棋活动
	ChristmasLoginActivity,//圣诞登陆活动

	ChristmasSale,//圣诞节促销
	ValentineSale,//情人节促销
}
