/*
 * Loads three config tables into lookup maps: skin rows by skin id, styles grouped first by
 * SkinInfoId and then by index, and a reverse map from each skin id to its group id. Lookups chain
 * together. A skin id gives its SkinItem, whose skinInfoID picks a style map, and an index picks
 * one style from that map. The shared instance is created empty on first access, and every lookup
 * finds nothing until Init has run.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The skin tables: skins (SkinConfig), their styles by index (SkinInfoConfig) and the skin groups
/// (SkinGroupConfig).
/// </summary>
public class SkinConfig
{
    private static SkinConfig _instance;
    /// <summary>
    /// Created on first access and never replaced, so every caller shares the maps that Init fills.
    /// </summary>
    public static SkinConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SkinConfig();
            }
            return _instance;
        }
    }

    public Dictionary<string, SkinItem> skinItems = new Dictionary<string, SkinItem>();
    // SkinInfoId -> styles by index.
    private Dictionary<string, Dictionary<int, SkinInfoItem>> _skinInfos = new Dictionary<string, Dictionary<int, SkinInfoItem>>();
    // Skin id -> id of the group holding it.
    private Dictionary<string, string> _skinGroupIds = new Dictionary<string, string>();

    private SkinConfig()
    {
    }

    public void Init(bool fromEditorConfig)
    {
        // New maps replace the old ones, so running Init again (for example with the editor
        // config) leaves nothing behind from the previous load.
        skinItems = new Dictionary<string, SkinItem>();
        _skinInfos = new Dictionary<string, Dictionary<int, SkinInfoItem>>();
        _skinGroupIds = new Dictionary<string, string>();

        Dictionary<string, MTJSONObject> rows = ConfigTableReader.GetRows(MapObjectConfEnumsFileEnum.SkinConfig.ToString(), fromEditorConfig);
        // A missing table is only logged. The other tables still load, and lookups that depend on
        // the missing one return null or an empty map.
        if (rows == null)
        {
            MTDebug.LogError("SkinConfig::Init: SkinConfig is null.");
        }
        else
        {
            foreach (KeyValuePair<string, MTJSONObject> row in rows)
            {
                // The rows come from a dictionary, so each skin id appears once and Add cannot
                // meet a duplicate key.
                skinItems.Add(row.Key, new SkinItem(row.Key, row.Value));
            }
        }

        rows = ConfigTableReader.GetRows(MapObjectConfEnumsFileEnum.SkinInfoConfig.ToString(), fromEditorConfig);
        if (rows == null)
        {
            MTDebug.LogError("SkinConfig::Init: SkinInfoConfig is null.");
        }
        else
        {
            foreach (MTJSONObject row in rows.Values)
            {
                SkinInfoItem info = CreateSkinInfoItem(row);
                Dictionary<int, SkinInfoItem> infos;
                if (!_skinInfos.TryGetValue(info.id, out infos))
                {
                    infos = new Dictionary<int, SkinInfoItem>();
                    _skinInfos.Add(info.id, infos);
                }
                // The indexer is used instead of Add, so a later row with the same id and index
                // replaces the earlier one rather than throwing.
                infos[info.index] = info;
            }
        }

        rows = ConfigTableReader.GetRows(MapObjectConfEnumsFileEnum.SkinGroupConfig.ToString(), fromEditorConfig);
        if (rows == null)
        {
            MTDebug.LogError("SkinConfig::Init: SkinGroupConfig is null.");
        }
        else
        {
            foreach (KeyValuePair<string, MTJSONObject> row in rows)
            {
                foreach (string skinId in ConfigTableReader.GetStringList(row.Value, KeySkinGroupConfigEnum.skinIds.ToString()))
                {
                    // A skin listed in several groups ends up mapped to whichever of those group
                    // rows is enumerated last.
                    _skinGroupIds[skinId] = row.Key;
                }
            }
        }
    }

    private static SkinInfoItem CreateSkinInfoItem(MTJSONObject row)
    {
        // A missing column takes its default here: an empty id, index 0, zero cost, no cutscenes.
        SkinInfoItem info = new SkinInfoItem(row.GetString(KeySkinInfoConfigEnum.id.ToString(), string.Empty), row.GetInt(KeySkinInfoConfigEnum.index.ToString(), 0));
        info.unlockByVisit = row.GetInt(KeySkinInfoConfigEnum.unlockByVisit.ToString(), 0);
        info.initFree = row.GetBool(KeySkinInfoConfigEnum.initFree.ToString(), false);
        info.coinCost = row.GetInt(KeySkinInfoConfigEnum.coin.ToString(), 0);
        info.icon = row.GetString(KeySkinInfoConfigEnum.icon.ToString(), string.Empty);
        info.cutsceneIds = ConfigTableReader.GetStringList(row, KeySkinInfoConfigEnum.cutscene.ToString()).ToArray();
        info.location = row.GetString(KeySkinInfoConfigEnum.location.ToString(), string.Empty);
        info.editorIcon = row.GetString(KeySkinInfoConfigEnum.editorIcon.ToString(), string.Empty);
        info.furnitureType = row.GetString(KeySkinInfoConfigEnum.furnitureType.ToString(), string.Empty);
        return info;
    }

    /// <summary>
    /// Null when the table has no such skin.
    /// </summary>
    public SkinItem GetSkinItem(string skinId)
    {
        SkinItem item;
        // The null check is needed because Dictionary.TryGetValue throws on a null key.
        if (skinId != null && skinItems.TryGetValue(skinId, out item))
        {
            return item;
        }
        return null;
    }

    /// <summary>
    /// The styles of a skin by index; empty when the skin or its styles are unknown.
    /// </summary>
    public Dictionary<int, SkinInfoItem> GetSkinInfoItemsBySkinID(string skinId)
    {
        SkinItem item = GetSkinItem(skinId);
        Dictionary<int, SkinInfoItem> infos;
        if (item != null && _skinInfos.TryGetValue(item.skinInfoID, out infos))
        {
            // This is the stored map itself, so a caller that changes it changes the config. The
            // empty fallback is a new object on every call.
            return infos;
        }
        return new Dictionary<int, SkinInfoItem>();
    }

    public SkinInfoItem GetSkinInfoItem(string skinInfoID, int index)
    {
        Dictionary<int, SkinInfoItem> infos;
        SkinInfoItem info;
        if (skinInfoID != null && _skinInfos.TryGetValue(skinInfoID, out infos) && infos.TryGetValue(index, out info))
        {
            return info;
        }
        return null;
    }

    /// <summary>
    /// The style named by a skin key "skinId_index"; null when there is none.
    /// </summary>
    public SkinInfoItem GetItem(string skinKey)
    {
        string skinId;
        int index;
        // The skin id from the key is not used to index the styles directly. It goes through its
        // SkinItem, because the style map is keyed by skinInfoID, which can differ from the skin
        // id.
        SkinInfoItem.GetIdAndIndex(skinKey, out skinId, out index);
        SkinItem item = GetSkinItem(skinId);
        return item == null ? null : GetSkinInfoItem(item.skinInfoID, index);
    }

    /// <summary>
    /// Null when the skin belongs to no group.
    /// </summary>
    public string GetGroupIdBySkinId(string skinId)
    {
        string groupId;
        if (skinId != null && _skinGroupIds.TryGetValue(skinId, out groupId))
        {
            return groupId;
        }
        return null;
    }
}
