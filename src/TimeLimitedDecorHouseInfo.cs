/*
 * Tracks one activity house's player state: which configured objects are unlocked, the key, open
 * and clean-task flags, and the unlock time. The constructor gathers this house's objects from the
 * global object config. Unlocks go through AddUnlockObj, which admits only configured, not yet
 * unlocked ids, so the unlocked list stays a duplicate-free subset of the configured objects.
 * SerializeToJson and DeserializeFromJson round-trip the state; some fields are kept only in local
 * saves.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

public class TimeLimitedDecorHouseInfo
{
    private bool _isOpen;
    private bool _gotHouseKey;
    private long _unlockedTimestamp;
    private bool _finishedCleanTask;
    private int _lastDisplayObjCount;
    private TimeLimitedDecorActivityHouseConfItem _config;
    List<string> _unlockedObjIds = new List<string>();

    Dictionary<string, TimeLimitedDecorActivityObjConfItem> _allObjConfItemDict =
        new Dictionary<string, TimeLimitedDecorActivityObjConfItem>();

    List<TimeLimitedDecorActivityObjConfItem> _allObjConfItems =
        new List<TimeLimitedDecorActivityObjConfItem>();


    public TimeLimitedDecorHouseInfo(TimeLimitedDecorActivityHouseConfItem config)
    {
        _config = config;
        var objConfItems = TimeLimitedDecorActivityObjConf.Instance.objConfItems;
        for (int i = 0; i < objConfItems.Count; i++)
        {
            var objConfItem = objConfItems[i];
            // Matching is case-sensitive here, unlike the case-insensitive house lookup in the
            // user data model. A repeated objectId replaces the dictionary entry but is added to
            // the list again.
            if (objConfItem.houseId.Equals(_config.houseId))
            {
                _allObjConfItemDict[objConfItem.objectId] = objConfItem;
                _allObjConfItems.Add(objConfItem);
            }
        }
    }

    public long unlockedTimestamp
    {
        get { return _unlockedTimestamp; }
        set { _unlockedTimestamp = value; }
    }

    public bool finishedCleanTask
    {
        get { return _finishedCleanTask; }
        set { _finishedCleanTask = value; }
    }

    public bool isOpen
    {
        get { return _isOpen; }
        set { _isOpen = value; }
    }

    public TimeLimitedDecorActivityHouseConfItem config
    {
        get { return _config; }
    }

    public List<string> unlockedObjIds
    {
        get { return _unlockedObjIds; }
    }

    public List<TimeLimitedDecorActivityObjConfItem> allObjConfItems
    {
        get { return _allObjConfItems; }
    }

    public bool gotHouseKey
    {
        get { return _gotHouseKey; }
        set { _gotHouseKey = value; }
    }

    public int lastDisplayObjCount
    {
        get { return _lastDisplayObjCount; }
        set { _lastDisplayObjCount = value; }
    }

    /// <summary>
    /// True when the counts match, so a house with no configured objects counts as complete.
    /// </summary>
    public bool UnlockedAllObjs()
    {
        return UnlockedObjCount() == TotalObjCount();
    }

    public bool HasObj(string objId)
    {
        return _allObjConfItemDict.ContainsKey(objId);
    }

    /// <summary>
    /// Returns false, leaving the list unchanged, for an id not in this house's config or already
    /// unlocked.
    /// </summary>
    public bool AddUnlockObj(string objId)
    {
        if (HasObj(objId) && !_unlockedObjIds.Contains(objId))
        {
            _unlockedObjIds.Add(objId);
            return true;
        }

        return false;
    }

    public bool IsObjUnlocked(string objId)
    {
        return _unlockedObjIds.Contains(objId);
    }

    public int UnlockedObjCount()
    {
        return unlockedObjIds.Count;
    }

    public int TotalObjCount()
    {
        return _allObjConfItems.Count;
    }

    public TimeLimitedDecorActivityObjConfItem GetObjConfItem(string objId)
    {
        TimeLimitedDecorActivityObjConfItem objConfItem = null;
        _allObjConfItemDict.TryGetValue(objId, out objConfItem);
        return objConfItem;
    }

    public int GetObjCost(string objId)
    {
        var objConfItem = GetObjConfItem(objId);
        if (objConfItem != null)
        {
            return objConfItem.cost;
        }

        // An unknown object costs int.MaxValue, so no balance can afford it.
        return int.MaxValue;
    }

    public MTJSONObject SerializeToJson(UserDataSerializeType type)
    {
        var jsonData = MTJSONObject.CreateDict();

        // The list is attached to the dictionary first and filled with the ids afterwards.
        MTJSONObject unlockedObjArrayJson = MTJSONObject.CreateList();
        jsonData.Add("unlockedObjIds", unlockedObjArrayJson);
        jsonData.Add("unlockedTimestamp", unlockedTimestamp);
        jsonData.Add("gotHouseKey", gotHouseKey);

        for (int i = 0; i < _unlockedObjIds.Count; i++)
        {
            unlockedObjArrayJson.Add(_unlockedObjIds[i]);
        }

        // Only local saves carry the clean-task, open and last-display fields; other types hold
        // the unlocked ids, timestamp and key flag.
        if (type == UserDataSerializeType.Local)
        {
            jsonData.Add("finishedCleanTask", finishedCleanTask);
            jsonData.Add("isOpen", isOpen);
            jsonData.Add("lastDisplayObjCount", lastDisplayObjCount);
        }

        return jsonData;
    }

    public void DeserializeFromJson(MTJSONObject houseInfoJson, UserDataDeserializeType type)
    {
        if (houseInfoJson != null)
        {
            // The list is rebuilt through AddUnlockObj, so ids no longer in this house's config
            // and duplicates are dropped.
            unlockedObjIds.Clear();
            var unlockedObjIdsJson = houseInfoJson.Get("unlockedObjIds");
            if (unlockedObjIdsJson != null)
            {
                var list = unlockedObjIdsJson.list;
                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        AddUnlockObj(list[i].s);
                    }
                }
            }

            // A missing timestamp keeps the current value.
            unlockedTimestamp = houseInfoJson.GetLong("unlockedTimestamp", unlockedTimestamp);
            // Any unlocked object implies the key was got, even if the flag is absent or false.
            gotHouseKey = houseInfoJson.GetBool("gotHouseKey", false) || UnlockedObjCount() > 0;
            if (type == UserDataDeserializeType.Local)
            {
                finishedCleanTask = houseInfoJson.GetBool("finishedCleanTask", false);
                isOpen = houseInfoJson.GetBool("isOpen", false);
                // Defaults to the unlocked count just loaded; e.g. 3 ids loaded and no stored
                // value gives 3.
                lastDisplayObjCount = houseInfoJson.GetInt("lastDisplayObjCount", UnlockedObjCount());
            }

            // Applied after the local fields, so an unlocked object forces the clean task done
            // whatever the save says.
            if (UnlockedObjCount() > 0)
            {
                finishedCleanTask = true;
            }
        }
        else
        {
            // Reset leaves isOpen, unlockedTimestamp and lastDisplayObjCount untouched.
            Reset();
        }
    }

    public void Reset()
    {
        gotHouseKey = false;
        finishedCleanTask = false;
        unlockedObjIds.Clear();
    }

    /// <summary>
    /// With 3 of 10 unlocked, isLast false gives 0.3 and true gives 0.2, the progress before the
    /// latest unlock.
    /// </summary>
    public float GetProgress(bool isLast)
    {
        if (_allObjConfItems == null || _unlockedObjIds == null || _allObjConfItems.Count == 0)
            return 0;
        if (isLast)
            return (float)(_unlockedObjIds.Count - 1) / _allObjConfItems.Count;
        else
            return (float)(_unlockedObjIds.Count) / _allObjConfItems.Count;
    }
}
