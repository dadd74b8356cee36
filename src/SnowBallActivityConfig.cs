/*
 * Loads the snowball activity tables from GameConfig into in-memory lists and one static record,
 * then answers lookups over them. Init must run before any getter. Until then the lists are empty
 * and staticItem holds zero and null fields, so lookups return their fallbacks. Each Init* method
 * reads one named config, takes its first top-level object, walks its rows and builds one item per
 * row. The getters scan the lists linearly and return the first match or a default value; two of
 * them re-sort a list in place before scanning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

#region data

//雪球活动配置表
public class SnowBallActivityConfig : MonoBehaviour
{
    /// <summary>
    /// Backing field for the lazily created singleton; it stays null until Instance is first read.
    /// </summary>
    private static SnowBallActivityConfig _instance = null;
    public static SnowBallActivityConfig Instance
    {
        get
        {
            // The first read creates a dedicated GameObject that is kept across scene loads and
            // adds this component to it. It does not call Init, so callers must do that before
            // relying on the data.
            if (_instance == null)
            {
                var go = new GameObject("SnowBallActivityConfig");
                _instance = go.AddComponent<SnowBallActivityConfig>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }
    /// <summary>
    /// Filled by InitStaticConfig. As a struct it holds zeros and null strings until then, so
    /// GetPerSnowScore and GetOperateCount return 0 before Init.
    /// </summary>
    public SnowBallStaticItem staticItem;
    public List<SnowBallLevelItem> levelItems = new List<SnowBallLevelItem>();
    public List<SnowBallUserCategoryItem> userCategoryItems = new List<SnowBallUserCategoryItem>();
    public List<SnowBallNpcCategoryItem> npcCategoryItems = new List<SnowBallNpcCategoryItem>();
    public List<SnowBallScoreItem> scoreItems = new List<SnowBallScoreItem>();
    public List<SnowBallRankAwardItem> rankAwardItems = new List<SnowBallRankAwardItem>();

    /// <summary>
    /// Loads the six tables in a fixed order, and none of the steps reads another's result. A step
    /// whose config is missing or has no rows logs an error and leaves its data empty, or default
    /// for staticItem.
    /// </summary>
    public void Init()
    {
        InitStaticConfig();
        InitLevelConfig();
        InitUserCategoryConfig();
        InitNpcCategoryConfig();
        InitScoreConfig();
        InitRankConfig();
    }

    // 获取玩家类型
    public string GetPlayerCategory(int playerCrossCount)
    {
        string cValue = "E";
        // Sorts the stored list in place by pass count, highest first, so the loop returns the
        // highest threshold the player reaches. Example: with thresholds 10, 5 and 0 and
        // playerCrossCount 7, the loop skips 10 and returns the category at 5. If no threshold is
        // reached, the result stays "E".
        userCategoryItems.Sort((item1, item2) => item2.daylyPassCount.CompareTo(item1.daylyPassCount));
        for (int i = 0; i < userCategoryItems.Count; i++)
        {
            if (playerCrossCount >= userCategoryItems[i].daylyPassCount)
            {
                cValue = userCategoryItems[i].playerCategory;
                return cValue;
            }
        }
        return cValue;
    }

    // 玩家类型对应的NPCGroup集合
    public List<string> GetNpcGroupsByPlayerCategory(string playerCValue)
    {
        List<string> groups = new List<string>();
        foreach (var item in userCategoryItems)
        {
            // Uses an exact, case-sensitive string match and the first matching item wins. An
            // unknown category yields a new empty list rather than null.
            if (string.Equals(playerCValue, item.playerCategory))
            {
                groups = item.npcGroups;
                return groups;
            }
        }
        return groups;
    }

    // 雪球级别对应的雪球数量
    public int GetSnowCount(int lv)
    {
        int count = 0;
        // Returns the snowCount of the first row whose level equals lv, or 0 when no row has that
        // level, for example when lv is above every configured level.
        foreach (var item in levelItems)
        {
            if (item.snowLevel == lv)
            {
                count = item.snowCount;
                return count;
            }
        }
        return count;
    }

    public int GetPerSnowScore()
    {
        return staticItem.perSnowScore;
    }

    public int GetOperateCount()
    {
        return staticItem.operateCount;
    }

    // 等级所获得的总分数
    public int GetSnowTotalScore(int lv)
    {
        int score = 0;
        // Same scan as GetSnowCount, but it returns the row's totalScore, which InitLevelConfig
        // fills from the completeScore column. Returns 0 when the level is absent.
        foreach (var item in levelItems)
        {
            if (item.snowLevel == lv)
            {
                score = item.totalScore;
                return score;
            }
        }
        return score;
    }

    // 获取NPCItemData
    public SnowBallNpcCategoryItem GetNpcItemDataByCategory(string cateValue)
    {
        // Starts with a freshly constructed item, so a category missing from the table yields a
        // default object instead of null.
        SnowBallNpcCategoryItem npcItem = new SnowBallNpcCategoryItem();
        foreach (var item in npcCategoryItems)
        {
            if (string.Equals(cateValue, item.npcCategory))
            {
                npcItem = item;
                return npcItem;
            }
        }
        return npcItem;
    }

    // 积分赛段对应的任务数据
    public SnowBallScoreItem GetScoreItemByGrade(int gradeValue)
    {
        // Grades are matched exactly. With no match the caller receives a freshly constructed
        // default item rather than null.
        SnowBallScoreItem item = new SnowBallScoreItem();
        foreach (var row in scoreItems)
        {
            if (row.grade == gradeValue)
            {
                item = row;
                return item;
            }
        }
        return item;
    }

    public List<SystemAwardItem> GetLastAwardByRank(int rankValue)
    {
        List<SystemAwardItem> addAwards = new List<SystemAwardItem>();
        // Ranks 1 to 3 need an exact row. If none exists, the method falls through and returns the
        // empty list.
        if (rankValue == 1 || rankValue == 2 || rankValue == 3)
        {
            foreach (var item in rankAwardItems)
            {
                if (item.rank == rankValue)
                {
                    addAwards = item.awards;
                    return addAwards;
                }
            }
        }
        else
        {
            // For any other rank, rows are sorted ascending in place and the first row whose rank
            // is at least rankValue is used, so each row covers the ranks up to its own value.
            // Example: rows 1, 2, 3, 10, 50 and rankValue 7 give the awards of row 10. rankValue
            // 60 matches nothing and gets an empty list, while 0 or below takes the smallest row.
            rankAwardItems.Sort((item1, item2) => item1.rank.CompareTo(item2.rank));
            for (int i = 0; i < rankAwardItems.Count; i++)
            {
                if (rankValue <= rankAwardItems[i].rank)
                {
                    addAwards = rankAwardItems[i].awards;
                    return addAwards;
                }
            }
        }
        return addAwards;
    }
    #region InitConfig
    private void InitStaticConfig()
    {
        // Reset first, so a missing or empty config still leaves a defined default record.
        staticItem = new SnowBallStaticItem();
        var staticConfigName = SnowBallActivityConfigEnumsFileEnum.SnowBallStaticConf.ToString();
        var dict = Singleton<GameConfig>.Instance.GetConfig(staticConfigName).dict;
        if (dict != null)
        {
            // A count other than one is only logged. Loading continues with whichever top-level
            // object the enumerator yields first.
            if (dict.Count != 1)   //Config should has only one object
                MTDebug.LogError(staticConfigName + "::Init: Config should has only one object.");
            var ite = dict.GetEnumerator();
            ite.MoveNext();
            // Descends one level: the children of the first top-level object are the rows.
            dict = ite.Current.Value.dict;
            if (dict.Count > 0)
            {

                ite = dict.GetEnumerator();
                while (ite.MoveNext())
                {
                    // Each row is an object keyed by column name. The indexed columns must be
                    // present, while operateCount below is read with a fallback.
                    var columns = ite.Current.Value.dict; //Dictionary<string, MTJSONObject>
                    var maxLv = columns["maxLv"].i;
                    var beginLv = columns["beginLv"].i;
                    var streakMax = columns["streakMax"].i;
                    var addScore = columns["addScore"].i;
                    var addNpcCategory = columns["addNpcCategory"].s;
                    var perSnowScore = columns["perSnowScore"].i;

                    // Read through GetInt with a default of 0, so rows without this column still
                    // load.
                    var operateCount = ite.Current.Value.GetInt("operateCount", 0);
                    var beginCutscenePath = columns["beginCutscenePath"].s;
                    // Overwritten on every row, so with several rows the last one enumerated is
                    // kept.
                    staticItem = new SnowBallStaticItem(maxLv, beginLv, streakMax, addScore, addNpcCategory, perSnowScore, operateCount, beginCutscenePath);
                }
            }
            else
            {
                MTDebug.LogError(staticConfigName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(staticConfigName + "::Init: Config is null");
        }
    }

    /// <summary>
    /// Builds one SnowBallLevelItem per row. Lookups return the first row added for a level, so
    /// with duplicate levels later rows are never returned.
    /// </summary>
    private void InitLevelConfig()
    {
        var levelConfigName = SnowBallActivityConfigEnumsFileEnum.SnowBallLevelConf.ToString();
        var dict = Singleton<GameConfig>.Instance.GetConfig(levelConfigName).dict;
        // Cleared before loading, so calling Init again replaces rows rather than duplicating
        // them. On a missing config the list stays empty. The other list loaders below clear their
        // lists the same way.
        this.levelItems.Clear();
        if (dict != null)
        {
            if (dict.Count != 1)   //Config should has only one object
                MTDebug.LogError(levelConfigName + "::Init: Config should has only one object.");
            var ite = dict.GetEnumerator();
            ite.MoveNext();
            dict = ite.Current.Value.dict;
            if (dict.Count > 0)
            {

                ite = dict.GetEnumerator();
                while (ite.MoveNext())
                {
                    var columns = ite.Current.Value.dict; //Dictionary<string, MTJSONObject>
                    var snowLevel = columns["level"].i;
                    var snowCount = columns["snowCount"].i;
                    var snowScore = columns["snowScore"].i;
                    var totalScore = columns["completeScore"].i;
                    var item = new SnowBallLevelItem(snowLevel, snowCount, snowScore, totalScore);
                    levelItems.Add(item);
                }
            }
            else
            {
                MTDebug.LogError(levelConfigName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(levelConfigName + "::Init: Config is null");
        }
    }

    private void InitUserCategoryConfig()
    {
        var configName = SnowBallActivityConfigEnumsFileEnum.SnowBallUserCategoryConf.ToString();
        var dict = Singleton<GameConfig>.Instance.GetConfig(configName).dict;
        this.userCategoryItems.Clear();
        if (dict != null)
        {
            if (dict.Count != 1)   //Config should has only one object
                MTDebug.LogError(configName + "::Init: Config should has only one object.");
            var ite = dict.GetEnumerator();
            ite.MoveNext();
            dict = ite.Current.Value.dict;
            if (dict.Count > 0)
            {

                ite = dict.GetEnumerator();
                while (ite.MoveNext())
                {
                    var columns = ite.Current.Value.dict; //Dictionary<string, MTJSONObject>
                    var pCategory = columns["playerCategory"].s;
                    // Read as a float, unlike the integer columns. GetPlayerCategory compares its
                    // integer pass count against this value.
                    var crossCount = columns["DailyPassCount"].f;
                    var npcGroupObjects = columns["NPCGroups"].list;
                    List<string> npcGroups = new List<string>();
                    // Each element of the NPCGroups array contributes its string value, keeping
                    // config order.
                    foreach (var groupObject in npcGroupObjects)
                    {
                        npcGroups.Add(groupObject.s);
                    }
                    var item = new SnowBallUserCategoryItem(pCategory, crossCount, npcGroups);
                    userCategoryItems.Add(item);
                }
            }
            else
            {
                MTDebug.LogError(configName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(configName + "::Init: Config is null");
        }
    }

    /// <summary>
    /// Builds one entry per NPC category row. GetNpcItemDataByCategory finds entries by their
    /// npcCategory string.
    /// </summary>
    private void InitNpcCategoryConfig()
    {
        var configName = SnowBallActivityConfigEnumsFileEnum.SnowBallNpcDataConf.ToString();
        var dict = Singleton<GameConfig>.Instance.GetConfig(configName).dict;
        this.npcCategoryItems.Clear();
        if (dict != null)
        {
            if (dict.Count != 1)   //Config should has only one object
                MTDebug.LogError(configName + "::Init: Config should has only one object.");
            var ite = dict.GetEnumerator();
            ite.MoveNext();
            dict = ite.Current.Value.dict;
            if (dict.Count > 0)
            {

                ite = dict.GetEnumerator();
                while (ite.MoveNext())
                {
                    var columns = ite.Current.Value.dict; //Dictionary<string, MTJSONObject>
                    var npcCategory = columns["npcCategory"].s;
                    var count = columns["count"].i;
                    var refreshMin = columns["refreshMin"].i;
                    var refreshMax = columns["refreshMax"].i;
                    var oneLvScoreMin = columns["oneLevelScoreMin"].i;
                    var oneLvScoreMax = columns["oneLevelScoreMax"].i;
                    var refreshTime = columns["refreshTime"].i;
                    var item = new SnowBallNpcCategoryItem(npcCategory, count, refreshMin, refreshMax, oneLvScoreMin, oneLvScoreMax, refreshTime);
                    npcCategoryItems.Add(item);
                }
            }
            else
            {
                MTDebug.LogError(configName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(configName + "::Init: Config is null");
        }
    }

    /// <summary>
    /// Each score row carries four arrays, converted element by element. The completion rewards and
    /// awards become SystemAwardItem lists, and the two skin arrays become string lists, each
    /// paired with its own icon string.
    /// </summary>
    private void InitScoreConfig()
    {
        var configName = SnowBallActivityConfigEnumsFileEnum.SnowBallScoreConf.ToString();
        var dict = Singleton<GameConfig>.Instance.GetConfig(configName).dict;
        this.scoreItems.Clear();
        if (dict != null)
        {
            if (dict.Count != 1)   //Config should has only one object
                MTDebug.LogError(configName + "::Init: Config should has only one object.");
            var ite = dict.GetEnumerator();
            ite.MoveNext();
            dict = ite.Current.Value.dict;
            if (dict.Count > 0)
            {

                ite = dict.GetEnumerator();
                while (ite.MoveNext())
                {
                    var columns = ite.Current.Value.dict; //Dictionary<string, MTJSONObject>
                    var grade = columns["grade"].i;
                    var needScore = columns["needScore"].i;
                    var awardType = columns["awardType"].i;
                    // 完成奖励
                    var rewardObject = columns["completeRewards"].list;
                    List<SystemAwardItem> completeAwards = new List<SystemAwardItem>();
                    foreach (var columnItem in rewardObject)
                    {
                        completeAwards.Add(new SystemAwardItem(columnItem));
                    }
                    // 奖励
                    var awardObject = columns["awards"].list;
                    List<SystemAwardItem> awards = new List<SystemAwardItem>();
                    foreach (var columnItem in awardObject)
                    {
                        awards.Add(new SystemAwardItem(columnItem));
                    }
                    // 完成时的皮肤
                    var completeSkinObject = columns["completeTaskSkins"].list;
                    List<string> completeSkins = new List<string>();
                    foreach (var s in completeSkinObject)
                    {
                        completeSkins.Add(s.s);
                    }
                    var completeIcon = columns["completeTaskIcon"].s;
                    // 未完成时的皮肤
                    var skinsObject = columns["skins"].list;
                    List<string> skins = new List<string>();
                    foreach (var s in skinsObject)
                    {
                        skins.Add(s.s);
                    }
                    var icon = columns["icon"].s;
                    // The argument order pairs completeSkins with completeIcon and skins with
                    // icon. Swapping them would exchange the completed and uncompleted visuals.
                    var item = new SnowBallScoreItem(grade, needScore, awardType, completeAwards, awards, completeSkins, completeIcon, skins, icon);
                    scoreItems.Add(item);
                }
            }
            else
            {
                MTDebug.LogError(configName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(configName + "::Init: Config is null");
        }
    }

    /// <summary>
    /// Rank rows are stored in config order. GetLastAwardByRank sorts them when it needs range
    /// matching.
    /// </summary>
    private void InitRankConfig()
    {
        var configName = SnowBallActivityConfigEnumsFileEnum.SnowBallRankAwardConf.ToString();
        var dict = Singleton<GameConfig>.Instance.GetConfig(configName).dict;
        this.rankAwardItems.Clear();
        if (dict != null)
        {
            if (dict.Count != 1)   //Config should has only one object
                MTDebug.LogError(configName + "::Init: Config should has only one object.");
            var ite = dict.GetEnumerator();
            ite.MoveNext();
            dict = ite.Current.Value.dict;
            if (dict.Count > 0)
            {

                ite = dict.GetEnumerator();
                while (ite.MoveNext())
                {
                    var columns = ite.Current.Value.dict; //Dictionary<string, MTJSONObject>
                    var rankValue = columns["rank"].i;
                    // 奖励
                    var awardObject = columns["awards"].list;
                    List<SystemAwardItem> awards = new List<SystemAwardItem>();
                    foreach (var columnItem in awardObject)
                    {
                        awards.Add(new SystemAwardItem(columnItem));
                    }
                    var item = new SnowBallRankAwardItem(rankValue, awards);
                    rankAwardItems.Add(item);
                }
            }
            else
            {
                MTDebug.LogError(configName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(configName + "::Init: Config is null");
        }
    }
    #endregion
}

/// <summary>
/// A plain value type holding the single-row static settings. Copying it copies every field, so
/// changes made to a copy do not reach SnowBallActivityConfig.staticItem.
/// </summary>
[Serializable]
public struct SnowBallStaticItem
{
    public int snowMaxLv;          //雪球最大级别
    public int beginLv;             //开始级别
    public int streakMax;           //最大连胜数
    public int addScore;            //连胜时增加积分
    public string addNpcCategory;   //向玩家匹配类型
    public int perSnowScore;        //点击一次雪球机器获得的积分
    public int operateCount;        //玩家操作多少次开始赠送礼包
    public string beginCutScenePath;  //分数赛段引导演出路径

    /// <summary>
    /// The parameters follow the order in which InitStaticConfig reads the columns; the maxLv
    /// column goes to snowMaxLv.
    /// </summary>
    public SnowBallStaticItem(int snowMaxLvValue, int beginLvValue, int streakMaxValue, int addScoreValue, string addNpcCategoryValue,
        int perSnowScoreValue, int operateCountValue, string beginCutscenePathValue)
    {
        snowMaxLv = snowMaxLvValue;
        beginLv = beginLvValue;
        streakMax = streakMaxValue;
        addScore = addScoreValue;
        addNpcCategory = addNpcCategoryValue;
        perSnowScore = perSnowScoreValue;
        operateCount = operateCountValue;
        beginCutScenePath = beginCutscenePathValue;
    }
}
#endregion
