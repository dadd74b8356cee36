using System;
using QuabeRex.Utils;

/// <summary>
/// One reward: a kind, the sub kind (a PropsType, StartPropType or AutoStartPropType for props, the
/// skin key for skins, 0 otherwise), an amount and where it came from. Sub kinds go through
/// UserModel.GetSystemItemSubtype, so equal sub kinds are the same object.
/// </summary>
[Serializable]
public class SystemAwardItem
{
    public SysteItemType type;
    public object subType;
    public int num;
    public TrackGotSource trackSource = TrackGotSource.none;

    public SystemAwardItem(SysteItemType type, object subType, int num)
    {
        this.type = type;
        this.subType = UserModel.GetSystemItemSubtype(type, subType == null ? null : subType.ToString());
        this.num = num;
    }

    /// <summary>
    /// A copy that can be changed without touching the original.
    /// </summary>
    public SystemAwardItem(SystemAwardItem other)
    {
        type = other.type;
        subType = other.subType;
        num = other.num;
        trackSource = other.trackSource;
    }

    /// <summary>
    /// Reads a config or save row: "type" (number or name), "subType", "num" and the optional
    /// "trackSource".
    /// </summary>
    public SystemAwardItem(MTJSONObject json)
    {
        MTJSONObject typeJson = json.Get("type");
        type = ParseType(typeJson == null ? null : typeJson.s);
        subType = UserModel.GetSystemItemSubtype(type, json.GetString("subType", string.Empty));
        num = json.GetInt("num", 0);
        trackSource = (TrackGotSource)json.GetInt("trackSource", (int)TrackGotSource.none);
    }

    /// <summary>
    /// Reads a mail attachment "type-subType-num", e.g. "5-1-30".
    /// </summary>
    public SystemAwardItem(string attachment, TrackGotSource source)
    {
        string[] parts = attachment.Split('-');
        type = ParseType(parts[0]);
        subType = UserModel.GetSystemItemSubtype(type, parts.Length > 1 ? parts[1] : string.Empty);
        int.TryParse(parts[parts.Length - 1], out num);
        trackSource = source;
    }

    private static SysteItemType ParseType(string text)
    {
        SysteItemType value;
        if (!string.IsNullOrEmpty(text) && Enum.TryParse(text.Trim(), true, out value))
        {
            return value;
        }
        return default(SysteItemType);
    }

    /// <summary>
    /// The amount as shown on reward views: times for unlimited lives and boosters, else the
    /// number.
    /// </summary>
    public string numToString()
    {
        if (type == SysteItemType.UnlimitEnergy || type == SysteItemType.UnlimitedStartProp)
        {
            return UserInfo.FormatUnlimitedTime(num);
        }
        return num.ToString();
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Set("type", (int)type);
        json.Set("subType", subType.ToString());
        json.Set("num", num);
        json.Set("trackSource", (int)trackSource);
        return json;
    }
}
