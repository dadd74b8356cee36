using QuabeRex.Utils;

/// <summary>
/// A collection item placed on a level grid: its kind and the cell it starts on.
/// </summary>
public class CollectionConfig
{
    public CollectionType type;
    public int row;
    public int col;

    public CollectionConfig(MTJSONObject json)
    {
        type = (CollectionType)json.GetInt("type", 0);
        row = json.GetInt("row", 0);
        col = json.GetInt("col", 0);
    }
}
