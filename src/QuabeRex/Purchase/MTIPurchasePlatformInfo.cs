using System.Collections.Generic;

namespace QuabeRex.Purchase
{
    /// <summary>
    /// The product list handed to the store at init, keyed by store id.
    /// </summary>
    public class MTIPurchasePlatformInfo
    {
        public int version;
        public Dictionary<string, MTIPurchasePlatformItem> items = new Dictionary<string, MTIPurchasePlatformItem>();
    }
}
