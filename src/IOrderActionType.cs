/// <summary>
/// Kind of an order action; OrderActionManager keeps one action per value and runs them from the
/// lowest value up, so the order here is the order in which the map shows its popups.
/// </summary>
public enum IOrderActionType
{
    None = 0,
    UserData,
    Purchase,
    DeepLinkAward,
    FacebookConnectAward,
    VersonUpdateMailBox,
    ImportantMsg,
    CrossMapTask,
    ChristmasOverCutscene,
    ValentineBird,
    ValentineColdDownAward,
    UnlockProp,
    UnlockPropUnlimited,
    TaskUpdateShow,
    EditSkin,
    DailyBonus,
    Activity,
    Promotion,
    EvaluationBox,
    Max,
}
