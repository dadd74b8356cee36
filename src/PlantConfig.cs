/*
 * Loads the plant tables from GameConfig into a lazily created single instance: Init keeps the pot
 * rows by key and maps each skin row's key to its old skin key. Until Init runs both maps are
 * empty; a missing table is logged and left empty.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The plant tables: the plants of each pot of the maps (PlantConfig, one column per pot, see
/// KeyPlantConfigEnum) and the old skin key each plant skin replaces (PlantSkinConfig).
/// </summary>
public class PlantConfig
{
    private static PlantConfig _instance;
    public static PlantConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new PlantConfig();
            }
            return _instance;
        }
    }

    private Dictionary<string, MTJSONObject> _plantRows = new Dictionary<string, MTJSONObject>();
    private Dictionary<string, string> _oldSkinKeys = new Dictionary<string, string>();

    private PlantConfig()
    {
    }

    public void Init()
    {
        // Replaces the dictionary outright, so calling Init again drops the rows of the earlier
        // call.
        _plantRows = GameConfig.Instance.GetConfigDic(PlantsConfigConfEnumsFileEnum.PlantConfig.ToString());
        if (_plantRows == null)
        {
            MTDebug.LogError("PlantConfig::Init: PlantConfig is null.");
            _plantRows = new Dictionary<string, MTJSONObject>();
        }
        // Cleared before the skin table is read, so a missing skin table leaves no entries from an
        // earlier Init.
        _oldSkinKeys = new Dictionary<string, string>();
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(PlantsConfigConfEnumsFileEnum.PlantSkinConfig.ToString());
        if (rows == null)
        {
            MTDebug.LogError("PlantConfig::Init: PlantSkinConfig is null.");
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> row in rows)
        {
            // A row without an OldSkinKey value maps to an empty string.
            _oldSkinKeys[row.Key] = row.Value.GetString(KeyPlantSkinConfigEnum.OldSkinKey.ToString(), string.Empty);
        }
    }
}
