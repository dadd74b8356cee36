/// <summary>
/// Kind of counter a CommonPropertyView shows in the player's info bar.
/// </summary>
public enum CommonPropertyViewType
{
    Gold,
    Energy,
    Star,
    TimeLimitedDecorActivityInspiration,
}
