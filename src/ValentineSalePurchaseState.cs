/// <summary>
/// Whether the valentine sale's gift was bought, saved by number in its user model.
/// </summary>
public enum ValentineSalePurchaseState
{
    NOT_PURCHASED = 0,
    PURCHASED = 1
}
