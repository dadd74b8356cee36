/// <summary>
/// Steps of the level reward screen for each kind of level: coming in, waiting for a tap, going out.
/// </summary>
public enum UIRewardState
{
    ScreenIn,
    ScreenStill,
    ScreenOut,
    ScreenInBonus,
    ScreenStillBonus,
    ScreenOutBonus,
    ScreenInFindDuck,
    ScreenStillFindDuck,
    ScreenOutFindDuck,
    ScreenInBake,
    ScreenStillBake,
    ScreenOutBake,
    ScreenInSnowBall,
    ScreenStillSnowBall,
    ScreenOutSnowBall,
}
