/// <summary>
/// Payment source passed with each purchase.
/// </summary>
public enum PaySourceVia
{
    /// <summary>
    /// None means the purchase has no tagged source.
    /// </summary>
    None,
    AddFiveStep,            //支付源 AddFive
    BuyPropItem,            //支付道具
    EnergyBox,              //Energy box
    UserBar,                //UserBar
    SpeedUp,                //2x
    BuySkin,                //皮肤购买
    GiftBox,                //限时礼包购买
    SaveMoneyActivityBox,   //存钱罐活动礼包购买
    BeachActivityBuyEnergyBox, //沙滩活动礼包购买
	HalloweenActivityBuyEnergyBox, //万圣节活动礼包购买
	ThanksGivingSaleBox, // 感恩节促销活动礼包购买
	NewYearGiftBox,//春节促销活动礼包
	ChristmasSaleBox,//圣诞节促销活动礼包
	WinterSaleBox,//冬装促销活动礼包
    ValentineSaleBox,//情人节促销活动礼包
	/// <summary>
	/// The Combination entries each mark a separate bundle sale.
	/// </summary>
	CombinationTeaSaleBox,//组合促销茶房促销活动礼包
	CombinationSofaSaleBox,//组合促销沙发促销活动礼包
	CombinationClockSaleBox,//组合促销布谷鸟钟促销活动礼包
	CombinationPackageSaleBox,//组合促销12套装促销活动礼包
} 
