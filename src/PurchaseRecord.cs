/*
 * Describes one in-app purchase by its timestamp, player level, price and product identifiers,
 * saved to and restored from JSON under matching keys.
 */
using QuabeRex.Utils;



/// <summary>
/// 记录玩家通过IAP购买的商品
/// </summary>
public class PurchaseRecord
{

    public static string PurchaseRecordUpdateEvent = "PurchaseRecordUpdate";


    /// <summary>
    /// Empty record for DeserializeFromJson to fill.
    /// </summary>
    public PurchaseRecord() { }

    /// <summary>
    /// Stamps the record with the current UTC timestamp; defaultPrice is cast to int, so any
    /// fraction is dropped.
    /// </summary>
    public PurchaseRecord(IAPItem item, int level)
    {
        _time = TimeUtil.GetUTCTimestamp(true);
        _level = level;
        _iapKey = item.iapKey;
        _iapId = item.iapID;
        _price = (int)item.defaultPrice;
    }

    private long _time;
    public long Time
    {
        get { return _time; }
    }

    private int _level;
    public int Level
    {
        get { return _level; }
    }

    private int _price;
    public int Price
    {
        get { return _price; }
    }

    private string _iapId;
    public string IapId
    {
        get { return _iapId; }
    }

    private string _iapKey;
    public string IapKey
    {
        get { return _iapKey; }
    }

	/// <summary>
	/// Reads back every key SerializeToJson writes, using the same names; unlike the GetInt calls
	/// used elsewhere, no default is given for a missing key.
	/// </summary>
	public void DeserializeFromJson (MTJSONObject curJson)
    {
        _time = curJson["time"].l;
        _level = curJson["level"].i;
        _price = curJson["price"].i;

        _iapId = curJson["iapId"].s;
        _iapKey = curJson["iapKey"].s;
    }

    public MTJSONObject SerializeToJson ()
    {
		MTJSONObject result = MTJSONObject.CreateDict ();

        result.Set("time", _time);
        result.Set("level", _level);
        result.Set("price", _price);

        result.Set("iapId", _iapId);
        result.Set("iapKey", _iapKey);
		
        return result;
    }
}
