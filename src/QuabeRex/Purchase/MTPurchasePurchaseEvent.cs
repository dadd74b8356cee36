namespace QuabeRex.Purchase
{
    /// <summary>
    /// Steps of one purchase, raised as MTPurchaseManager.PurchaseEvent.
    /// </summary>
    public enum MTPurchasePurchaseEvent
    {
        Start,
        StorePaid,
        StoreFailed,
        ServerChecked,
        ServerCheckTimeout
    }
}
