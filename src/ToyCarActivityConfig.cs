/*
 * Loads the toy car activity's config tables into one shared instance and answers lookups against
 * them. Init must run before any getter. It reads, in this order, the common table for the score
 * multiplier, player groups, NPC groups, rank awards, team awards and finally the cutscene path
 * table. Each reader expects its table to wrap a single object whose inner dict holds the entries;
 * if the count is not one it logs an error and then reads the first enumerated entry. Player
 * groups are kept sorted by pass threshold, highest first, and GetPlayerGroupConf relies on that
 * order. The readers clear their collections first, so calling Init again replaces the data rather
 * than adding to it.
 */
using System.Collections.Generic;

public class ToyCarActivityConfig
{
    public class PlayerGroupConf
    {
        /// <summary>
        /// Key of the entry in the player group table.
        /// </summary>
        public string groupId;
        /// <summary>
        /// Smallest pass count that still qualifies for this group; GetPlayerGroupConf compares the
        /// player's count against it.
        /// </summary>
        public int dailyMinPassCount;
        public string[] npcGroups;

        public PlayerGroupConf(string groupId, QuabeRex.Utils.MTJSONObject json)
        {
            this.groupId = groupId;
            dailyMinPassCount = json.GetInt("DailyMinPassCount", 0);

            // There are always four slots, filled from NPCGroup1 to NPCGroup4 in order. A missing
            // key stores String.Empty instead of null.
            npcGroups = new string[4];
            npcGroups[0] = json.GetString("NPCGroup1", System.String.Empty);
            npcGroups[1] = json.GetString("NPCGroup2", System.String.Empty);
            npcGroups[2] = json.GetString("NPCGroup3", System.String.Empty);
            npcGroups[3] = json.GetString("NPCGroup4", System.String.Empty);
        }
    }

    public class NPCGroupConf
    {
        public string id;

        public int minDailyPass;
        public int maxDailyPass;
        public int minPillowCountPerMission;
        public int maxPillowCountPerMission;
        public int refreshSpeed;

        /// <summary>
        /// Each value falls back to 0 when its key is absent from the entry.
        /// </summary>
        public NPCGroupConf(string id, QuabeRex.Utils.MTJSONObject json)
        {
            this.id = id;
            minDailyPass = json.GetInt("minDailyPass", 0);
            maxDailyPass = json.GetInt("maxDailyPass", 0);
            minPillowCountPerMission = json.GetInt("minPillowCountPerMission", 0);
            maxPillowCountPerMission = json.GetInt("maxPillowCountPerMission", 0);
            refreshSpeed = json.GetInt("refreshSpeed", 0);
        }
    }

    /// <summary>
    /// One rank award tier, parsed from one table entry: an integer id taken from the entry key, a
    /// score and its award items.
    /// </summary>
    public class PersonalAwardsConf
    {
        public int id;
        public int score;
        public List<SystemAwardItem> awards = new List<SystemAwardItem>();

        public PersonalAwardsConf(int id, QuabeRex.Utils.MTJSONObject json)
        {
            this.id = id;

            score = json.GetInt("score", 0);

            //awards
            var awardsConf = json.Get("awards").list;
            // The awards array is walked directly, so every entry needs one. Each element becomes
            // one SystemAwardItem, kept in table order.
            foreach (var award in awardsConf)
            {
                var item = new SystemAwardItem(award);
                awards.Add(item);
            }
        }
    }

    #region field
    /// <summary>
    /// 活动配置,单例实例.
    /// </summary>
    private static ToyCarActivityConfig _instance;

    /// <summary>
    /// 玩家分组信息
    /// </summary>
    private List<PlayerGroupConf> _playerGroups;

    /// <summary>
    /// npc分组信息 key value pair.
    /// </summary>
    private Dictionary<string, NPCGroupConf> _npcGroups;

    /// <summary>
    /// 组队奖励，组队奖励可能存在多种组合，
    /// _teamAwards第二级嵌套是解决该问题的。
    /// </summary>
    private List<List<SystemAwardItem>> _teamAwards;

    /// <summary>
    /// 排名奖励,根据ID值索引，在个人排名界面展示时使用该列表。
    /// </summary>
    private List<PersonalAwardsConf> _rankAwards;

    /// <summary>
    /// 玩家积分倍率.
    /// </summary>
    public int scoreMagnification = 1;

    /// <summary>
    /// 导出软编码相关。
    /// </summary>
    public ToyCarStaticItem staticItem = new ToyCarStaticItem();
    #endregion

    #region Constructor

    /// <summary>
    /// 构造函数初始化list和dictionary。
    /// </summary>
    public ToyCarActivityConfig()
    {
        // The readers only clear these collections and never replace them, so the same objects
        // last for the life of the instance.
        _playerGroups = new List<PlayerGroupConf>();
        _npcGroups = new Dictionary<string, NPCGroupConf>();
        _teamAwards = new List<List<SystemAwardItem>>();
        _rankAwards = new List<PersonalAwardsConf>();
    }
    #endregion

    #region Properties
    /// <summary>
    /// 单例,静态实例访问,如果实例正空,调用构造函数初始化.
    /// </summary>
    public static ToyCarActivityConfig Current
    {
        get
        {
            // The instance is created on first access and holds empty collections, with
            // scoreMagnification at 1, until Init has run.
            if (_instance == null)
            {
                _instance = new ToyCarActivityConfig();
            }
            return _instance;
        }
    }
    #endregion

    #region Method
    /// <summary>
    /// 初始化静态配置资源,公共接口读取所有小汽车活动相关配置.
    /// </summary>
    public void Init()
    {
        // Table names are the enum member names through ToString, so renaming a member changes
        // which table is read. InitStaticConfig comes last and replaces staticItem.
        ReadCommonConf(ToyCarActivityConfigEnumsFileEnum.ToyCarActivityCommonConf.ToString());
        ReadPlayerGroupsConf(ToyCarActivityConfigEnumsFileEnum.ToyCarActivityPlayerGroup.ToString());
        ReadNPCGroupsConf(ToyCarActivityConfigEnumsFileEnum.ToyCarActivityNPCGroup.ToString());
        ReadPersonalAwardsConf(ToyCarActivityConfigEnumsFileEnum.ToyCarActivityPersonalAwards.ToString());
        ReadTeamAwardsConf(ToyCarActivityConfigEnumsFileEnum.ToyCarActivityTeamAwards.ToString());

        InitStaticConfig();
    }

    /// <summary>
    /// 根据表名读取小汽车活动配置参数.
    /// </summary>
    /// <param name="tableName">表名,枚举</param>
    private void ReadCommonConf(string tableName)
    {
        // The inner dict maps setting names to objects, and each object keeps its value under the
        // key v0.
        var dict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError("ToyCarActivityConfig::ReadPlayerGroupsConf: Config should has only one object.");
            }

            var e = dict.GetEnumerator();
            e.MoveNext();
            var commonConfig = e.Current.Value.dict;

            //read config items.
            if (commonConfig.Count > 0)
            {
                // e is reused for the inner dict. This compiles only because both dicts return the
                // same enumerator type.
                e = commonConfig.GetEnumerator();
                while (e.MoveNext())
                {
                    var key = e.Current.Key;
                    var value = e.Current.Value;

                    //read scoreMagnification
                    if (key == "scoreMagnification")
                    {
                        // Only this key is read and every other key is ignored. If the key is
                        // absent, the earlier value stays; if v0 is absent, the multiplier becomes
                        // 0, not 1.
                        scoreMagnification = value.GetInt("v0", 0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 根据表名读取玩家分组配置.
    /// </summary>
    /// <param name="tableName">表名,枚举</param>
    private void ReadPlayerGroupsConf(string tableName)
    {
        //clear list.
        _playerGroups.Clear();

        // The list was cleared just above, so a repeated Init leaves only the groups read now.
        var dict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError("ToyCarActivityConfig::ReadPlayerGroupsConf: Config should has only one object.");
            }

            var e = dict.GetEnumerator();
            e.MoveNext();
            var groupsConfig = e.Current.Value.dict;

            //read config items.
            if (groupsConfig.Count > 0)
            {
                e = groupsConfig.GetEnumerator();
                while (e.MoveNext())
                {
                    var key = e.Current.Key;
                    var value = e.Current.Value;

                    //deal with item
                    var item = new PlayerGroupConf(key, value);
                    // Groups are added in enumeration order; the sort below sets their final
                    // order.
                    _playerGroups.Add(item);
                }

                //sort group with DailyMinPassCount desc.
                _playerGroups.Sort((PlayerGroupConf item1, PlayerGroupConf item2) =>
                {
                    // Descending order lets the lookup stop at the highest threshold the player
                    // reaches. For example, thresholds 0, 10, 5 become 10, 5, 0. List.Sort is
                    // unstable, so groups with equal thresholds keep no fixed order.
                    return item2.dailyMinPassCount.CompareTo(item1.dailyMinPassCount);
                });
            }
            else
            {
                MTDebug.LogError("ToyCarActivityConfig::ReadPlayerGroupsConf: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("ToyCarActivityConfig::ReadPlayerGroupsConf: Config is null.");
        }
    }

    /// <summary>
    /// 读NPC分组,主要是拿到这组npc信息，作为一个key/value pair，放到全局的dictionary里
    /// 方便进行对应npc分组的验索.
    /// </summary>
    /// <param name="tableName">表名.</param>
    private void ReadNPCGroupsConf(string tableName)
    {
        //clear dictionary.
        _npcGroups.Clear();

        var dict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError("ToyCarActivityConfig::ReadNPCGroupsConf: Config should has only one object.");
            }

            var e = dict.GetEnumerator();
            e.MoveNext();
            var npcGroupsConfig = e.Current.Value.dict;

            //read config items.
            if (npcGroupsConfig.Count > 0)
            {
                e = npcGroupsConfig.GetEnumerator();
                while (e.MoveNext())
                {
                    var key = e.Current.Key;
                    var value = e.Current.Value;

                    //deal with item
                    var item = new NPCGroupConf(key, value);
                    // Entries are keyed by the table's entry key, which is the id GetNPCGroupConf
                    // looks up.
                    _npcGroups.Add(key, item);
                }
            }
            else
            {
                MTDebug.LogError("ToyCarActivityConfig::ReadNPCGroupsConf: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("ToyCarActivityConfig::ReadNPCGroupsConf: Config is null.");
        }
    }

    /// <summary>
    /// 读组队奖励.
    /// </summary>
    /// <param name="tableName">表名.</param>
    private void ReadTeamAwardsConf(string tableName)
    {
        //clear list.
        _teamAwards.Clear();

        var dict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError("ToyCarActivityConfig::ReadBaseAwardsConf: Config should has only one object.");
            }

            var e = dict.GetEnumerator();
            e.MoveNext();
            var baseAwardsConfig = e.Current.Value.dict;

            //read config items.
            if (baseAwardsConfig.Count > 0)
            {
                e = baseAwardsConfig.GetEnumerator();
                while (e.MoveNext())
                {
                    var key = e.Current.Key;
                    var value = e.Current.Value;

                    //deal with item
                    var awards = value.Get("awards").list;
                    // Each table entry is one possible award set. The entry key is dropped and the
                    // sets are stored in enumeration order for GetTeamAwards to pick from.
                    var item = new List<SystemAwardItem>();
                    foreach (var award in awards)
                    {
                        //deal with single award
                        var sigleAward = new SystemAwardItem(award);
                        item.Add(sigleAward);
                    }
                    _teamAwards.Add(item);
                }
            }
            else
            {
                MTDebug.LogError("ToyCarActivityConfig::ReadBaseAwardsConf: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("ToyCarActivityConfig::ReadBaseAwardsConf: Config is null.");
        }
    }

    /// <summary>
    /// 读个人奖励信息.
    /// </summary>
    /// <param name="tableName">表名,枚举.</param>
    private void ReadPersonalAwardsConf(string tableName)
    {
        //clear list.
        _rankAwards.Clear();

        var dict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError("ToyCarActivityConfig::ReadRankAwardsConf: Config should has only one object.");
            }

            var e = dict.GetEnumerator();
            e.MoveNext();
            var rankAwardsConfig = e.Current.Value.dict;

            //read config items.
            if (rankAwardsConfig.Count > 0)
            {
                e = rankAwardsConfig.GetEnumerator();
                while (e.MoveNext())
                {
                    // Keys must be integer strings. int.Parse throws FormatException otherwise,
                    // and that aborts Init before the team awards and the static config are read.
                    var key = e.Current.Key;
                    var value = e.Current.Value;

                    //deal with item
                    var item = new PersonalAwardsConf(int.Parse(key), value);
                    _rankAwards.Add(item);
                }

                //sort score asc.
                _rankAwards.Sort((PersonalAwardsConf item1, PersonalAwardsConf item2) =>
                {
                    // Sorts ascending by score, for example 800, 100, 300 into 100, 300, 800.
                    // GetPersonalAwards matches by id, so this order does not change its result.
                    return item1.score.CompareTo(item2.score);
                });
            }
            else
            {
                MTDebug.LogError("ToyCarActivityConfig::ReadRankAwardsConf: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("ToyCarActivityConfig::ReadRankAwardsConf: Config is null.");
        }
    }

    /// <summary>
    /// 根据玩家数据获取玩家分组配置.
    /// </summary>
    /// <param name="lastDayLevelPassedCount">玩家昨日关卡通过数.</param>
    /// <returns></returns>
    public PlayerGroupConf GetPlayerGroupConf(int lastDayLevelPassedCount)
    {
        PlayerGroupConf ret = null;
        // Groups run from the highest threshold down, and the first one the count reaches wins.
        // With thresholds 10, 5, 3, a count of 4 fails 10 and 5 and returns the 3 group. A count
        // of 2 matches nothing.
        foreach (var group in _playerGroups)
        {
            if (lastDayLevelPassedCount >= group.dailyMinPassCount)
            {
                ret = group;
                break;
            }
        }

        if (ret == null)
        {
            // When no group matches, the fallback is the last group, which is the lowest one.
            // This needs at least one group or it throws.
            ret = _playerGroups[_playerGroups.Count - 1];
        }

        return ret;
    }

    /// <summary>
    /// 根据npc分组id值，查找npc分组信息.
    /// </summary>
    /// <param name="groupId">gropu id.</param>
    /// <returns></returns>
    public NPCGroupConf GetNPCGroupConf(string groupId)
    {
        // The dictionary indexer throws KeyNotFoundException for an unknown id and
        // ArgumentNullException for null.
        return _npcGroups[groupId];
    }

    /// <summary>
    /// 随机一个组队奖励.
    /// </summary>
    /// <returns></returns>
    public List<SystemAwardItem> GetTeamAwards()
    {
        // The int overload of Random.Range excludes its max, so any index from 0 to Count-1 can
        // come up. The stored list itself is returned, so a caller that changes it changes the
        // config.
        if (_teamAwards.Count > 1)
        {
            return _teamAwards[UnityEngine.Random.Range(0, _teamAwards.Count)];
        }
        else
        {
            // With a single set it is always returned. With no sets, index 0 throws
            // ArgumentOutOfRangeException.
            return _teamAwards[0];
        }
    }

    /// <summary>
    /// 获取个人奖励.
    /// </summary>
    /// <param name="id">id值.</param>
    /// <returns></returns>
    public PersonalAwardsConf GetPersonalAwards(int id)
    {
        // Linear search that returns the first tier with this id, or null when none matches.
        foreach (var item in _rankAwards)
        {
            if (id == item.id)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// 初始化静态配置,用于客户端找到剧情动画资源.
    /// </summary>
    private void InitStaticConfig()
    {
        //init struct items.
        staticItem = new ToyCarStaticItem();

        // staticItem was reset just above, so a missing or empty table leaves every path null
        // instead of keeping values from an earlier Init.
        string tableName = ToyCarActivityConfigEnumsFileEnum.ToyCarStaticConf.ToString();
        var dict = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
        if (dict != null)
        {
            if (dict.Count != 1)
            {
                MTDebug.LogError(tableName + "::Init: Config should has only one object.");
            }

            var e = dict.GetEnumerator();
            e.MoveNext();
            var items = e.Current.Value.dict;

            //read config items.
            if (items.Count > 0)
            {
                e = items.GetEnumerator();
                while (e.MoveNext())
                {
                    // Each entry's dict is read by nine fixed keys: begin, lose and win, each for
                    // House, Island and Downtown.
                    var configItems = e.Current.Value.dict;

                    //begin.
                    string beginHouseValue = configItems["beginCutscenePath_House"].s;
                    string beginIslandValue = configItems["beginCutscenePath_Island"].s;
                    string beginDowntownValue = configItems["beginCutscenePath_Downtown"].s;

                    //lose.
                    string loseHouseValue = configItems["loseCutscenePath_House"].s;
                    string loseIslandValue = configItems["loseCutscenePath_Island"].s;
                    string loseDowntownValue = configItems["loseCutscenePath_Downtown"].s;

                    //win.
                    string winHouseValue = configItems["winCutscenePath_House"].s;
                    string winIslandValue = configItems["winCutscenePath_Island"].s;
                    string winDowntownValue = configItems["winCutscenePath_Downtown"].s;

                    // This is assigned once per entry, so with several entries only the last one
                    // enumerated is kept.
                    staticItem = new ToyCarStaticItem(beginHouseValue,beginIslandValue,beginDowntownValue,
                                                      loseHouseValue,loseIslandValue,loseDowntownValue,
                                                      winHouseValue,winIslandValue,winDowntownValue);
                }
            }
            else
            {
                MTDebug.LogError(tableName + "::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError(tableName + "::Init: Config is null");
        }
    }

    #endregion
}

/// <summary>
/// Serializable holder of nine cutscene paths: begin, lose and win, each for House, Island and
/// Downtown. InitStaticConfig fills it from the static table.
/// </summary>
[System.Serializable]
public struct ToyCarStaticItem
{
    public string beginCutscenePath_House;
    public string beginCutscenePath_Island;
    public string beginCutscenePath_Downtown;

    public string loseCutscenePath_House;
    public string loseCutscenePath_Island;
    public string loseCutscenePath_Downtown;

    public string winCutscenePath_House;
    public string winCutscenePath_Island;
    public string winCutscenePath_Downtown;

    public ToyCarStaticItem(
        string beginHouseValue,string beginIslandValue,string beginDowntownValue, 
        string loseHouseValue,string loseIslandValue,string loseDowntownValue,
        string winHouseValue,string winIslandValue,string winDowntownValue)
    {
        this.beginCutscenePath_House = beginHouseValue;
        this.beginCutscenePath_Island = beginIslandValue;
        this.beginCutscenePath_Downtown = beginDowntownValue;

        this.loseCutscenePath_House = loseHouseValue;
        this.loseCutscenePath_Island = loseIslandValue;
        this.loseCutscenePath_Downtown = loseDowntownValue;

        this.winCutscenePath_House = winHouseValue;
        this.winCutscenePath_Island = winIslandValue;
        this.winCutscenePath_Downtown = winDowntownValue;
    }
}
