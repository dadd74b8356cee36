namespace QuabeRex.Purchase
{
    /// <summary>
    /// One product sold through the store: its store id, its price in the config and its kind.
    /// </summary>
    public class MTIPurchasePlatformItem
    {
        public string id;
        public float defaultPrice;
        public MTIPurchasePlatformItemType type;

        public MTIPurchasePlatformItem(string id, float defaultPrice, MTIPurchasePlatformItemType type)
        {
            this.id = id;
            this.defaultPrice = defaultPrice;
            this.type = type;
        }
    }
}
