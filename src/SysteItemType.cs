/// <summary>
/// Kinds of things the player can own or be given. The number is the "type" of prop rows and
/// award rows in configs and saves (1 start prop, 2 prop, as PropBuyInfo uses them) and the first
/// part of system ids and mail attachments ("type-subType-num").
/// </summary>
public enum SysteItemType
{
    StartProp = 1,                          // boosters, subType StartPropType
    Prop = 2,                               // in-level props, subType PropsType
    Diamond = 3,                            // coins
    Energy = 4,                             // lives
    UnlimitEnergy = 5,                      // seconds of unlimited lives
    Star = 6,
    Skin = 7,                               // subType is the skin key "id_index"
    UnlimitedStartProp = 8,                 // seconds of an unlimited booster, subType StartPropType
    AutoStartProp = 9,                      // level-start bombs of an activity, subType AutoStartPropType
    BeachActivityEnergy = 10,
    HalloweenActivityEnergy = 11,
    TimeLimitedDecorActivityInspiration = 12,
}
