using QuabeRex.Utils;

/// <summary>
/// Cutsceneの設定。
/// </summary>
public class BoardGameActivityCutsceneConfig
{
	public BoardGameActivityCutsceneConfig(string cutscene, MTJSONObject json)
	{
		Cutscene = cutscene;
		Type = json.GetInt("type");
		Order = json.GetInt("order");

		// Enum.Parse throws if "map" is missing or names no MapType value.
		Map = (MapType)System.Enum.Parse(typeof(MapType), json.GetString("map"));
		Task = json.GetString("task");
	}

    /// <summary>
    /// Cutsceneのプレハブ。
    /// </summary>
    public string Cutscene { get; private set; }

    /// <summary>
    /// Cutscene種類。
    /// </summary>
    public int Type { get; private set; }

    /// <summary>
    /// Mapタイプ。
    /// </summary>
    public MapType Map { get; private set; }

    /// <summary>
    /// タスク。
    /// </summary>
    public string Task { get; private set; }

    /// <summary>
    /// 優先度。
    /// </summary>
    public int Order { get; private set; }
}
