/// <summary>
/// Kinds of activity. The server and the activity configs name an activity's type by these names.
/// </summary>
public enum ActivityType
{
    Undefined,
    DailyEvent_FoodTruck_B,
    DailyEvent_SaveMoney,
    DailyEvent_Balloon_A,
    DailyEvent_LuckyStreak,
    Summer_Event_A,
    DailyEvent_Ducks,
    feature_promotion_amazon,
    Apple_Feature_0801,
    ToyCarEvent,
    HappyCooking,
    Halloween_Event_A,
    Feature_Halloween_Blackcat,
    Feature_DayofDead,
    DailyEvent_GuitarStreak,
    ChristmasLogin,
    Feature_Thanksgiving_Sale,
    SnowballEvent,
    BoardGame,
    Feature_NewYear_Sale,
    Feature_Christmas_Sale,
    Feature_Winter_Sale,
    TimeLimitedDecor,
    ValentineSale,
    Combination_Sofa_Sale,
    Combination_Tea_Sale,
    Combination_Clock_Sale,
    Combination_Package_Sale
}
