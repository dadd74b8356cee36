using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The level video tutorial table (LevelVideoTutorial): the obstacle video shown before a level.
/// </summary>
public class LevelVideoTutorialConfig
{
    /// <summary>
    /// One row: the tutorial id, its level, the video, how long it must play and its text key.
    /// </summary>
    public class Item
    {
        public int id;
        public int level;
        public string videoName;
        public float videoForceShowTime;
        public string descriptionKey;

        public Item(MTJSONObject row)
        {
            id = row.GetInt("id", 0);
            level = row.GetInt("level", 0);
            videoName = row.GetString("videoName", string.Empty);
            videoForceShowTime = row.GetFloat("videoForceShowTime", 0f);
            descriptionKey = row.GetString("descriptionKey", string.Empty);
        }
    }

    private static LevelVideoTutorialConfig _instance;
    public static LevelVideoTutorialConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LevelVideoTutorialConfig();
            }
            return _instance;
        }
    }

    private Dictionary<int, Item> _items = new Dictionary<int, Item>();

    private LevelVideoTutorialConfig()
    {
    }

    public void Init()
    {
        _items = new Dictionary<int, Item>();
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic(LevelVedeoTutorialEnumsFileEnum.LevelVideoTutorial.ToString());
        if (rows == null)
        {
            MTDebug.LogError("LevelVideoTutorialConfig::Init: Config is null.");
            return;
        }
        foreach (MTJSONObject row in rows.Values)
        {
            Item item = new Item(row);
            _items[item.level] = item;
        }
    }

    /// <summary>
    /// The tutorial of the level; null when it has none.
    /// </summary>
    public Item GetItem(int level)
    {
        Item item;
        return _items.TryGetValue(level, out item) ? item : null;
    }
}
