using QuabeRex.Utils;

/// <summary>
/// Which picture the loading screen shows (-1 before the first) and how many play-time packages it
/// has covered.
/// </summary>
public class LoadingTipsStatus
{
    public int SkinIndex = -1;
    public int SkinChangedTimes;

    public void Reset()
    {
        SkinIndex = -1;
        SkinChangedTimes = 0;
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Set("skinIndex", SkinIndex);
        json.Set("skinChangedTimes", SkinChangedTimes);
        return json;
    }

    public void DeserializeFromJson(MTJSONObject json)
    {
        SkinIndex = json.GetInt("skinIndex", SkinIndex);
        SkinChangedTimes = json.GetInt("skinChangedTimes", SkinChangedTimes);
    }
}
