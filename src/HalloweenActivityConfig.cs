/*
 * Holds the Halloween activity's static configuration in one lazily created instance. Init has to
 * be called to load the four config tables, in the order given by
 * HalloweenActivityConfigEnums.fileNames. The common table gives the energy recover time and
 * price. The levels and awards tables give per-group lists that are read by index. The
 * active-points table gives map point names tied to a period and a progress value. GetActivePoints
 * and GetUnActivePoints split those points around the player's current period and win count for
 * the map controller.
 */
using QuabeRex.Utils;
using System;
using System.Collections.Generic;

public class HalloweenActivityConfig
{
    private static HalloweenActivityConfig _instance = null;
    /// <summary>
    /// Creates an empty instance on first access but does not load it, so all values stay zero or
    /// empty until Init runs.
    /// </summary>
    public static HalloweenActivityConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new HalloweenActivityConfig();
            }
            return _instance;
        }
    }

    public int energyRecoverSec { get; private set; }
    public int energyPrice { get; private set; }
    /// <summary>
    /// Total number of level ids across all groups of the levels table. The entry widget divides
    /// totalWinCount by this value to get its progress.
    /// </summary>
    public int levelCount { get; private set; }

    /// <summary>
    /// One inner list per entry of the levels table, in the table's enumeration order. GetLevels
    /// reads from it by that position.
    /// </summary>
    List<List<int>> _levels;
    List<List<SystemAwardItem>> _awards;
    //HalloweenActivityPoints
    List<HalloweenActivePointConfigItem> _activePoints;

    /// <summary>
    /// The backing list is already created by the constructor, so the null check only matters if
    /// the field is later set to null.
    /// </summary>
    public List<HalloweenActivePointConfigItem> activePoints
    {
        get
        {
            if (_activePoints == null)
            {
                _activePoints = new List<HalloweenActivePointConfigItem>();
                
            }

            return _activePoints;
        }
    }

    /// <summary>
    /// Returns the point names of every item at an earlier period, plus items at the same period
    /// whose progress is at most the given progress. For example, with period 1 and progress 3:
    /// item (0,5) is included, (1,3) is included, (1,4) is left out and (2,0) is left out. Names
    /// keep the sorted item order.
    /// </summary>
    public List<string> GetActivePoints(int period, int progress)
    {
        List<string> result = new List<string>();
        for (int i = 0; i < activePoints.Count; i++)
        {
            //在检查阶段
            if (activePoints[i].period > period)
            {
                continue;
            }
            //如果是当前阶段
            if (activePoints[i].period == period && activePoints[i].progress > progress)
            {
                continue;
            }

            for (int j = 0; j < activePoints[i].activePoins.Count; j++)
            {
                result.Add(activePoints[i].activePoins[j]);
            }
        }
        return result;
    }

    /// <summary>
    /// Mirror of GetActivePoints: returns items at later periods, plus same-period items whose
    /// progress is at least the given progress. An item whose period and progress both equal the
    /// arguments, such as (1,3) with period 1 and progress 3, appears in both lists.
    /// </summary>
    public List<string> GetUnActivePoints(int period, int progress)
    {
        List<string> result = new List<string>();
        for (int i = 0; i < activePoints.Count; i++)
        {
            //在检查阶段
            if (activePoints[i].period < period)
            {
                continue;
            }
            //如果是当前阶段
            if (activePoints[i].period == period && activePoints[i].progress < progress)
            {
                continue;
            }

            for (int j = 0; j < activePoints[i].activePoins.Count; j++)
            {
                result.Add(activePoints[i].activePoins[j]);
            }
        }
        return result;
    }

    public HalloweenActivityConfig()
    {
        _levels = new List<List<int>>();
        _awards = new List<List<SystemAwardItem>>();
        _activePoints = new List<HalloweenActivePointConfigItem>();
    }

    /// <summary>
    /// The index order matters: indexes 0 to 3 are read as common, levels, awards and active
    /// points.
    /// </summary>
    public void Init()
    {
        ReadCommonConf(HalloweenActivityConfigEnums.fileNames[0]);
        ReadLevelsConf(HalloweenActivityConfigEnums.fileNames[1]);
        ReadAwardsConf(HalloweenActivityConfigEnums.fileNames[2]);
        ReadActivePointsConf(HalloweenActivityConfigEnums.fileNames[3]);
    }

    /// <summary>
    /// Uses only the first top-level object and logs an error if there is not exactly one. Within
    /// that object, only the "v0" ints of the keys energyRecoverSec and energyPrice are read. Other
    /// keys are ignored, and a missing key leaves its property unchanged.
    /// </summary>
    private void ReadCommonConf(string tableName)
    {
        var levelsConfig = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
        if (levelsConfig != null)
        {
            if (levelsConfig.Count != 1)
            {
                MTDebug.LogError("HalloweenActivityConfig::ReadCommonConf: Config should has only one object.");
            }

            var activityEnumerator = levelsConfig.GetEnumerator();
            // The result of MoveNext is not checked, so an empty top-level dict is not handled
            // here. The code relies on the table having at least one object.
            activityEnumerator.MoveNext();
            var configData = activityEnumerator.Current.Value.dict;

            if (configData.Count > 0)
            {
                activityEnumerator = configData.GetEnumerator();
                while (activityEnumerator.MoveNext())
                {
                    MTJSONObject item = activityEnumerator.Current.Value;

                    string keyname = activityEnumerator.Current.Key;
                    if (keyname == "energyRecoverSec")
                    {
                        this.energyRecoverSec = item.GetInt("v0");
                    }
                    else if(keyname == "energyPrice")
                    {
                        this.energyPrice = item.GetInt("v0");
                    }
                }
            }
        }
    }

    /// <summary>
    /// _levels is cleared before each read, and each child entry adds one list of ints read from
    /// its "levels" array. levelCount is increased once per int.
    /// </summary>
    private void ReadLevelsConf(string tableName)
    {
        _levels.Clear();
        var levelsConfig = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
        if (levelsConfig != null)
        {
            if (levelsConfig.Count != 1)
            {
                MTDebug.LogError("HalloweenActivityConfig::ReadLevelsConf: Config should has only one object.");
            }

            var activityEnumerator = levelsConfig.GetEnumerator();
            activityEnumerator.MoveNext();
            var items = activityEnumerator.Current.Value.dict;

            if (items.Count > 0)
            {
                activityEnumerator = items.GetEnumerator();
                while (activityEnumerator.MoveNext())
                {
                    MTJSONObject item = activityEnumerator.Current.Value;

                    var levels = item.Get("levels").list;
                    List<int> ls = new List<int>();
                    foreach (var l in levels)
                    {
                        ls.Add(l.i);
                        levelCount++;
                    }
                    _levels.Add(ls);
                }
            }
            else
            {
                MTDebug.LogError("HalloweenActivityConfig::ReadLevelsConf: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("HalloweenActivityConfig::ReadLevelsConf: Config is null.");
        }
    }

    /// <summary>
    /// Builds one SystemAwardItem list per child entry from its "awards" array, in enumeration
    /// order, so award index N lines up with position N of that table.
    /// </summary>
    private void ReadAwardsConf(string tableName)
    {
        _awards.Clear();
        var awardsConfig = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
        if (awardsConfig != null)
        {
            if (awardsConfig.Count != 1)
            {
                MTDebug.LogError("HalloweenActivityConfig::ReadBaseAwardsConf: Config should has only one object.");
            }

            var activityEnumerator = awardsConfig.GetEnumerator();
            activityEnumerator.MoveNext();
            var items = activityEnumerator.Current.Value.dict;

            if (items.Count > 0)
            {
                activityEnumerator = items.GetEnumerator();
                while (activityEnumerator.MoveNext())
                {
                    MTJSONObject item = activityEnumerator.Current.Value;

                    var itemAwards = item.Get("awards").list;
                    List<SystemAwardItem> ls = new List<SystemAwardItem>();
                    foreach (var l in itemAwards)
                    {
                        SystemAwardItem award = new SystemAwardItem(l);
                        ls.Add(award);
                    }
                    _awards.Add(ls);
                }
            }
            else
            {
                MTDebug.LogError("HalloweenActivityConfig::ReadAwardsConf: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("HalloweenActivityConfig::ReadAwardsConf: Config is null.");
        }
    }


    /// <summary>
    /// Each child becomes a HalloweenActivePointConfigItem. The list is then sorted with the item
    /// type's default ordering, and the two point queries return names in that order.
    /// </summary>
    private void ReadActivePointsConf(string tableName)
    {
        activePoints.Clear();
        var activePointsConfigData = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
        if (activePointsConfigData != null)
        {
            if (activePointsConfigData.Count != 1)
            {
                MTDebug.LogError("HalloweenActivityConfig::HalloweenActivePoints: Config should has only one object.");
            }

            var activityEnumerator = activePointsConfigData.GetEnumerator();
            activityEnumerator.MoveNext();
            var items = activityEnumerator.Current.Value.dict;

            if (items.Count > 0)
            {
                activityEnumerator = items.GetEnumerator();
                while (activityEnumerator.MoveNext())
                {
                    MTJSONObject item = activityEnumerator.Current.Value;

                    HalloweenActivePointConfigItem option = new HalloweenActivePointConfigItem(item);
                    activePoints.Add(option);
                }
                activePoints.Sort();
            }
            else
            {
                MTDebug.LogError("HalloweenActivityConfig::HalloweenActivePoints: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("HalloweenActivityConfig::HalloweenActivePoints: Config is null.");
        }
    }

    private void HandleComparison(HalloweenActivePointConfigItem x, HalloweenActivePointConfigItem y)
    {
    }

    /// <summary>
    /// Index is a position in the levels table's enumeration order. An out-of-range index throws
    /// from the List indexer. GetAwards below behaves the same way.
    /// </summary>
    public List<int> GetLevels(int index)
    {
        return _levels[index];
    }

    public List<SystemAwardItem> GetAwards(int index)
    {
        return _awards[index];
    }
}
