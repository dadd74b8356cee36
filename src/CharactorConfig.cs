/*
 * Loads the map character table into a dictionary of rows keyed by id, read through
 * ConfigTableReader so the caller can choose the editor's copy of the config.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The map character table (CharactorConfig): the rows of the characters that walk the maps, by id.
/// </summary>
public class CharactorConfig
{
    private static CharactorConfig _instance;
    public static CharactorConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CharactorConfig();
            }
            return _instance;
        }
    }

    private Dictionary<string, MTJSONObject> _rows = new Dictionary<string, MTJSONObject>();

    /// <summary>
    /// Private, so the instance Current creates lazily is the only one.
    /// </summary>
    private CharactorConfig()
    {
    }

    public void Init(bool fromEditorConfig)
    {
        Dictionary<string, MTJSONObject> rows = ConfigTableReader.GetRows(MapCharactorConfEnumsFileEnum.CharactorConfig.ToString(), fromEditorConfig);
        // A missing table is logged and leaves an empty dictionary, so _rows is never null after
        // Init.
        if (rows == null)
        {
            MTDebug.LogError("CharactorConfig::Init: Config is null.");
            _rows = new Dictionary<string, MTJSONObject>();
            return;
        }
        _rows = rows;
    }
}
