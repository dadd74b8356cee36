using QuabeRex.Utils;

/// <summary>
/// Saved progress of the find-the-ducks event: ducks found (and still to fly to the counter),
/// ducks found today, rewards taken (one per five ducks) and the daily reset time.
/// </summary>
public class FindDucksActivityUserModel : ActivityUserModel
{
    public int ducksCount;              // ducks that reached the counter
    public int ducksCache;              // ducks found but not yet flown to the counter
    public int ducksCountOneDay;
    public bool hasAlertedMaxDuckCount;
    public int awardReceivedCount;
    public long lastPutDucksTime;       // when the ducks of the day were put on the map
    public bool isOncePlayedLevel;

    public override void Reset()
    {
        base.Reset();
        ducksCount = 0;
        ducksCache = 0;
        ducksCountOneDay = 0;
        hasAlertedMaxDuckCount = false;
        awardReceivedCount = 0;
        lastPutDucksTime = 0;
        isOncePlayedLevel = false;
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        MTJSONObject json = base.SerializeToJson(clear);
        json.Add("ducksCount", ducksCount);
        json.Add("ducksCache", ducksCache);
        json.Add("ducksCountOneDay", ducksCountOneDay);
        json.Add("hasAlertedMaxDuckCount", hasAlertedMaxDuckCount);
        json.Add("awardReceivedCount", awardReceivedCount);
        json.Add("lastPutDucksTime", lastPutDucksTime);
        json.Add("isOncePlayedLevel", isOncePlayedLevel);
        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            ducksCount = data.GetInt("ducksCount", 0);
            ducksCache = data.GetInt("ducksCache", 0);
            ducksCountOneDay = data.GetInt("ducksCountOneDay", 0);
            hasAlertedMaxDuckCount = data.GetBool("hasAlertedMaxDuckCount", false);
            awardReceivedCount = data.GetInt("awardReceivedCount", 0);
            lastPutDucksTime = data.GetLong("lastPutDucksTime", 0);
            isOncePlayedLevel = data.GetBool("isOncePlayedLevel", false);
        }
    }
}
