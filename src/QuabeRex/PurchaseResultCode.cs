namespace QuabeRex
{
    /// <summary>
    /// Codes of a purchase result as the billing check server gives them.
    /// </summary>
    public enum PurchaseResultCode
    {
        SUCCESS = 0,
        UNPAID = 1,
        INVALID = 2
    }
}
