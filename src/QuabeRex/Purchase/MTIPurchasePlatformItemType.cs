namespace QuabeRex.Purchase
{
    /// <summary>
    /// Kind of a store product, numbered as the IAP config's "type" column.
    /// </summary>
    public enum MTIPurchasePlatformItemType
    {
        Consumable = 0,
        NonConsumable = 1,
        Subscription = 2
    }
}
