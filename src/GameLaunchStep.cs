/// <summary>
/// Steps of GameManager's launch, in run order; reported to the tracker as they begin.
/// </summary>
public enum GameLaunchStep
{
    LoadAB,
    LoadConfig,
    InitGame,
    InitSoundManager,
    InitPathHolder,
    InitCheat,
    InitUser,
    InitTutorManager,
    InitPurchaseSystem,
    InitBanCheck,
    InitUpdateABAssetsOrder,
    InitTimeManager,
    InitActivityManager,
    InitSocial,
    InitPromotionManager
}
