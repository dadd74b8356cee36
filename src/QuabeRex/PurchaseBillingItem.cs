namespace QuabeRex
{
    /// <summary>
    /// A store purchase waiting for the billing server's check.
    /// </summary>
    public class PurchaseBillingItem
    {
        public string iapId;
        public string transactionId;
        public string receipt;
        public int checkCount;

        public PurchaseBillingItem(string iapId, string transactionId, string receipt)
        {
            this.iapId = iapId;
            this.transactionId = transactionId;
            this.receipt = receipt;
        }
    }
}
