/*
 * Loads the per-day Christmas login config into configItems, one ChristmasLoginItem per entry.
 * Each item holds its day, skin lists for the mansion and the island, and three cutscene strings.
 * The instance lives on a GameObject created on first access. Init clears the list before
 * refilling it, so calling Init again replaces the items rather than adding to them.
 */
using QuabeRex;
using QuabeRex.Utils;
using System.Collections.Generic;
using UnityEngine;

public class ChristmasLoginConfig : MonoBehaviour
{
    private static ChristmasLoginConfig _instance = null;

    public List<ChristmasLoginItem> configItems = new List<ChristmasLoginItem>();

    private ChristmasLoginConfig()
    {
    }

    /// <summary>
    /// Created lazily and marked DontDestroyOnLoad, so the same list survives scene loads.
    /// </summary>
    public static ChristmasLoginConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("ChristmasLoginConfig");
                _instance = go.AddComponent<ChristmasLoginConfig>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    public void Init()
    {
        configItems.Clear();
        string configName = ChristmasActivityConfigEnumsFileEnum.ChristmasActivity.ToString();
        Dictionary<string, MTJSONObject> configDict = Singleton<GameConfig>.Instance.GetConfig(configName).dict;
        if (configDict == null)
        {
            MTDebug.LogError("ChristmasLoginConfig Init: Config is null");
            return;
        }

        // The wrong count is only logged, and parsing goes on with the first root entry.
        if (configDict.Count != 1)
        {
            MTDebug.LogError("ChristmasLoginConfig Init: Config should has only one object");
        }

        Dictionary<string, MTJSONObject>.Enumerator rootEnumerator = configDict.GetEnumerator();
        rootEnumerator.MoveNext();
        Dictionary<string, MTJSONObject> items = rootEnumerator.Current.Value.dict;
        // An empty table leaves configItems empty, because of the Clear above.
        if (items.Count <= 0)
        {
            MTDebug.LogError("ChristmasLoginConfig Init: Config has no items");
            return;
        }

        foreach (KeyValuePair<string, MTJSONObject> pair in items)
        {
            Dictionary<string, MTJSONObject> itemDict = pair.Value.dict;
            // Each item must have the keys Day, SkinMansion, SkinIsland, MCut, ICut and IMist.
            // Indexing a dictionary with a missing key throws KeyNotFoundException.
            int day = itemDict["Day"].i;
            List<string> skinMansion = ReadStringList(itemDict["SkinMansion"]);
            List<string> skinIsland = ReadStringList(itemDict["SkinIsland"]);
            string mansionCut = itemDict["MCut"].s;
            string islandCut = itemDict["ICut"].s;
            string islandMist = itemDict["IMist"].s;
            configItems.Add(new ChristmasLoginItem(day, skinMansion, skinIsland, mansionCut, islandCut, islandMist));
        }
    }

    /// <summary>
    /// Accepts either a JSON list or a single value: ["a","b"] gives two entries and "a" gives one.
    /// </summary>
    private static List<string> ReadStringList(MTJSONObject json)
    {
        List<string> result = new List<string>();
        if (json.isList)
        {
            List<MTJSONObject> list = json.list;
            for (int i = 0; i < list.Count; i++)
            {
                result.Add(list[i].s);
            }
        }
        else
        {
            result.Add(json.s);
        }
        return result;
    }
}
