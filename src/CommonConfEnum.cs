/// <summary>
/// Names the keys of the common settings table.
/// </summary>
public enum CommonConfEnum
{
	/// <summary>
	/// These members name the keys of the common settings table. Their numeric values follow their
	/// order, so inserting a member shifts the value of every member after it.
	/// </summary>
	energyMax,
	recoverInterval,
	initCash,
	diamondPriceOfFullEnergy,
	facebookConnectBoxDiamondAward,
	facebookConnectBoxAutoInterval,
	facebookConnectBoxAutoLevel,
	mapAutoBoxesOrder,
	cameraWaitTime,
	dailyBonuesEnableLevel,
	dailyBonusTimeFirstDayMinutes,
	dailybonusTimeIntervalMinutes,
	buildTimeLength,
	buildTimeCost,
	GooglePlay,
	levelEndBonusGold,
	levelEndBonusAwards,
	VisitingGeneratedRandomNameCount,
	VisitingGeneratedRandomLockSkinMaxCount,
	FirstPromotionComeOutLevel,
	FirstPromotionComeOutDay,
	FirstPromotionComeOutCoins,
	OtherPromotionComeOutLevel,
	OtherPromotionComeOutDay,
	OtherPromotionComeOutCoins,
	SRVersion_GooglePlay,
	VideoAdsNewPlayerGroups,
}
