/*
 * Holds the Christmas activity's shared settings in a lazily created singleton. Init reads the
 * common config table from GameConfig and copies the cutscene names and the over-cutscene duration
 * into public fields. Init must run before the fields are read; until then they hold their
 * defaults, 0 and null.
 */
using QuabeRex;
using QuabeRex.Utils;
using System.Collections.Generic;
using UnityEngine;

public class ChristmasLoginCommonConfig
{
    private static ChristmasLoginCommonConfig _instance = null;

    /// <summary>
    /// Read from the "value" key, and 0 when that key is absent.
    /// </summary>
    public int OverCutsceneDurationTime;
    public string cutsceneBeginHouse;
    public string cutsceneBeginIsland;
    public string cutsceneBeginIslandLock;
    public string cutsceneEndHouseUnlockAll;
    public string cutsceneEndHouseNoUnlockAll;
    public string cutsceneEndIslandUnlockAll;
    public string cutsceneEndIslandNoUnlockAll;
    public string cutsceneEndLockIslandUnlockAll;
    public string cutsceneEndLockIslandNoUnlockAll;

    public static ChristmasLoginCommonConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ChristmasLoginCommonConfig();
            }
            return _instance;
        }
    }

    public void Init()
    {
        string configName = ChristmasActivityConfigEnumsFileEnum.ChristmasActivityCommonConf.ToString();
        Dictionary<string, MTJSONObject> configDict = Singleton<GameConfig>.Instance.GetConfig(configName).dict;
        if (configDict == null)
        {
            MTDebug.LogError("Christmas CommonConfig::Init: Config is null.");
            return;
        }

        // The wrong count is only logged, and parsing goes on with the first root entry.
        if (configDict.Count != 1)
        {
            MTDebug.LogError("Christmas CommonConfig::Init: Config should has only one object.");
        }

        // The first root object's dictionary holds the items that are read below.
        Dictionary<string, MTJSONObject>.Enumerator rootEnumerator = configDict.GetEnumerator();
        rootEnumerator.MoveNext();
        Dictionary<string, MTJSONObject> items = rootEnumerator.Current.Value.dict;
        // Every item writes the same fields, so with several items the values of the last one
        // enumerated remain. A missing string key becomes an empty string.
        foreach (KeyValuePair<string, MTJSONObject> pair in items)
        {
            MTJSONObject item = pair.Value;
            OverCutsceneDurationTime = item.GetInt("value", 0);
            cutsceneBeginHouse = item.GetString("cutsceneBeginHouse", string.Empty);
            cutsceneBeginIsland = item.GetString("cutsceneBeginIsland", string.Empty);
            cutsceneBeginIslandLock = item.GetString("cutsceneBeginIslandLock", string.Empty);
            cutsceneEndHouseUnlockAll = item.GetString("cutsceneEndHouseUnlockAll", string.Empty);
            cutsceneEndHouseNoUnlockAll = item.GetString("cutsceneEndHouseNoUnlockAll", string.Empty);
            cutsceneEndIslandUnlockAll = item.GetString("cutsceneEndIslandUnlockAll", string.Empty);
            cutsceneEndIslandNoUnlockAll = item.GetString("cutsceneEndIslandNoUnlockAll", string.Empty);
            cutsceneEndLockIslandUnlockAll = item.GetString("cutsceneEndLockIslandUnlockAll", string.Empty);
            cutsceneEndLockIslandNoUnlockAll = item.GetString("cutsceneEndLockIslandNoUnlockAll", string.Empty);
        }
    }
}
