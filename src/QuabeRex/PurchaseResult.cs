namespace QuabeRex
{
    /// <summary>
    /// A checked purchase: the billing server's code (0 = paid) and the store id of the item.
    /// </summary>
    public class PurchaseResult
    {
        /// <summary>
        /// The code of a paid purchase, under the names the promotions compare with.
        /// </summary>
        public const int RESULT_BILLING_OK = (int)PurchaseResultCode.SUCCESS;

        public static class ResultCode
        {
            public const int Success = (int)PurchaseResultCode.SUCCESS;
        }

        public int code;
        public string iapKey;

        public PurchaseResult(int code, string iapKey)
        {
            this.code = code;
            this.iapKey = iapKey;
        }
    }
}
