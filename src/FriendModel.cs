using QuabeRex.Utils;

/// <summary>
/// A friend from the server's friend list: ids, name, head, level, the largest room (area id) the
/// friend has and the kinds (FriendType flags), with the times lives were last sent to and asked
/// from the friend.
/// </summary>
public class FriendModel
{
    public string uid;
    public string fbId;
    public string name;
    public int avatarId;
    public int level;
    public FriendType type;
    public long lastSendTime;
    public long lastAskTime;
    private string _maxRoom;

    /// <summary>
    /// Reads a friend object: "uid", "fbId", "name", "avatarId", "level", "maxRoom", "type" (flags),
    /// and the saved "lastSendTime" and "lastAskTime".
    /// </summary>
    public FriendModel(MTJSONObject json)
    {
        uid = json.GetString("uid", string.Empty);
        fbId = json.GetString("fbId", string.Empty);
        name = json.GetString("name", string.Empty);
        avatarId = json.GetInt("avatarId", 0);
        level = json.GetInt("level", 0);
        _maxRoom = json.GetString("maxRoom", string.Empty);
        type = (FriendType)json.GetInt("type", string.IsNullOrEmpty(fbId) ? (int)FriendType.MM : (int)FriendType.Facebook);
        lastSendTime = json.GetLong("lastSendTime", 0);
        lastAskTime = json.GetLong("lastAskTime", 0);
    }

    public string MaxRoom
    {
        get { return _maxRoom; }
    }

    public bool isFriendType(FriendType friendType)
    {
        return (type & friendType) != 0;
    }

    /// <summary>
    /// Lives can be sent to, or asked from, a friend once a day.
    /// </summary>
    public bool CanDo(FriendActionType action)
    {
        switch (action)
        {
            case FriendActionType.Send:
                return TimeManager.IsCrossDayLocal(lastSendTime);
            case FriendActionType.Ask:
                return TimeManager.IsCrossDayLocal(lastAskTime);
            default:
                return true;
        }
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Set("uid", uid);
        json.Set("fbId", fbId);
        json.Set("name", name);
        json.Set("avatarId", avatarId);
        json.Set("level", level);
        json.Set("maxRoom", _maxRoom);
        json.Set("type", (int)type);
        json.Set("lastSendTime", lastSendTime);
        json.Set("lastAskTime", lastAskTime);
        return json;
    }
}
