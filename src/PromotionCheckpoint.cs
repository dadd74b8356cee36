/// <summary>
/// Points where promotions are checked.
/// </summary>
public enum PromotionCheckPoint
{
    MapScene,       // 进主界面
    DiamondShop,    // 点击diamondshop按钮
    LevelWin,       // 关卡胜利

    // The promotions name the map scene check point (PromotionManager's) in their own words.
    HomeRefresh = MapScene,
    MainMap = MapScene,
    MainMapShop = MapScene,
    HopMapScene = MapScene,
    LandInMap = MapScene,
    AcquistionMainMap = MapScene,
    AutoPop = MapScene,
    PointOut = MapScene,
    StartGame = MapScene,
    LevelInfoLoaded = MapScene,
    OnRefreshMapButton = MapScene,
    OnLevelWin = LevelWin,
}
