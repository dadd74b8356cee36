/// <summary>
/// Places in the game where an interstitial ad can be shown.
/// </summary>
public enum AdsPosition
{
    LevelWin
}
