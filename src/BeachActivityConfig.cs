/*
 * Holds the beach event's tuning values and per-period tables, loaded from four config tables
 * through one lazily created shared instance. Init must be called to fill it; before that the
 * lists are empty and the two numbers are 0. Every reader takes the table's first top-level object
 * and logs an error if there is not exactly one. It then walks that object's entries in
 * enumeration order, so list position k holds the k-th entry. GetLevels, GetAwards and
 * GetTiffanyStandPoints then look these lists up by index.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

public class BeachActivityConfig
{
    private static BeachActivityConfig _instance = null;

    /// <summary>
    /// Created on first access with empty lists; reading this property loads no data, Init does.
    /// </summary>
    public static BeachActivityConfig Current {
        get {
            if (_instance == null) {
                _instance = new BeachActivityConfig ();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Seconds a full recovery takes; the buy popup subtracts elapsed time from it to show the
    /// countdown.
    /// </summary>
    public int energyRecoverSec { get; private set; }

    /// <summary>
    /// Cash cost of a refill, compared with the player's cash and deducted by the buy popup.
    /// </summary>
    public int energyPrice { get; private set; }
    //关卡
    private List<List<int>> _levels;
    ////奖励
    private List<List<SystemAwardItem>> _awards;

    //蒂芙尼站位信息
    private List<List<string>> _tiffanyStandPoints;

    public List<List<string>> tiffanyStandPoints {
        get {
            return _tiffanyStandPoints;
        }
    }

    public List<string> GetTiffanyStandPoints (int index)
    {
        // An index past the end logs and returns null instead of throwing, so callers must handle
        // null.
        if (index >= _tiffanyStandPoints.Count) {
            MTDebug.LogError (string.Format ("index大于_tiffanyStandPoints的长度,_tiffanyStandPoints的长度{0}，index : {1}", _tiffanyStandPoints.Count, index));
            return null;
        }

        return _tiffanyStandPoints [index];
    }

    /// <summary>
    /// Lists start empty so the list fields are never null, even before Init runs.
    /// </summary>
    public BeachActivityConfig ()
    {
        this._levels = new List<List<int>> ();
        this._awards = new List<List<SystemAwardItem>> ();
        this._tiffanyStandPoints = new List<List<string>> ();
    }

    public void Init ()
    {
        // Positions 0 to 3 of fileNames feed the common, levels, awards and stand-point readers in
        // that order; reordering that array changes which reader parses which table.
        this.ReadCommonConf (BeachActivityConfigEnums.fileNames [0]);
        this.ReadLevelsConf (BeachActivityConfigEnums.fileNames [1]);
        this.ReadAwardsConf (BeachActivityConfigEnums.fileNames [2]);
        this.ReadTiffanyStandPointConf (BeachActivityConfigEnums.fileNames [3]);
    }

    private void ReadCommonConf (string tableName)
    {
        Dictionary<string, MTJSONObject> data = Singleton<GameConfig>.Instance.GetConfig (tableName).dict;
        if (data != null) {
            // A count other than one is only logged; reading still goes on with whichever object
            // comes first.
            if (data.Count != 1) {
                MTDebug.LogError ("BeachActivityConfig::ReadCommonConf: Config should has only one object.");
            }

            // Only the first top-level object is read; its dict holds the actual entries.
            Dictionary<string, MTJSONObject>.Enumerator enumerator = data.GetEnumerator ();
            if (enumerator.MoveNext ()) {
                Dictionary<string, MTJSONObject> obj = enumerator.Current.Value.dict;
                if (obj.Count > 0) {
                    // The outer enumerator is reused for the inner dict, which works because the
                    // outer one is never advanced again.
                    enumerator = obj.GetEnumerator ();
                    while (enumerator.MoveNext ()) {
                        string key = enumerator.Current.Key;
                        MTJSONObject value = enumerator.Current.Value;
                        // Unknown keys are ignored, and each known key's number sits under "v0"
                        // with 0 as fallback. A missing key leaves the earlier value, since this
                        // reader does not reset the fields.
                        if (key == "energyRecoverSec") {
                            this.energyRecoverSec = value.GetInt ("v0", 0);
                        } else if (key == "energyPrice") {
                            this.energyPrice = value.GetInt ("v0", 0);
                        }
                    }
                }
            }
        }
    }

    private void ReadLevelsConf (string tableName)
    {
        // Cleared first so a second Init replaces the levels instead of appending another copy.
        this._levels.Clear ();
        Dictionary<string, MTJSONObject> data = Singleton<GameConfig>.Instance.GetConfig (tableName).dict;
        if (data != null) {
            if (data.Count != 1) {
                MTDebug.LogError ("BeachActivityConfig::ReadLevelsConf: Config should has only one object.");
            }

            Dictionary<string, MTJSONObject>.Enumerator enumerator = data.GetEnumerator ();
            if (enumerator.MoveNext ()) {
                Dictionary<string, MTJSONObject> obj = enumerator.Current.Value.dict;
                if (obj.Count > 0) {
                    enumerator = obj.GetEnumerator ();
                    while (enumerator.MoveNext ()) {
                        string key = enumerator.Current.Key;
                        MTJSONObject value = enumerator.Current.Value;
                        // Each entry adds one list of level ids; e.g. entries with levels
                        // [101,102] and [201] give _levels[0] = [101,102] and _levels[1] = [201].
                        List<MTJSONObject> levels = value.Get ("levels").list;
                        List<int> temp = new List<int> ();
                        foreach (MTJSONObject item in levels) {
                            temp.Add (item.i);
                        }
                        this._levels.Add (temp);


                    }
                } else {
                    MTDebug.LogError ("BeachActivityConfig::ReadLevelsConf: Config has no items.");
                }
            }
        } else {
            MTDebug.LogError ("BeachActivityConfig::ReadLevelsConf: Config is null.");
        }
    }

    private void ReadAwardsConf (string tableName)
    {
        this._awards.Clear ();
        Dictionary<string, MTJSONObject> data = Singleton<GameConfig>.Instance.GetConfig (tableName).dict;
        if (data != null) {
            if (data.Count != 1) {
                MTDebug.LogError ("BalloonActivityConfig::ReadBaseAwardsConf: Config should has only one object.");
            }

            Dictionary<string, MTJSONObject>.Enumerator enumerator = data.GetEnumerator ();
            if (enumerator.MoveNext ()) {
                Dictionary<string, MTJSONObject> obj = enumerator.Current.Value.dict;
                if (obj.Count > 0) {
                    enumerator = obj.GetEnumerator ();
                    while (enumerator.MoveNext ()) {
                        string key = enumerator.Current.Key;
                        MTJSONObject value = enumerator.Current.Value;
                        List<MTJSONObject> awards = value.Get ("awards").list;
                        List<SystemAwardItem> temp = new List<SystemAwardItem> ();
                        foreach (MTJSONObject item in awards) {
                            // Each raw award object becomes a SystemAwardItem through its JSON
                            // constructor.
                            SystemAwardItem award = new SystemAwardItem (item);
                            temp.Add (award);
                        }
                        this._awards.Add (temp);


                    }
                } else {
                    MTDebug.LogError ("BeachActivityConfig::ReadAwardsConf: Config has no items.");
                }
            }
        } else {
            MTDebug.LogError ("BeachActivityConfig::ReadAwardsConf: Config is null.");
        }
    }

    private void ReadTiffanyStandPointConf (string tableName)
    {
        this._tiffanyStandPoints.Clear ();
        Dictionary<string, MTJSONObject> data = Singleton<GameConfig>.Instance.GetConfig (tableName).dict;
        if (data != null) {
            if (data.Count != 1) {
                MTDebug.LogError ("BeachActivityConfig::ReadTiffanyStandPointConf: Config should has only one object.");
            }

            Dictionary<string, MTJSONObject>.Enumerator enumerator = data.GetEnumerator ();
            if (enumerator.MoveNext ()) {
                Dictionary<string, MTJSONObject> obj = enumerator.Current.Value.dict;
                if (obj.Count > 0) {
                    enumerator = obj.GetEnumerator ();
                    while (enumerator.MoveNext ()) {
                        string key = enumerator.Current.Key;
                        MTJSONObject value = enumerator.Current.Value;
                        // Stand points are read as strings from each entry's "StandPoint" array,
                        // one list per entry.
                        List<MTJSONObject> standPoints = value.Get ("StandPoint").list;
                        List<string> temp = new List<string> ();
                        foreach (MTJSONObject item in standPoints) {
                            temp.Add (item.s);
                        }
                        this._tiffanyStandPoints.Add (temp);
                    }
                } else {
                    MTDebug.LogError ("BeachActivityConfig::ReadLevelsConf: Config has no items.");
                }
            }
        } else {
            MTDebug.LogError ("BeachActivityConfig::ReadLevelsConf: Config is null.");
        }
    }

    /// <summary>
    /// 获取第几期视频关卡
    /// </summary>
    /// <returns>The levels.</returns>
    /// <param name="index">Index.</param>
    public List<int> GetLevels (int index)
    {
        // Uses the list indexer, so an index outside 0..Count-1 throws ArgumentOutOfRangeException
        // rather than returning null.
        return _levels [index];
    }

    /// <summary>
    /// 获取第几期的奖励
    /// </summary>
    /// <returns>The awards.</returns>
    /// <param name="index">Index.</param>
    public List<SystemAwardItem> GetAwards (int index)
    {
        // Same indexing rule as GetLevels, over the awards table.
        return _awards [index];
    }
}
