namespace QuabeRex.Purchase
{
    /// <summary>
    /// Told when a purchase it asked for starts and how it ends.
    /// </summary>
    public interface MTPurchaseManagerPurchaseListener
    {
        void OnPurchaseStarted(string key);
        void OnPurchaseFinished(string key, MTPurchaseResult result);
    }
}
