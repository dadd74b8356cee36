/// <summary>
/// Points where promotions are checked.
/// </summary>
public enum PromotionCheckPoint
{
    MapScene,       // 进主界面
    DiamondShop,    // 点击diamondshop按钮
}
