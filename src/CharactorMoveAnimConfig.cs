/*
 * Loads the walking animation table from GameConfig into a dictionary of rows keyed by id; each
 * Init replaces the rows wholesale, so calling it again reloads the table.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The character move animation table (CharactorMoveAnimConfig): the rows of the walking animations, by id.
/// </summary>
public class CharactorMoveAnimConfig
{
    private static CharactorMoveAnimConfig _instance;
    public static CharactorMoveAnimConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CharactorMoveAnimConfig();
            }
            return _instance;
        }
    }

    private Dictionary<string, MTJSONObject> _rows = new Dictionary<string, MTJSONObject>();

    /// <summary>
    /// Private, so the instance Current creates lazily is the only one.
    /// </summary>
    private CharactorMoveAnimConfig()
    {
    }

    public void Init()
    {
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(MapCharactorConfEnumsFileEnum.CharactorMoveAnimConfig.ToString());
        // When GameConfig has no such table, the error is logged and _rows becomes empty rather
        // than null.
        if (rows == null)
        {
            MTDebug.LogError("CharactorMoveAnimConfig::Init: Config is null.");
            _rows = new Dictionary<string, MTJSONObject>();
            return;
        }
        _rows = rows;
    }
}
