/*
 * Holds the balloon activity's configuration as a lazily created singleton. Init reads six tables
 * from GameConfig, and each reader takes the single top-level object, walks its rows and builds
 * typed entries. Those entries are the static cutscene paths, a bomb count, player groups, NPC
 * groups keyed by id, candidate base award sets and rank award tiers. Query methods then choose a
 * player group by yesterday's pass count, an NPC group by id, a random base award set, or the
 * award tier covering a rank. The queries assume Init has already filled the collections.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using System;

public class BalloonActivityConfig
{
	/// <summary>
	/// Starts as a default struct with every path null; InitStaticConfig replaces it.
	/// </summary>
	public BalloonStaticItem staticItem = new BalloonStaticItem();
	private static BalloonActivityConfig _instance;
	/// <summary>
	/// A plain object created on first access and not tied to any GameObject.
	/// </summary>
	public static BalloonActivityConfig Current
	{
		get 
		{
			if (_instance == null)
			{
				_instance = new BalloonActivityConfig();
			}
			return _instance;
		}
	}
	public BalloonActivityConfig()
	{
		_playerGroups = new List<PlayerGroupConf>();
		_npcGroups = new Dictionary<string, NPCGroupConf>();
		_baseAwards = new List<List<SystemAwardItem>>();
		_rankAwards = new List <RankAwardsConf>();
	}

	public int baseAwardsGroupId;
	/// <summary>
	/// Set only from the common table's baseAwardBombCount row, and stays 0 when that row is
	/// absent.
	/// </summary>
	public int baseAwawrdBombCount{get; private set;}
	private List<PlayerGroupConf> _playerGroups;
	private Dictionary<string, NPCGroupConf> _npcGroups;
	private List<List<SystemAwardItem>> _baseAwards;
	private List<RankAwardsConf> _rankAwards;
	/// <summary>
	/// Every reader except ReadCommonConf clears its collection first, so re-running Init replaces
	/// those entries. The bomb count, however, keeps its previous value when the row is missing on
	/// a reload.
	/// </summary>
	public void Init()
	{
		InitStaticConfig ();
		ReadCommonConf (BalloonActivityConfigEnumsFileEnum.BalloonActivityCommonConf.ToString());
		ReadPlayerGroupsConf (BalloonActivityConfigEnumsFileEnum.BalloonActivityPlayerGroup.ToString());
		ReadNPCGroupsConf (BalloonActivityConfigEnumsFileEnum.BalloonActivityNPCGroup.ToString());
		baseAwardsGroupId = 1;
		// Only the table named BalloonActivityBaseAwardsB feeds the base award pool.
		ReadBaseAwardsConf (BalloonActivityConfigEnumsFileEnum.BalloonActivityBaseAwardsB.ToString ());
		ReadRankAwardsConf (BalloonActivityConfigEnumsFileEnum.BalloonActivityRankAwards.ToString());
	}

    private void InitStaticConfig()
    {
        // Reset first so that a null or empty table leaves all paths null instead of the values
        // from an earlier load.
        staticItem = new BalloonStaticItem();

        string tableName = BalloonActivityConfigEnumsFileEnum.BalloonActivityStaticConf.ToString();
        Dictionary<string, MTJSONObject> dict = Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
		if (dict != null) {
            if (dict.Count != 1) {
                MTDebug.LogError (tableName + "::Init: Config should has only one object.");
            }
            var ie = dict.GetEnumerator ();
            ie.MoveNext();
            var obj = ie.Current.Value.dict;
            if (obj.Count > 0) {
                ie = obj.GetEnumerator ();
                // Every row overwrites staticItem, so only the row enumerated last survives.
                while (ie.MoveNext()) {
                    var row = ie.Current.Value.dict;
                    string beginHouseValue = row["beginCutscenePath_House"].s;
                    string beginIslandValue = row["beginCutscenePath_Island"].s;
                    string beginDowntwoValue = row["beginCutscenePath_Downtown"].s;
                    string period2EndHouseValue = row["perion2EndCutscenePath_House"].s;
                    string period2EndIslandValue = row["perion2EndCutscenePath_Island"].s;
                    string period2EndDowntwoValue = row["perion2EndCutscenePath_Downtown"].s;
                    string period0EndHouseValue = row["perion0EndCutscenePath_House"].s;
                    string period0EndIslandValue = row["perion0EndCutscenePath_Island"].s;
                    string period0EndDowntwoValue = row["perion0EndCutscenePath_Downtown"].s;
                    staticItem = new BalloonStaticItem(beginHouseValue, beginIslandValue, beginDowntwoValue, period2EndHouseValue,
                        period2EndIslandValue, period2EndDowntwoValue, period0EndHouseValue,period0EndIslandValue, period0EndDowntwoValue);
                }
            } else {
                MTDebug.LogError (tableName + "::Init: Config has no items.");
            }
        } else {
            MTDebug.LogError (tableName + "::Init: Config is null");
        }
    }
	private void ReadCommonConf(string tableName)
	{

		Dictionary<string, MTJSONObject> dict = Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
		if (dict != null)
		{
			if (dict.Count != 1)
			{
				MTDebug.LogError("BalloonActivityConfig::ReadPlayerGroupsConf: Config should has only one object.");
			}			
			var ie = dict.GetEnumerator();
			ie.MoveNext();
			var obj = ie.Current.Value.dict;
			// A null or empty common table is passed over here without any log.
			if (obj.Count > 0)
			{
				ie = obj.GetEnumerator();
				while (ie.MoveNext())
				{
					string id = ie.Current.Key;
					var row = ie.Current.Value;
					// Only the row keyed baseAwardBombCount is used, reading its v0 field with a
					// default of 0; other rows are ignored.
					if(id=="baseAwardBombCount"){
						baseAwawrdBombCount=row.GetInt("v0",0);
					}
				}
			}
		}
	}


	private void ReadPlayerGroupsConf(string tableName)
	{
		// Cleared first so that a reload does not append a second copy of each group.
		_playerGroups.Clear ();

		Dictionary<string, MTJSONObject> dict = Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
		if (dict != null)
		{
			if (dict.Count != 1)
			{
				MTDebug.LogError("BalloonActivityConfig::ReadPlayerGroupsConf: Config should has only one object.");
			}			
			var ie = dict.GetEnumerator();
			ie.MoveNext();
			var obj = ie.Current.Value.dict;
			if (obj.Count > 0)
			{
				ie = obj.GetEnumerator();
				while (ie.MoveNext())
				{
					string id = ie.Current.Key;
					var row = ie.Current.Value;
					PlayerGroupConf conf = new PlayerGroupConf (id,row);
					_playerGroups.Add (conf);
				}
				//排序
				_playerGroups.Sort((PlayerGroupConf item1, PlayerGroupConf item2) => {
					return item2.dailyPassCount.CompareTo(item1.dailyPassCount);
				});
			}
			else
			{
				MTDebug.LogError("BalloonActivityConfig::ReadPlayerGroupsConf: Config has no items.");
			}
		}
		else
		{
			MTDebug.LogError("BalloonActivityConfig::ReadPlayerGroupsConf: Config is null.");
		}
	}

	private void ReadNPCGroupsConf(string tableName)
	{
		_npcGroups.Clear ();
		
		Dictionary<string, MTJSONObject> dict = Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
		if (dict != null)
		{
			if (dict.Count != 1)
			{
				MTDebug.LogError("BalloonActivityConfig::ReadNPCGroupsConf: Config should has only one object.");
			}			
			var ie = dict.GetEnumerator();
			ie.MoveNext();
			var obj = ie.Current.Value.dict;
			if (obj.Count > 0)
			{
				ie = obj.GetEnumerator();
				while (ie.MoveNext())
				{
					string id = ie.Current.Key;
					var row = ie.Current.Value;
					NPCGroupConf conf = new NPCGroupConf(id,row);
					// Keys come from the source dictionary, so they are unique. Add would throw
					// ArgumentException on a duplicate.
					_npcGroups.Add (id,conf);
				}
			}
			else
			{
				MTDebug.LogError("BalloonActivityConfig::ReadNPCGroupsConf: Config has no items.");
			}
		}
		else
		{
			MTDebug.LogError("BalloonActivityConfig::ReadNPCGroupsConf: Config is null.");
		}
	}

	private void ReadBaseAwardsConf(string tableName)
	{
		_baseAwards.Clear ();
		
		Dictionary<string, MTJSONObject> dict = Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
		if (dict != null)
		{
			if (dict.Count != 1)
			{
				MTDebug.LogError("BalloonActivityConfig::ReadBaseAwardsConf: Config should has only one object.");
			}			
			var ie = dict.GetEnumerator();
			ie.MoveNext();
			var obj = ie.Current.Value.dict;
			if (obj.Count > 0)
			{
				ie = obj.GetEnumerator();
				while (ie.MoveNext())
				{
					string id = ie.Current.Key;
					var row = ie.Current.Value;
					// Each row's awards list becomes one candidate set; the row id is not kept.
					var awards = row.Get("awards").list;
					var awardItems = new List<SystemAwardItem>();
					foreach (var v in awards)
					{
						SystemAwardItem item = new SystemAwardItem (v);
						awardItems.Add (item);
					}
					_baseAwards.Add (awardItems);
				}
			}
			else
			{
				MTDebug.LogError("BalloonActivityConfig::ReadBaseAwardsConf: Config has no items.");
			}
		}
		else
		{
			MTDebug.LogError("BalloonActivityConfig::ReadBaseAwardsConf: Config is null.");
		}
	}
	
	private void ReadRankAwardsConf(string tableName)
	{
		_rankAwards.Clear ();
		
		Dictionary<string, MTJSONObject> dict = Singleton<GameConfig>.Instance.GetConfig(tableName).dict;
		if (dict != null)
		{
			if (dict.Count != 1)
			{
				MTDebug.LogError("BalloonActivityConfig::ReadRankAwardsConf: Config should has only one object.");
			}			
			var ie = dict.GetEnumerator();
			ie.MoveNext();
			var obj = ie.Current.Value.dict;
			if (obj.Count > 0)
			{
				ie = obj.GetEnumerator();
				while (ie.MoveNext())
				{
					string id = ie.Current.Key;
					var row = ie.Current.Value;
					RankAwardsConf conf = new RankAwardsConf (row);
					_rankAwards.Add (conf);
				}
				//排序
				_rankAwards.Sort ((RankAwardsConf item1, RankAwardsConf item2) => {
					return item1.rank.CompareTo(item2.rank);
				});
			}
			else
			{
				MTDebug.LogError("BalloonActivityConfig::ReadRankAwardsConf: Config has no items.");
			}
		}
		else
		{
			MTDebug.LogError("BalloonActivityConfig::ReadRankAwardsConf: Config is null.");
		}
	}

	/// <summary>
	/// Walks groups from the highest threshold down and takes the first one the count strictly
	/// exceeds. With thresholds 10, 5 and 0, a count of 7 gives the 5 group, a count of 5 gives the
	/// 0 group, and a count of 0 matches none and falls back to the last group, which has the
	/// lowest threshold. An empty list makes that fallback index -1 and throws.
	/// </summary>
	public PlayerGroupConf GetPlayerGroupConf(int lastDayLevelPassedCount)
	{
		PlayerGroupConf conf = null;
		foreach (var c in _playerGroups)
		{
			if(lastDayLevelPassedCount > c.dailyPassCount)
			{
				conf = c;
				break;
			}
		}

		if (conf == null)
		{
			conf = _playerGroups[_playerGroups.Count - 1];
		}

		return conf;
	}

	public NPCGroupConf GetNPCGroupConf(string groupId)
	{
		// Uses the indexer, so an unknown id throws KeyNotFoundException rather than returning
		// null.
		return _npcGroups [groupId];
	}

	public List<SystemAwardItem> GetBaseAwards()
	{
		// The integer Random.Range excludes its maximum, so any index from 0 to Count-1 can be
		// picked. With an empty pool it returns 0 and the index throws.
		return _baseAwards [UnityEngine.Random.Range (0, _baseAwards.Count)];
	}

	/// <summary>
	/// Each tier's rank is an inclusive upper bound. With tiers 3, 10 and 50, rank 1 gets the
	/// tier-3 awards, rank 7 the tier-10 awards, and rank 51 gets null.
	/// </summary>
	public List<SystemAwardItem> GetRankAwards(int rank)
	{
		List<SystemAwardItem> awards = null;
		foreach (var v in _rankAwards)
		{
			if(rank <= v.rank)
			{
				awards = v.awards;
                break;
			}
		}
		return awards;
	}

	#region 内类
	/// <summary>
	/// Built from one NPC group table row; any missing key reads as 0.
	/// </summary>
	public class NPCGroupConf
	{
		public string id; //组Id
		public int minDailyPass; //闯关通过数最小
		public int maxDailyPass; //闯关通过数最大
		public int minBoomCountPerMission; //每局使用爆炸数最小
		public int maxBoomCountPerMission; //每局使用爆炸数最大
		public int npcCount; //NPC数量
		public int comboJudgeBoomCount; //COMBO判定步数
		public int minComboBoomPer; //COMBO判定步数内爆炸数最小
		public int maxComboBoomPer; //COMBO判定步数内爆炸数最大
		public int minStartBombs; //开场爆炸数最小
		public int maxStartBombs; //开场爆炸数最大
		public int refreshTime; //动画开始时间
		public int refreshTimeGap; //动画刷新时间
		public int minRefreshTimeDuration; //动画单次增加时间最小
		public int maxRefreshTimeDuration; //动画单次增加时间最大
		public NPCGroupConf(string id, MTJSONObject json)
		{
			this.id = id;
			minDailyPass = json.GetInt ("minDailyPass", 0);
			maxDailyPass = json.GetInt ("maxDailyPass", 0);
			// The JSON keys say Bomb while the fields say Boom, so renaming a field does not
			// change which key is read.
			minBoomCountPerMission = json.GetInt ("minBombCountPerMission", 0);
			maxBoomCountPerMission = json.GetInt ("maxBombCountPerMission", 0);
			npcCount = json.GetInt ("npcCount", 0);
			comboJudgeBoomCount = json.GetInt ("comboJudgeBombCount", 0);
			minComboBoomPer = json.GetInt ("minComboBombPer", 0);
			maxComboBoomPer = json.GetInt ("maxComboBombPer", 0);
			minStartBombs = json.GetInt ("minStartBombs", 0);
			maxStartBombs = json.GetInt ("maxStartBombs", 0);
			refreshTime = json.GetInt ("refreshTime", 0);
			refreshTimeGap = json.GetInt ("refreshTimeGap", 0);
			minRefreshTimeDuration = json.GetInt ("minRefreshTimeDuration", 0);
			maxRefreshTimeDuration = json.GetInt ("maxRefreshTimeDuration", 0);
		}
	}

	public class PlayerGroupConf
	{
		public string groupId;//组Id
		/// <summary>
		/// Stored as a float and compared against the integer pass count in GetPlayerGroupConf.
		/// </summary>
		public float dailyPassCount;
		public List<string> npcGroups = new List<string>();
		public PlayerGroupConf(string groupId, MTJSONObject json)
		{
			this.groupId = groupId;
			// These keys are capitalised differently from the NPC table's keys and must match the
			// table exactly.
			this.dailyPassCount = json.GetFloat ("DailyPassCount", 0);
			var groups = json.Get ("NPCGroups").list;
			foreach (MTJSONObject v in groups) {
				npcGroups.Add (v.s);
			}
		}
	}

	public class RankAwardsConf
	{
		public int rank;
		public List<SystemAwardItem> awards = new List<SystemAwardItem> ();
		
		public RankAwardsConf(MTJSONObject json)
		{
			// A missing rank reads as 0, which sorts first and covers only rank values of 0 or
			// below.
			rank = json.GetInt ("rank", 0);
			var items = json.Get ("awards").list;
			foreach(MTJSONObject v in items)
			{
				SystemAwardItem item = new SystemAwardItem(v);
				awards.Add(item);
			}
		}
	}
	#endregion
}
