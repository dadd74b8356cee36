using System;
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// Boosters the player may use without spending them until a time runs out, one per StartPropType.
/// </summary>
public class UnlimitedStartPropModel : IDataModel
{
    /// <summary>
    /// The unlimited time of one booster: it lasts until endTime (UTC seconds).
    /// </summary>
    public class UnlimitedItemModel
    {
        public StartPropType type;
        public long endTime;

        public UnlimitedItemModel(StartPropType type)
        {
            this.type = type;
        }

        /// <summary>
        /// Seconds left, 0 when not running.
        /// </summary>
        public double remainTime
        {
            get { return Math.Max(0L, endTime - TimeUtil.GetUTCTimestamp(true)); }
        }
    }

    private UserModel _user;
    private Dictionary<StartPropType, UnlimitedItemModel> _items = new Dictionary<StartPropType, UnlimitedItemModel>();

    public UnlimitedItemModel GetItem(StartPropType type)
    {
        UnlimitedItemModel item;
        if (!_items.TryGetValue(type, out item))
        {
            item = new UnlimitedItemModel(type);
            _items.Add(type, item);
        }
        return item;
    }

    /// <summary>
    /// Adds seconds of unlimited use; time still running is extended.
    /// </summary>
    public void AddTime(StartPropType type, int seconds)
    {
        UnlimitedItemModel item = GetItem(type);
        item.endTime = Math.Max(item.endTime, TimeUtil.GetUTCTimestamp(true)) + seconds;
    }

    public void SetUserModel(UserModel user)
    {
        _user = user;
    }

    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        foreach (KeyValuePair<StartPropType, UnlimitedItemModel> pair in _items)
        {
            if (pair.Value.endTime > 0)
            {
                json.Set(pair.Key.ToString(), pair.Value.endTime);
            }
        }
        return json;
    }

    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        _items.Clear();
        foreach (KeyValuePair<string, MTJSONObject> pair in jsonData.dict)
        {
            StartPropType prop;
            if (Enum.TryParse(pair.Key, out prop))
            {
                GetItem(prop).endTime = pair.Value.l;
            }
        }
    }

    public void Reset()
    {
        _items.Clear();
    }

    public string GetMainKey()
    {
        return "unlimitedStartProps";
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    public void ChangeUID()
    {
    }
}
