using QuabeRex.Utils;

/// <summary>
/// One goal of a level: how many board items of a kind (type and subType, e.g. Element and an
/// ElementType number) must be cleared.
/// </summary>
public class TargetConfig
{
    public ItemType type;
    public int subType;
    public int num;

    public TargetConfig(MTJSONObject json)
    {
        type = (ItemType)json.GetInt("type", 0);
        subType = json.GetInt("subType", 0);
        num = json.GetInt("num", 0);
    }
}
