using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The player's styles of one piece of furniture (a skin id): which style indexes are unlocked or
/// owned, which are newly unlocked, and the one in use. Before the player first picks one, the
/// object shows its lowest configured style and the first pick of a free style costs nothing.
/// </summary>
public class SkinStatus
{
    private UserModel _user;
    private string _skinId;
    private int _currSkin = -1;
    private Dictionary<int, SkinStatusType> _skins = new Dictionary<int, SkinStatusType>();
    private List<int> _newUnlockSkins = new List<int>();

    public SkinStatus(UserModel user, string skinId)
    {
        _user = user;
        _skinId = skinId;
    }

    public string SkinId
    {
        get { return _skinId; }
    }

    /// <summary>
    /// The style shown: the chosen one, or the lowest configured index before any choice.
    /// </summary>
    public int CurrSkin
    {
        get
        {
            if (_currSkin >= 0)
            {
                return _currSkin;
            }
            int lowest = -1;
            foreach (int index in SkinConfig.Current.GetSkinInfoItemsBySkinID(_skinId).Keys)
            {
                if (lowest < 0 || index < lowest)
                {
                    lowest = index;
                }
            }
            return lowest < 0 ? 0 : lowest;
        }
        set
        {
            _currSkin = value;
            _user.MarkSyncDirty();
        }
    }

    /// <summary>
    /// The chosen style, -1 while none has been chosen.
    /// </summary>
    public int GetRealCurrSkinIndex()
    {
        return _currSkin;
    }

    public SkinStatusType GetStatus(int index)
    {
        if (_currSkin >= 0 && index == _currSkin)
        {
            return SkinStatusType.Current;
        }
        SkinStatusType status;
        return _skins.TryGetValue(index, out status) ? status : SkinStatusType.Lock;
    }

    public bool IsOwnSkin(int index)
    {
        return GetStatus(index) >= SkinStatusType.Own;
    }

    /// <summary>
    /// Whether the player has never chosen a style for this object.
    /// </summary>
    public bool IsInitFree()
    {
        if (_currSkin >= 0)
        {
            return false;
        }
        foreach (SkinStatusType status in _skins.Values)
        {
            if (status >= SkinStatusType.Own)
            {
                return false;
            }
        }
        return true;
    }

    public bool IsNewUnlockSkin(int index)
    {
        return _newUnlockSkins.Contains(index);
    }

    /// <summary>
    /// The player now owns the style; with notice it shows as new until seen.
    /// </summary>
    public void GotSkin(int index, TrackGotSource source, bool notice)
    {
        _skins[index] = SkinStatusType.Own;
        SetNew(index, notice);
        _user.MarkSyncDirty();
    }

    /// <summary>
    /// The style may be chosen from now on (it is still to be bought).
    /// </summary>
    public void UnlockSkin(int index, bool notice)
    {
        if (GetStatus(index) == SkinStatusType.Lock)
        {
            _skins[index] = SkinStatusType.Unlock;
        }
        SetNew(index, notice);
        _user.MarkSyncDirty();
    }

    /// <summary>
    /// The player has seen the new style.
    /// </summary>
    public void ReadNewUnlockSkin(int index)
    {
        _newUnlockSkins.Remove(index);
    }

    private void SetNew(int index, bool notice)
    {
        if (notice && !_newUnlockSkins.Contains(index))
        {
            _newUnlockSkins.Add(index);
        }
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Set("curr", _currSkin);
        MTJSONObject skins = MTJSONObject.CreateDict();
        foreach (KeyValuePair<int, SkinStatusType> pair in _skins)
        {
            skins.Set(pair.Key.ToString(), (int)pair.Value);
        }
        json.Set("skins", skins);
        json.Set("new", _newUnlockSkins);
        return json;
    }

    public void DeserializeFromJson(MTJSONObject json)
    {
        _currSkin = json.GetInt("curr", -1);
        _skins.Clear();
        MTJSONObject skins = json.Get("skins");
        if (skins != null && skins.isDict)
        {
            foreach (KeyValuePair<string, MTJSONObject> pair in skins.dict)
            {
                int index;
                if (int.TryParse(pair.Key, out index))
                {
                    _skins[index] = (SkinStatusType)pair.Value.i;
                }
            }
        }
        _newUnlockSkins.Clear();
        MTJSONObject newSkins = json.Get("new");
        if (newSkins != null && newSkins.isList)
        {
            for (int i = 0; i < newSkins.count; i++)
            {
                _newUnlockSkins.Add(newSkins[i].i);
            }
        }
    }
}
