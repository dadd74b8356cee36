/*
 * Loads the Valentine sale settings from game config into a shared component that persists across
 * scenes. One struct holds four cutscene names for each of three areas (House, Island, Downtown).
 * A list holds the login rewards for each day count. Init must run before either is read. Lookups
 * by day count log an error and return a default item when no row matches.
 */
#region

using QuabeRex;
using QuabeRex.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

#endregion

/// <summary>
/// 情人节促销的配置相关
/// </summary>
[Serializable]
public struct ValentineSaleStaticItem
{
    public string beginCutscene_House;
    public string bird1Cutscene_House;
    public string bird2Cutscene_House;
    public string endCutscene_House;
    
    public string beginCutscene_Island;
    public string bird1Cutscene_Island;
    public string bird2Cutscene_Island;
    public string endCutscene_Island;
    
    public string beginCutscene_Downtown;
    public string bird1Cutscene_Downtown;
    public string bird2Cutscene_Downtown;
    public string endCutscene_Downtown;

    /// <summary>
    /// Arguments go in area order House, Island, Downtown, and within each area begin, bird1,
    /// bird2, end.
    /// </summary>
    public ValentineSaleStaticItem(string beginCtHouseValue, string bird1CtHouseValue, 
                        string bird2CtHouseValue, string endCtHouseValue, 
                        string beginCtIslandValue, string bird1CtIslandValue,
                        string bird2CtIslandValue, string endCtIslandValue, 
                        string beginCtDowntownValue, string bird1CtDowntownValue,
                        string bird2CtDowntownValue, string endCtDowntownValue)
    {
        beginCutscene_House = beginCtHouseValue;
        bird1Cutscene_House = bird1CtHouseValue;
        bird2Cutscene_House = bird2CtHouseValue; 
        endCutscene_House = endCtHouseValue;
        
        beginCutscene_Island = beginCtIslandValue; 
        bird1Cutscene_Island = bird1CtIslandValue;
        bird2Cutscene_Island = bird2CtIslandValue; 
        endCutscene_Island = endCtIslandValue;
        
        beginCutscene_Downtown = beginCtDowntownValue;
        bird1Cutscene_Downtown = bird1CtDowntownValue;
        bird2Cutscene_Downtown = bird2CtDowntownValue; 
        endCutscene_Downtown = endCtDowntownValue;
    }

}

public class ValentineSaleConfig : MonoBehaviour
{
    private static ValentineSaleConfig _instance = null;

    public ValentineSaleStaticItem staticItem;
    
    public List<ValentineBirdLoginRewardItem> valentineBirdLoginRewardItems = new List<ValentineBirdLoginRewardItem>();

    /// <summary>
    /// Created on first access on a new GameObject marked DontDestroyOnLoad, so it survives scene
    /// changes.
    /// </summary>
    public static ValentineSaleConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                var obj = new GameObject("ValentineSaleConfig");
                _instance = obj.AddComponent<ValentineSaleConfig>();
                DontDestroyOnLoad(obj);
            }
            return _instance;
        }
    }
	
    public void Init()
    {
        InitStaticConfig();
        InitBirdLoginRewardsConfig();
    }

    public ValentineBirdLoginRewardItem GetRewardsItemByDayCount(int dayCountValue)
    {
        // Linear scan that returns the first item with a matching day count. If several rows share
        // a day, later ones are never returned.
        foreach (ValentineBirdLoginRewardItem item in valentineBirdLoginRewardItems)
        {
            if (item.dayCount == dayCountValue)
            {
                return item;
            }
        }
        MTDebug.LogError("根据当前天数拿不到情人节促销鸟登录表格的数据配置，当前天数：" + dayCountValue);
        // No match yields the default item after logging, so callers receive an empty value rather
        // than an exception.
        return default(ValentineBirdLoginRewardItem);
    }
    
    private void InitStaticConfig()
    {
        // Reset first so a failed load leaves default values rather than stale ones.
        staticItem = default(ValentineSaleStaticItem);
        string confName = ValentineSaleActivityConfigEnumsFileEnum.ValentineSaleStaticConf.ToString();
        Dictionary<string, MTJSONObject> dict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(confName).dict;
        
        if (dict != null)
        {
            // More than one top-level object is only logged; the first one enumerated is used.
            if (dict.Count != 1)
            {
                MTDebug.LogError(confName + "::Init: Config should has only one object.");
            }

            var enumerator = dict.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> subDict = enumerator.Current.Value.dict;
            if (subDict.Count > 0)
            {
                enumerator = subDict.GetEnumerator();
                // Every row overwrites staticItem, so with several rows the last one enumerated
                // wins.
                while (enumerator.MoveNext())
                {
                    Dictionary<string, MTJSONObject> _subDict = enumerator.Current.Value.dict;

                    // Config keys use "startCutscene_" and a capitalised "Bird" prefix, mapped
                    // onto the begin and bird fields. A row missing any of these keys makes the
                    // dictionary indexer throw KeyNotFoundException.
                    var beginCutscene_HouseValue = _subDict["startCutscene_House"].s;
                    var bird1Cutscene_HouseValue = _subDict["Bird1Cutscene_House"].s;
                    var bird2Cutscene_HouseValue = _subDict["Bird2Cutscene_House"].s;
                    var endCutscene_HouseValue = _subDict["endCutscene_House"].s;

                    var beginCutscene_IslandValue = _subDict["startCutscene_Island"].s;
                    var bird1Cutscene_IslandValue = _subDict["Bird1Cutscene_Island"].s;
                    var bird2Cutscene_IslandValue = _subDict["Bird2Cutscene_Island"].s;
                    var endCutscene_IslandValue = _subDict["endCutscene_Island"].s;

                    var beginCutscene_DowntownValue = _subDict["startCutscene_Downtown"].s;
                    var bird1Cutscene_DowntownValue = _subDict["Bird1Cutscene_Downtown"].s;
                    var bird2Cutscene_DowntownValue = _subDict["Bird2Cutscene_Downtown"].s;
                    var endCutscene_DowntownValue = _subDict["endCutscene_Downtown"].s;

                    staticItem = new ValentineSaleStaticItem(beginCutscene_HouseValue, bird1Cutscene_HouseValue, 
                        bird2Cutscene_HouseValue, endCutscene_HouseValue, beginCutscene_IslandValue,
                        bird1Cutscene_IslandValue, bird2Cutscene_IslandValue, endCutscene_IslandValue, 
                        beginCutscene_DowntownValue, bird1Cutscene_DowntownValue,
                        bird2Cutscene_DowntownValue, endCutscene_DowntownValue);
                }
            }
            else
            {
                MTDebug.LogError(confName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(confName + "::Init: Config is null");
        }
    }
    
    private void InitBirdLoginRewardsConfig()
    {
        string confName = ValentineSaleActivityConfigEnumsFileEnum.ValentineBirdRewardsConf.ToString();
        Dictionary<string, MTJSONObject> dict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(confName).dict;

        // Cleared before loading so calling Init again does not duplicate rows.
        valentineBirdLoginRewardItems.Clear();
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError(confName + "::Init: Config should has only one object.");
            }

            var enumerator = dict.GetEnumerator();
            enumerator.MoveNext();
            Dictionary<string, MTJSONObject> subDict = enumerator.Current.Value.dict;
            if (subDict.Count > 0)
            {
                enumerator = subDict.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var _subDict = enumerator.Current.Value.dict;
                    
                    // Each row gives an integer day count and a reward list. Every list element
                    // becomes a SystemAwardItem, in config order.
                    var dayCountValue = _subDict["dayCount"].i;

                    var tempList = new List<SystemAwardItem>();
                    var rewardsList = _subDict["rewards"].list;
                    foreach (var item in rewardsList)
                    {
                        tempList.Add(new SystemAwardItem(item));
                    }

                    
                    var valentineBirdLoginRewardItem = new ValentineBirdLoginRewardItem(dayCountValue, tempList);
                    valentineBirdLoginRewardItems.Add(valentineBirdLoginRewardItem);
                }
            }
            else
            {
                MTDebug.LogError(confName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(confName + "::Init: Config is null");
        }
    }
}
