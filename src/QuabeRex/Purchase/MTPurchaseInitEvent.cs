namespace QuabeRex.Purchase
{
    /// <summary>
    /// Steps of the store's initialisation, raised as MTPurchaseManager.InitEvent.
    /// </summary>
    public enum MTPurchaseInitEvent
    {
        Start,
        Succ,
        Failed
    }
}
