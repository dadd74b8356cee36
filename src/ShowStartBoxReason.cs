/// <summary>
/// From fromTask (0) to fromChristmasShopBox (5) the values are implicit, then 7, then 9. Later
/// entries count on from 9, so fromBalloonActivity is 10.
/// </summary>
public enum ShowStartBoxReason
{
    fromTask,//地图挑战，
    fromMapButton,//地图游戏按钮
    fromPriorLevel,//上一关失败后，到地图点击游戏按钮 
    fromCurrentFailedLevel,//游戏内，点击diamondshop/booster，回到地图点击游戏按钮
    otherReason,//如果需要弹真正的startbox
	fromChristmasShopBox,//如果是活动礼包界面发起startbox
	/// <summary>
	/// Pinned to 7; 6 and 8 are not used.
	/// </summary>
	keepSameReason = 7,//保持原有原因
	/// <summary>
	/// Pinned to 9; every value after this counts up from it, so an entry inserted above renumbers
	/// all that follow.
	/// </summary>
	fromFoodTruckActivity = 9,//美食车活动跳转至LevelStartbox
    fromBalloonActivity,// 气球活动跳转至LevelStartbox
    fromLuckyStreakActivity,// 幸运之星活动跳转至LevelStartbox
    fromBeachActivity,//沙滩活动跳转至LevelStartbox
    fromFindDucksActivity,//找鸭子活动跳转至LevelStartbox
    fromToyCarRacingActivity,//玩具赛车活动跳转至LevelStartbox
    fromBakeActivity,//烤蛋糕活动跳转至LevelStartbox
    fromHalloweenActivity,//万圣节活动跳转至LevelStartbox
	fromGuitarStreakActivity,//吉他串串活动跳转至LevelStartbox
    fromSnowBallActivity,//雪球活动跳转至LevelStartbox
    fromChristmasLoginActivity, //圣诞登陆活动跳转至LevelStartbox
    fromGameBoardActivity, //跳棋活动跳转至LevelStartbox
    fromTimeLimitedDecorActivity, //时间限定活动跳转至LevelStartbox

}
