/*
 * Loads lucky streak settings from GameConfig into a lazily created singleton that persists across
 * scenes. Init must be called to fill the cutscene paths and the reward list that
 * GetRewardsItemsByStreakCount searches. Each config is read as one top-level object whose
 * children are entries. Static entries overwrite one another, so the last one read remains, while
 * reward entries are appended in order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

[Serializable]
public struct LuckyStreakStaticItem
{
    public string beginCutscene_House;
    public string endCutscene_House;
    public string beginCutscene_Island;
    public string endCutscene_Island;
    public string beginCutscene_Downtown;
    public string endCutscene_Downtown;
    public LuckyStreakStaticItem(string beginCtHouseValue, string endCtHouseValue, string beginCtIslandValue, string endCtIslandValue,
        string beginCtDowntownValue, string endCtDowntownValue)
    {
        this.beginCutscene_House = beginCtHouseValue;
        this.endCutscene_House = endCtHouseValue;
        this.beginCutscene_Island = beginCtIslandValue;
        this.endCutscene_Island = endCtIslandValue;
        this.beginCutscene_Downtown = beginCtDowntownValue;
        this.endCutscene_Downtown = endCtDowntownValue;
    }
}

public class LuckyStreakConfig : MonoBehaviour
{
    private static LuckyStreakConfig _instance = null;
    public LuckyStreakStaticItem staticItem = new LuckyStreakStaticItem();
    public List<LuckyStreakRewardItem> luckyStreakRewardItems = new List<LuckyStreakRewardItem>();

    /// <summary>
    /// The first access creates a GameObject marked DontDestroyOnLoad, so later accesses return the
    /// same component after scene changes.
    /// </summary>
    public static LuckyStreakConfig Instance {
        get {
            if (_instance == null)
            {
                GameObject config = new GameObject("LuckyStreakConfig");
                _instance = config.AddComponent<LuckyStreakConfig>();
                DontDestroyOnLoad(config);
            }
            return _instance;
        }        
    }

    public void Init()
    {
        InitStaticConfig();
        InitStreakRewardsConfig();
    }

    /// <summary>
    /// Linear search that returns the first match's stored list itself, so changes by the caller
    /// alter the config; an unknown count returns a new empty list.
    /// </summary>
    public List<SystemAwardItem> GetRewardsItemsByStreakCount(int countValue)
    {
        foreach (LuckyStreakRewardItem item in luckyStreakRewardItems)
        {
            if (item.streakCount == countValue)
                return item.rewards;
        }
        return new List<SystemAwardItem>();
    }

    private void InitStaticConfig()
    {
        staticItem = new LuckyStreakStaticItem();
        string ConfIDText = LuckyStreakActivityConfigEnumsFileEnum.LuckyStreakStaticConf.ToString();
        Dictionary<string, MTJSONObject> dict = Singleton<GameConfig>.Instance.GetConfig(ConfIDText).dict;
        if (dict != null)
        {
            // A wrong count is only logged; parsing continues with the first top-level object.
            if (dict.Count != 1)
                MTDebug.LogError(ConfIDText + "::Init: Config should has only one object.");
            Dictionary<string, MTJSONObject>.Enumerator enumerator = dict.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> newDict = enumerator.Current.Value.dict;
            if (newDict.Count > 0)
            {
                enumerator = newDict.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Dictionary<string, MTJSONObject> dataDict = enumerator.Current.Value.dict;
                    // Every key must be present, because a missing one makes the dictionary
                    // indexer throw.
                    string beginCtHouseString = dataDict["beginCutscenePath_House"].s;
                    string endCtHouseString = dataDict["endCutscenePath_House"].s;
                    string beginCtIslandString = dataDict["beginCutscenePath_Island"].s;
                    string endCtIslandString = dataDict["endCutscenePath_Island"].s;
                    string beginCtDowntownString = dataDict["beginCutscenePath_Downtown"].s;
                    string endCtDowntownString = dataDict["endCutscenePath_Downtown"].s;
                    // Each entry replaces staticItem, so with several entries only the last in
                    // enumeration order stays.
                    staticItem = new LuckyStreakStaticItem(beginCtHouseString, endCtHouseString, beginCtIslandString, endCtIslandString,
                        beginCtDowntownString, endCtDowntownString);
                }
            }
            else
                MTDebug.LogError(ConfIDText + "::Init: Config has no items.");
        }
        else
            MTDebug.LogError(ConfIDText + "::Init: Config is null");
    }

    private void InitStreakRewardsConfig()
    {
        string ConfIDText = LuckyStreakActivityConfigEnumsFileEnum.LuckyStreakRewardsConf.ToString();
        Dictionary<string, MTJSONObject> dict = Singleton<GameConfig>.Instance.GetConfig(ConfIDText).dict;
        // The list is cleared before parsing, so calling Init again replaces the rewards instead
        // of duplicating them.
        luckyStreakRewardItems.Clear();
        if (dict != null)
        {
            if (dict.Count != 1)
                MTDebug.LogError(ConfIDText + "::Init: Config should has only one object.");
            Dictionary<string, MTJSONObject>.Enumerator enumerator = dict.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> newDict = enumerator.Current.Value.dict;
            if (newDict.Count > 0)
            {
                enumerator = newDict.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    Dictionary<string, MTJSONObject> dataDict = enumerator.Current.Value.dict;
                    int streakValue = dataDict["streakCount"].i;
                    List<SystemAwardItem> rewardsValue = new List<SystemAwardItem>();
                    List<MTJSONObject> rewardValues = dataDict["rewards"].list;
                    // Every reward JSON becomes a SystemAwardItem. Two entries with the same
                    // streakCount are both kept, but lookup returns only the first.
                    foreach (MTJSONObject rewardValue in rewardValues)
                    {
                        rewardsValue.Add(new SystemAwardItem(rewardValue));
                    }
                    luckyStreakRewardItems.Add(new LuckyStreakRewardItem(streakValue, rewardsValue));
                }
            }
            else
                MTDebug.LogError(ConfIDText + "::Init: Config has no items.");
        }
        else
            MTDebug.LogError(ConfIDText + "::Init: Config is null");
    }
}
