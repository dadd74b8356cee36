/*
 * Loads the bake activity's tables from GameConfig into one lazily created shared instance and
 * answers random draws against them. Init must run before any getter: it reads the piece-count
 * range, per-group piece counts, level-banded group weights, per-group awards and cutscene paths.
 * GetRandCakeGroup picks the weight band for the user's passed-level count and draws a group from
 * 1 to 5, leaving out groups whose last piece is still held back. GetNextCake then cycles through
 * that group's pieces.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

public class BakeActivityConfig
{
	/// <summary>
	/// One level band of group weights. A band applies from its level upward, until a band with a
	/// higher level takes over.
	/// </summary>
	class CakeGroupWeightConfig
	{
		readonly public int level;
		/// <summary>
		/// Index i holds the weight of group i + 1.
		/// </summary>
		readonly public int[] weights = new int[5]; //1 to 5
		/// <summary>
		/// Throws if the "weights" list has fewer than 5 entries. Extra entries are ignored.
		/// </summary>
		public CakeGroupWeightConfig(MTJSONObject data)
		{
			level = data.GetInt("level");
			var weightList = data.Get("weights").list;
			for (int i = 0; i < 5; ++i)
			{
				weights[i] = weightList[i].i;
			}
		}

		/// <summary>
		/// Weighted draw of a group number from 1 to 5. It reads the shared Current config, so Init
		/// must have loaded every group 1 to 5, or the lookups throw.
		/// </summary>
		public int GetRandomIndex(BakeActivityUserModel usermodel)
		{
			int[] validWeights = new int[weights.Length];
			int sum = 0;
			for(int i = 0; i < weights.Length; ++i)
			{
				// A group gets weight 0 when the user has every piece but the last one and the
				// last piece's unlock level is still at or above levelPassedCount.
				if (BakeActivityConfig.Current.GetCakeCount(i + 1) - 1 == usermodel.GetCakeCount(i + 1)
					&& BakeActivityConfig.Current.GetCakeLastPieceUnluckLevel(i + 1) >= usermodel.levelPassedCount)
				{
					validWeights[i] = 0;
				}
				else
				{
					validWeights[i] = weights[i];
				}
				sum += validWeights[i];
			}

			// Unity's int Random.Range excludes its max, so rand falls in 1..sum. If sum is 0,
			// Range(1, 1) returns 1, no group matches, and the code falls through to the log and
			// returns 1.
			int rand = Random.Range(1, sum + 1);
			// Walks the cumulative ranges. Example: weights {10,20,0,30,40} and rand 35 give 35 >
			// 10 leaving 25, 25 > 20 leaving 5, 5 > 0 leaving 5, and 5 <= 30, so group 4 is
			// returned.
			for(int i = 0; i < validWeights.Length; ++i)
			{
				if(rand <= validWeights[i])
				{
					return i + 1;
				}
				rand -= validWeights[i];
			}

			MTDebug.LogError("BakingActivityConfig::无法生成需要的糕点坯index，返回1");
			return 1;
		}
	}

	#region singleton
	static BakeActivityConfig _instance = null;
	/// <summary>
	/// Created on first access, not on first Init. Later Init calls reload this same instance.
	/// </summary>
	public static BakeActivityConfig Current
	{
		get
		{
			if(_instance == null)
			{
				_instance = new BakeActivityConfig();
			}
			return _instance;
		}
	}
	#endregion

	public BakeActivityConfig()
	{

	}

	#region defination
	public class CakeGroupItem
	{
		public int cakePieceCount;
		public int lastPieceUnluckLevel;

		public CakeGroupItem(MTJSONObject json)
		{
			cakePieceCount = json.GetInt("cakeCount");
			lastPieceUnluckLevel = json.GetInt("lastPieceUnluckLevel");
		}
	}

	public BakeStaticItem staticItem = new BakeStaticItem();
	#endregion

	#region properties
	/// <summary>
	/// Defaults used when the common table lacks these keys.
	/// </summary>
	int cakePieceCountMin = 15;
	int cakePieceCountMax = 25;

	Dictionary<int, CakeGroupItem> cakeGroupConf = new Dictionary<int, CakeGroupItem>();
	List<CakeGroupWeightConfig> cakeGroupWeights = new List<CakeGroupWeightConfig>();
	Dictionary<int, List<SystemAwardItem>> awardsConf = new Dictionary<int, List<SystemAwardItem>>();
	#endregion

	#region methods
	public void Init()
	{
		ReadCommonConf(BakeActivityConfigEnumsFileEnum.BakeActivityCommonConf.ToString());
		ReadCakeGroupConf(BakeActivityConfigEnumsFileEnum.BakeActivityCakeGroup.ToString());
		ReadCakeGroupWeightConf(BakeActivityConfigEnumsFileEnum.BakeActivityCakeGroupWeight.ToString());
		ReadAwardsConf(BakeActivityConfigEnumsFileEnum.BakeActivityAwards.ToString());
        InitStaticConfig();
    }

	public int GetRandomCurLevelCakePieceCount()
	{
		// The +1 makes the max inclusive, so the defaults give 15 to 25.
		return Random.Range(cakePieceCountMin, cakePieceCountMax + 1);
	}

	public int GetMinCakePieceCount()
	{
		return cakePieceCountMin;
	}
	#endregion

	#region private

	void ReadCommonConf(string tableName)
	{
		var table = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName);
		var dict = table.dict;
		if (dict != null)
		{
			// With more than one top-level entry, only an error is logged. Reading still continues
			// with whichever entry the enumerator yields first.
			if (dict.Count != 1)
				MTDebug.LogError("BakeActivityConfig::ReadCommonConf: Config should has only one object.");

			var it = dict.GetEnumerator();
			it.MoveNext();
			var items = it.Current.Value.dict;
			if (items.Count > 0)
			{
				// Reuses the enumerator variable for the rows of that entry. Keys other than the
				// two piece-count names are ignored.
				it = items.GetEnumerator();
				while (it.MoveNext())
				{
					string key = it.Current.Key;
					MTJSONObject json = it.Current.Value;
					if (key == "cakePieceCountMin")
					{
						cakePieceCountMin = json.GetInt("v0");
					}
					else if (key == "cakePieceCountMax")
					{
						cakePieceCountMax = json.GetInt("v0");
					}
				}
			}
		}
	}

	void ReadCakeGroupConf(string tableName)
	{
		cakeGroupConf.Clear();
		var table = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName);
		var dict = table.dict;
		if (dict != null)
		{
			if (dict.Count != 1)
				MTDebug.LogError("BakingActivityConfig::ReadCakeGroupConf: Config should has only one object.");

			var it = dict.GetEnumerator();
			it.MoveNext();
			var items = it.Current.Value.dict;
			if (items.Count > 0)
			{
				it = items.GetEnumerator();
				while (it.MoveNext())
				{
					MTJSONObject json = it.Current.Value;
					// Dictionary.Add throws on a repeated group number.
					cakeGroupConf.Add(json.GetInt("group"), new CakeGroupItem(json));
                }
			}
		}
	}

	void ReadCakeGroupWeightConf(string tableName)
	{
		var table = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName);
		var dict = table.dict;
		if (dict != null)
		{
			if (dict.Count != 1)
				MTDebug.LogError("BakingActivityConfig::ReadCakeGroupWeightConf: Config should has only one object.");

			var it = dict.GetEnumerator();
			it.MoveNext();
			var items = it.Current.Value.dict;
			if (items.Count > 0)
			{
				it = items.GetEnumerator();
				while (it.MoveNext())
				{
					MTJSONObject json = it.Current.Value;
					cakeGroupWeights.Add(new CakeGroupWeightConfig(json));
				}
				// Ascending level order is what GetRandCakeGroup relies on when it scans from the
				// end.
				cakeGroupWeights.Sort((a, b) => { return a.level.CompareTo(b.level); });
			}
		}
	}

	void ReadAwardsConf(string tableName)
	{
		awardsConf.Clear();
		var table = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName);
		var dict = table.dict;
		if (dict != null)
		{
			if (dict.Count != 1)
				MTDebug.LogError("BakingActivityConfig::ReadAwardsConf: Config should has only one object.");

			var it = dict.GetEnumerator();
			it.MoveNext();
			var items = it.Current.Value.dict;
			if (items.Count > 0)
			{
				it = items.GetEnumerator();
				while (it.MoveNext())
				{
					MTJSONObject json = it.Current.Value;
					int group = json.GetInt("group");
                    List<MTJSONObject> awardsJson = json.Get("awards").list;
					List<SystemAwardItem> awards = new List<SystemAwardItem>();
					foreach(var item in awardsJson)
					{
						awards.Add(new SystemAwardItem(item));
					}
					// A repeated group number throws here as well.
					awardsConf.Add(group, awards);
				}
			}
		}
	}

    void InitStaticConfig()
    {
        // Reset first, so an empty or missing table leaves a default item. Each row below replaces
        // the item, so the last row enumerated wins.
        staticItem = new BakeStaticItem();

        var tableName = BakeActivityConfigEnumsFileEnum.BakeActivityStatic.ToString();
        var table = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(tableName);
        var dict = table.dict;

        if (dict != null)
        {
            if (dict.Count != 1)
                MTDebug.LogError(tableName + "::Init: Config should has only one object.");

            var it = dict.GetEnumerator();
            it.MoveNext();
            var items = it.Current.Value.dict;
            if (items.Count > 0)
            {
                it = items.GetEnumerator();
                while (it.MoveNext())
                {
                    var item = it.Current.Value.dict;
                    // The dictionary indexer throws if any of the six cutscene keys is missing
                    // from a row.
                    string bcPath_House = item["beginCutscenePath_House"].s;
                    string ecPath_House = item["endCutscenePath_House"].s;

                    string bcPath_Island = item["beginCutscenePath_Island"].s;
                    string ecPath_Island = item["endCutscenePath_Island"].s;

                    string bcPath_Downtown = item["beginCutscenePath_Downtown"].s;
                    string ecPath_Downtown = item["endCutscenePath_Downtown"].s;

                    staticItem = new BakeStaticItem(bcPath_House, ecPath_House,
                        bcPath_Island, ecPath_Island,
                        bcPath_Downtown, ecPath_Downtown);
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
	#region extended methods

	public int GetCakeCount(int group)
	{
		// Throws KeyNotFoundException for a group not in the cake group table, for example when
		// called before Init.
		return cakeGroupConf[group].cakePieceCount;
	}

	public int GetCakeLastPieceUnluckLevel(int group)
	{
		return cakeGroupConf[group].lastPieceUnluckLevel;
	}

	/// <summary>
	/// Example: 5 pieces in the group and 7 already received give 7 % 5 + 1 = 3. After the fifth
	/// piece the sequence wraps back to 1.
	/// </summary>
	public int GetNextCake(int group, int cakeReceivedForThisGroup)
	{
		//先保证能随机到，则同一组内随机的概率具有均衡性。产品认可。
		return cakeReceivedForThisGroup % cakeGroupConf[group].cakePieceCount + 1;
	}

	/// <summary>
	/// 根据用户level pass数，半开半闭原则选取权重配置，随机得到group
	/// </summary>
	public int GetRandCakeGroup(BakeActivityUserModel usermodel)
	{
		int index = 1;
		// Scans from the highest band down and uses the first band whose level is at most
		// levelPassedCount + 1. With bands 1, 5, 10 and 4 levels passed, 5 >= 5 selects band 5. If
		// no band qualifies, group 1 is returned.
		for (int i = cakeGroupWeights.Count - 1; i >= 0; --i)
		{
			if (usermodel.levelPassedCount + 1 >= cakeGroupWeights[i].level)
			{
				index = cakeGroupWeights[i].GetRandomIndex(usermodel);
				break;
			}	
		}
		return index;
	}

	public List<SystemAwardItem> GetAwards(int group)
	{
		// Throws for a group with no awards row.
		return awardsConf[group];
	}
	#endregion
}
