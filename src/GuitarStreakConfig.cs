/*
 * Loads the guitar streak activity's static settings, the begin and end cutscene paths, from the
 * shared game config into staticItem. The component is a lazily created singleton that survives
 * scene loads, and Init must be called before staticItem holds config values.
 */
using UnityEngine;
using SRJson = System.Runtime.Serialization.Json;
using QuabeRex;
using System;
using QuabeRex.Utils;

public class GuitarStreakConfig : MonoBehaviour
{
	static GuitarStreakConfig _instance = null;
	/// <summary>
	/// Created on first access on a new GameObject that is kept across scene loads.
	/// </summary>
	public static GuitarStreakConfig Instance
	{
		get
		{
			if (_instance == null)
			{
				var gameObject = new GameObject("GuitarStreakConfig");
				_instance = gameObject.AddComponent<GuitarStreakConfig>();
				DontDestroyOnLoad(gameObject);
			}
			return _instance;
		}
	}

	public GuitarStreakStaticItem staticItem = new GuitarStreakStaticItem();

	public void Init()
	{
		InitStaticConfig();
	}
	private void InitStaticConfig()
	{
		// Reset first so that a failed load leaves the default struct, whose strings are null.
		staticItem = new GuitarStreakStaticItem();
		string configName = GuitarStreakActivityConfigEnumsFileEnum.GuitarStreakStaticConf.ToString();
		var config = GameConfig.Instance.GetConfig(configName);
		if (config.dict != null)
		{
			if (config.dict.Count != 1)
			{
				MTDebug.LogError(configName + "::Init: Config should has only one object.");
			}
			// Only the first top-level entry is read, even when the count check above has logged
			// an error.
			var type1Enu = config.dict.GetEnumerator();
			type1Enu.MoveNext();
			var type1Dic = type1Enu.Current.Value.dict;
			if (type1Dic.Count > 0)
			{
				var itemEnu = type1Dic.GetEnumerator();
				while (itemEnu.MoveNext())
				{
					var item = itemEnu.Current.Value.dict;

					string beginCtHouse = item[GuitarStreakConfigEnum.beginCutscenePath_House.ToString()].s;
					string endCtHouse = item[GuitarStreakConfigEnum.endCutscenePath_House.ToString()].s;

					// Each item overwrites staticItem, so with several items the last one
					// enumerated wins.
					staticItem = new GuitarStreakStaticItem(beginCtHouse, endCtHouse);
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
}

[Serializable]
public struct GuitarStreakStaticItem
{
	public string beginCutscene_House;
	public string endCutscene_House;
	public GuitarStreakStaticItem(string beginCtHouseValue, string endCtHouseValue)
	{
		beginCutscene_House = beginCtHouseValue;
		endCutscene_House = endCtHouseValue;
	}
}
