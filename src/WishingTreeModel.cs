using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// Visits other players paid to the player's wishing trees, which grow a ribbon per so many visits,
/// and the visits not yet shown flying in.
/// </summary>
public class WishingTreeModel : IDataModel
{
    public enum WishTreeType
    {
        House,
        Island
    }

    public const string WISHING_TREE_TAPS_COUNT_CHANGE_EVENT = "WishingTreeModel.WISHING_TREE_TAPS_COUNT_CHANGE_EVENT";    // <int> visits

    private UserModel _user;
    private Dictionary<WishTreeType, int> _visits = new Dictionary<WishTreeType, int>();

    /// <summary>
    /// Visits per tree that arrived since the tree was last seen.
    /// </summary>
    public Dictionary<WishTreeType, int> visitInfoAddDic = new Dictionary<WishTreeType, int>();

    public int GetVisitsNum(WishTreeType type)
    {
        int visits;
        _visits.TryGetValue(type, out visits);
        return visits;
    }

    /// <summary>
    /// Takes the visit count the server reports; a rise is kept as new visits to show.
    /// </summary>
    public void SetVisitsNum(WishTreeType type, int visits)
    {
        int old = GetVisitsNum(type);
        if (visits == old)
        {
            return;
        }
        _visits[type] = visits;
        if (visits > old)
        {
            int added;
            visitInfoAddDic.TryGetValue(type, out added);
            visitInfoAddDic[type] = added + visits - old;
        }
        // The tree shown is the one of the player's map.
        if (_user.CurrUser && type == GetTreeType(_user.CurrentMap))
        {
            EventManager.ExecuteEvent<int>(WISHING_TREE_TAPS_COUNT_CHANGE_EVENT, visits);
        }
    }

    public bool HasNewVisitorWishingTree(WishTreeType type)
    {
        int added;
        return visitInfoAddDic.TryGetValue(type, out added) && added > 0;
    }

    public void ResetWishingTreeLastVisibleCount(WishTreeType type)
    {
        visitInfoAddDic[type] = 0;
    }

    /// <summary>
    /// The tree of a map: the island's on the island, else the house's.
    /// </summary>
    public static WishTreeType GetTreeType(MapType map)
    {
        return map == MapType.Island ? WishTreeType.Island : WishTreeType.House;
    }

    public static WishingTreeConfig GetWishingTreeConfig(WishTreeType type)
    {
        if (type == WishTreeType.Island)
        {
            return IslandWishTreeConfig.Current;
        }
        return HouseWishTreeConfig.Current;
    }

    public static bool IsUnlock(WishTreeType type)
    {
        return IsUnlock(Singleton<GameManager>.Instance.User, type);
    }

    /// <summary>
    /// The house tree grows once its task is done, the island tree once the island map is open.
    /// </summary>
    public static bool IsUnlock(UserModel user, WishTreeType type)
    {
        if (type == WishTreeType.Island)
        {
            AreaItem entrance;
            return AreaConfig.Current.mapEntrance.TryGetValue(MapType.Island.ToString(), out entrance) && entrance.IsActive(user);
        }
        return user.IsActive(GameConfig.WISHING_TREE_UNLOCK_TASK);
    }

    public void SetUserModel(UserModel user)
    {
        _user = user;
    }

    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        MTJSONObject visits = MTJSONObject.CreateDict();
        foreach (KeyValuePair<WishTreeType, int> pair in _visits)
        {
            visits.Set(pair.Key.ToString(), pair.Value);
        }
        json.Set("visits", visits);
        if (type != UserDataSerializeType.ServerFull)
        {
            MTJSONObject added = MTJSONObject.CreateDict();
            foreach (KeyValuePair<WishTreeType, int> pair in visitInfoAddDic)
            {
                added.Set(pair.Key.ToString(), pair.Value);
            }
            json.Set("added", added);
        }
        return json;
    }

    public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
    {
        ReadCounts(jsonData.Get("visits"), _visits);
        if (type != UserDataDeserializeType.ServerOverride)
        {
            ReadCounts(jsonData.Get("added"), visitInfoAddDic);
        }
    }

    private static void ReadCounts(MTJSONObject json, Dictionary<WishTreeType, int> counts)
    {
        if (json == null || !json.isDict)
        {
            return;
        }
        counts.Clear();
        foreach (KeyValuePair<string, MTJSONObject> pair in json.dict)
        {
            WishTreeType tree;
            if (System.Enum.TryParse(pair.Key, out tree))
            {
                counts[tree] = pair.Value.i;
            }
        }
    }

    public void Reset()
    {
        _visits.Clear();
        visitInfoAddDic.Clear();
    }

    public string GetMainKey()
    {
        return "wishingTree";
    }

    public DataModelPriority GetPriority()
    {
        return DataModelPriority.Low;
    }

    public void ChangeUID()
    {
    }
}
