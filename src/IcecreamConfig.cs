/*
 * Lazily creates a single IcecreamConfig on its own GameObject that survives scene loads. Init
 * replaces staticItem with a default value, then builds a new one from the rows of the
 * IcecreamStaticConf table. If the table is missing, it logs an error and leaves the default,
 * whose strings are null. A row that lacks a key yields an empty string for that path instead. The
 * struct holds begin, mid, end and complete cutscene paths for each of the House, Island and
 * Downtown maps, plus one camera move cutscene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

/// <summary>
/// Singleton that holds the ice cream (food truck) event's cutscene paths, read from the static
/// config table by Init.
/// </summary>
public class IcecreamConfig : MonoBehaviour
{
    private static IcecreamConfig _instance = null;
    public static IcecreamConfig Instance
    {
        get
        {
            // Unity's null check, so a destroyed instance is replaced on the next access.
            if (_instance == null)
            {
                var gameObject = new GameObject("IcecreamConfig");
                _instance = gameObject.AddComponent<IcecreamConfig>();
                // Keeps the object across scene loads, so one instance serves the whole session.
                DontDestroyOnLoad(gameObject);
            }
            return _instance;
        }
    }

    /// <summary>
    /// A struct, so each reader gets its own copy; Init replaces the whole value.
    /// </summary>
    public IcecreamStaticItem staticItem = new IcecreamStaticItem();

    public void Init()
    {
        // Reset first, so a failed Init does not keep values from an earlier call.
        staticItem = new IcecreamStaticItem();
        string configName = "IcecreamStaticConf";
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(configName);
        if (rows == null)
        {
            MTDebug.LogError(configName + "::Init: Config is null");
            return;
        }
        // With several rows the last one wins.
        foreach (MTJSONObject row in rows.Values)
        {
            staticItem = new IcecreamStaticItem(row);
        }
    }
}

/// <summary>
/// Serializable lets Unity show and store the value on the component.
/// </summary>
[Serializable]
public struct IcecreamStaticItem
{
    public string beginCutscenePath_House;
    public string beginCutscenePath_Island;
    public string beginCutscenePath_Downtown;
    public string midCutscenePath_House;
    public string midCutscenePath_Island;
    public string midCutscenePath_Downtown;
    public string endCutscenePath_House;
    public string endCutscenePath_Island;
    public string endCutscenePath_Downtown;
    public string completeCutscenePath_House;
    public string completeCutscenePath_Island;
    public string completeCutscenePath_Downtown;
    /// <summary>
    /// A single path, not one for each map.
    /// </summary>
    public string cameraMoveCutscene;

    public IcecreamStaticItem(MTJSONObject row)
    {
        // Missing keys give string.Empty rather than null.
        beginCutscenePath_House = row.GetString("beginCutscenePath_House", string.Empty);
        beginCutscenePath_Island = row.GetString("beginCutscenePath_Island", string.Empty);
        beginCutscenePath_Downtown = row.GetString("beginCutscenePath_Downtown", string.Empty);
        midCutscenePath_House = row.GetString("midCutscenePath_House", string.Empty);
        midCutscenePath_Island = row.GetString("midCutscenePath_Island", string.Empty);
        midCutscenePath_Downtown = row.GetString("midCutscenePath_Downtown", string.Empty);
        endCutscenePath_House = row.GetString("endCutscenePath_House", string.Empty);
        endCutscenePath_Island = row.GetString("endCutscenePath_Island", string.Empty);
        endCutscenePath_Downtown = row.GetString("endCutscenePath_Downtown", string.Empty);
        completeCutscenePath_House = row.GetString("completeCutscenePath_House", string.Empty);
        completeCutscenePath_Island = row.GetString("completeCutscenePath_Island", string.Empty);
        completeCutscenePath_Downtown = row.GetString("completeCutscenePath_Downtown", string.Empty);
        cameraMoveCutscene = row.GetString("cameraMoveCutscene", string.Empty);
    }
}
