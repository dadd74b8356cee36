/// <summary>
/// Where something the player got came from, as reported to tracking. The number is saved with
/// pending rewards (trackSource), so new sources go at the end.
/// </summary>
public enum TrackGotSource
{
    none,
    Cheat,
    OffLine,            // lives refilled while the game was closed
    OnLine,             // lives refilled while playing
    Recharge,           // lives bought back to full
    UnLimitEnergyOver,  // topped up when unlimited lives ran out
    VideoAds,
    PropBuyBox,
    Edit,               // skin chosen in the skin editor
    DailyBonus,
    MailLocal,
    MailMt,
    MailSend,
    ImportantMsg,
    DeepLink,
    BakeActivity,
    BalloonActivity,
    BeachPartyActivity,
    ChristmasLoginActivity,
    FindDucksActivity,
    FoodTruckActivity,
    HalloweenActivity,
    SnowBallActivity,
    ToyCarActivity,
    ValentineDailyBird,
    LevelWin,
    BoardGameActivity,
}
