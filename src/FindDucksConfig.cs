/*
 * Holds the ducks event's six cutscene asset paths, a begin and an end path for each of House,
 * Island and Downtown. FindDucksConfig is created lazily as a persistent object when Instance is
 * first read. Init reads the static config table named after the FindDucksStaticConf enum value
 * and builds staticItem from the attributes of the first top-level entry.
 */
using System;
using UnityEngine;

/// <summary>
/// Serializable lets Unity show and save this struct as a field of the component.
/// </summary>
[Serializable]
public struct FindDucksStaticItem
{
	public string beginCutscene_House;		// 寻找失落宝物（过场动画1）ab包路径
	public string endCutscene_House;		// 找到隐藏宝物（过场动画2）ab包路径
	public string beginCutscene_Island;		// 寻找失落宝物（过场动画1）ab包路径
	public string endCutscene_Island;		// 找到隐藏宝物（过场动画2）ab包路径
	public string beginCutscene_Downtown;		// 寻找失落宝物（过场动画1）ab包路径
	public string endCutscene_Downtown;		// 找到隐藏宝物（过场动画2）ab包路径
	
	public FindDucksStaticItem(string beginCtHouseValue, string endCtHouseValue, string beginCtIslandValue, string endCtIslandValue, string beginCtDowntownValue, string endCtDowntownValue)
	{
		beginCutscene_House = beginCtHouseValue;
		endCutscene_House = endCtHouseValue;
		beginCutscene_Island = beginCtIslandValue;
		endCutscene_Island = endCtIslandValue;
		beginCutscene_Downtown = beginCtDowntownValue;
		endCutscene_Downtown = endCtDowntownValue;
	}
}

public class FindDucksConfig : MonoBehaviour {

	private static FindDucksConfig _instance = null;
	public static FindDucksConfig Instance 
	{
		get
		{
			// The object is built on first access and kept across scene loads through
			// DontDestroyOnLoad.
			if(_instance == null)
			{
				GameObject go = new GameObject("FindDucksConfig");
				_instance = go.AddComponent<FindDucksConfig>();
				UnityEngine.Object.DontDestroyOnLoad(go);
			}
			return _instance;
		}
	}

	public FindDucksStaticItem staticItem = new FindDucksStaticItem();

	public void Init()
	{
		InitStaticConfig();
	}

	void InitStaticConfig()
	{
		// Reset first, so a missing or empty config leaves the paths null.
		staticItem = new FindDucksStaticItem();
		string allFileEnumName = FindDucksActivityConfigEnumsFileEnum.FindDucksStaticConf.ToString();
		
		var items = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(allFileEnumName).dict;
		if (items != null) {
			// A count other than one only logs; the first entry is still used.
			if(items.Count != 1)
			{
				MTDebug.LogError(allFileEnumName + "::Init: Config should has only one object.");
			}
			foreach (var kv in items) {
				var info = kv.Value;
				var dict = info.dict;
				// Every inner item rebuilds staticItem, so the last one read wins.
				if (dict.Count > 0) {
					foreach (var item in dict) {
						var atts = item.Value.dict;
						string beginCtHouse = atts["beginCutscenePath_House"].s;
						string endCtHouse = atts["endCutscenePath_House"].s;
						string beginCtIsland = atts["beginCutscenePath_Island"].s;
						string endCtIsland = atts["endCutscenePath_Island"].s;
						string beginCtDowntown = atts["beginCutscenePath_Downtown"].s;
						string endCtDowntown = atts["endCutscenePath_Downtown"].s;

						this.staticItem = new FindDucksStaticItem(beginCtHouse, endCtHouse, beginCtIsland, endCtIsland, beginCtDowntown, endCtDowntown);
					}
				}
				else {
					MTDebug.LogError(allFileEnumName + "::Init: Config has no items.");
				}
				// Only the first top-level entry is read.
				break;
			}
		} else {
			MTDebug.LogError(allFileEnumName + "::Init: Config is null");
		}
		
		
	}
}
