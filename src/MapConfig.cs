/*
 * Holds per-map settings loaded from the "MapConfig" game config through a lazily created shared
 * instance. Init must run before the dictionaries are read. It clears them and then fills one
 * entry per config row. Each row is keyed by its MapType string and supplies three string values,
 * one per dictionary. Str2MapType turns such a key back into the MapType enum.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;

public class MapConfig
{
    #region attribute
    private static MapConfig _instance;
    
    /// <summary>
    /// All three dictionaries share the same keys, one per MapType string read in AddData.
    /// </summary>
    public Dictionary<string, string> CarRacingMapPos = new Dictionary<string, string>();
    public Dictionary<string, string> CarRacingHideMapGO = new Dictionary<string, string>();
    public Dictionary<string, string> BonusLevelMapAnimalArea = new Dictionary<string, string>();
    #endregion

    #region operation
    public MapConfig()
    {
    }
    
    /// <summary>
    /// Created on first access and never replaced. Its data stays empty until Init is called.
    /// </summary>
    public static MapConfig Current
    {
        get
        {
            if (_instance == null)
                _instance = new MapConfig();
            return _instance;
        }
    }

    private void Clear()
    {
        // Needed before reloading, because AddData uses Dictionary.Add, which throws on a key that
        // is already present.
        CarRacingMapPos.Clear();
        CarRacingHideMapGO.Clear();
        BonusLevelMapAnimalArea.Clear();
    }

    private void AddData(MTJSONObject data)
    {
        // Rows without a MapType are keyed by the empty string, and missing fields are stored as
        // empty strings. Two rows with the same MapType make Add throw.
        string mapType = data.GetString("MapType", string.Empty);
        CarRacingMapPos.Add(mapType, data.GetString("CarRacingMapPos", string.Empty));
        CarRacingHideMapGO.Add(mapType, data.GetString("CarRacingHideMapGO", string.Empty));
        BonusLevelMapAnimalArea.Add(mapType, data.GetString("BonusLevelMapAnimalArea", string.Empty));
    }

    public void Init()
    {
        Clear();

        Dictionary<string, MTJSONObject> configsJson = GameConfig.GetConfigCompeleteScene("MapConfig");
        if (configsJson != null)
        {
            // More than one top-level object is only logged. Loading continues with whichever
            // object the enumerator yields first.
            if (configsJson.Count != 1) 
                MTDebug.LogError("[MapConfig] Init ObjectConfig should has only one object.");
            
            var enumerator = configsJson.GetEnumerator();
            enumerator.MoveNext();
            // The rows are the values of the first object's dict. Each one is passed to AddData.
            Dictionary<string, MTJSONObject> dict = enumerator.Current.Value.dict;
            if (dict.Count > 0)
            {
                enumerator = dict.GetEnumerator();
                while (enumerator.MoveNext())                
                    AddData(enumerator.Current.Value);                
            }
            else
            {
                MTDebug.LogError("[MapConfig] Init ObjectConfig has no items.");
            }
        }
        else
        {
            MTDebug.LogError("[MapConfig] Init ObjectConfig is null");
        }
    }

    /// <summary>
    /// 将string类型的name变成MapType
    /// </summary>
    public static MapType Str2MapType(string mapName)
    {
        // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not a
        // MapType member.
        return (MapType)System.Enum.Parse(typeof(MapType), mapName);
    }
    #endregion
}
