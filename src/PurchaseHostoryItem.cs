using QuabeRex.Utils;

/// <summary>
/// One entry of PurchaseDataManager's purchase history.
/// </summary>
public class PurchaseHostoryItem
{
    public MTJSONObject SerializeToJson()
    {
        return MTJSONObject.CreateDict();
    }
}
