/*
 * Maps each map type to the cutscene played with the daily bonus, read from the DailyBonusCutscene
 * config. Init fills an array from the items of the single root object, and GetCutsceneName
 * searches that array linearly.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyBonusCutsceneConfig
{
    static DailyBonusCutsceneConfig _instance;
    public static DailyBonusCutsceneConfig instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new DailyBonusCutsceneConfig();
            }
            return _instance;
        }
    }

    [SerializeField]
    private DailyBonusCutsceneConfigItem[] _configItems;

    public void Init()
    {
        string conf = DailyBonusEnumsFileEnum.DailyBonusCutscene.ToString();

        var config = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(conf);
        Dictionary<string, QuabeRex.Utils.MTJSONObject> dicts = config.dict;
        if (dicts != null)
        {
            if (dicts.Count != 1)
            {
                MTDebug.LogError("DailyBonusCutsceneConfig::Init: Config should has only one object.");
            }

            var enumsDict = dicts.GetEnumerator();
            enumsDict.MoveNext();
            Dictionary<string, QuabeRex.Utils.MTJSONObject> infos = enumsDict.Current.Value.dict;
            if (infos.Count > 0)
            {
                // Sized to the item count so index stays in range; items land in the order the
                // enumerator yields them.
                this._configItems = new DailyBonusCutsceneConfigItem[infos.Count];
                enumsDict = infos.GetEnumerator();
                int index = 0;

                while (enumsDict.MoveNext())
                {
                    var item = enumsDict.Current.Value.dict;
                    var data = new DailyBonusCutsceneConfigItem();

                    // The MapType text must match an enum member name exactly, because Enum.Parse
                    // is case-sensitive here and throws otherwise, which ends Init with the rest
                    // of the array unfilled.
                    data.mapType = (MapType)System.Enum.Parse(typeof(MapType), item["MapType"].s);
                    data.cutsceneName = item["CutsceneName"].s;
                    this._configItems[index] = data;
                    index++;
                }
            }
            else
            {
                MTDebug.LogError("DailyBonusCutsceneConfig::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("DailyBonusCutsceneConfig::Init: Config is null.");
        }
    }


    /// <summary>
    /// Returns the cutscene of the first entry for mapType, so later duplicates are never reached;
    /// a map with no entry gives null.
    /// </summary>
    public string GetCutsceneName(MapType mapType)
    {

        for (int i = 0; i < _configItems.Length; i++)
        {
            if (_configItems[i].mapType == mapType)
            {
                return _configItems[i].cutsceneName;
            }
        }

        return null;
    }
}
