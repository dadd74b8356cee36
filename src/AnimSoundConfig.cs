/*
 * Holds the rows of the AnimSoundConfig table by key, loaded from GameConfig when Init is called.
 * The lazily made single instance gives access to them through Instance.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The animation sound table (AnimSoundConfig): the rows of the sounds that character animations play, by animation.
/// </summary>
public class AnimSoundConfig
{
    private static AnimSoundConfig _instance;
    public static AnimSoundConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AnimSoundConfig();
            }
            return _instance;
        }
    }

    private Dictionary<string, MTJSONObject> _rows = new Dictionary<string, MTJSONObject>();

    private AnimSoundConfig()
    {
    }

    public void Init()
    {
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(MapCharactorConfEnumsFileEnum.AnimSoundConfig.ToString());
        if (rows == null)
        {
            MTDebug.LogError("AnimSoundConfig::Init: Config is null.");
            // When the table is missing, the rows become an empty dictionary, so rows from an
            // earlier Init are dropped.
            _rows = new Dictionary<string, MTJSONObject>();
            return;
        }
        _rows = rows;
    }
}
