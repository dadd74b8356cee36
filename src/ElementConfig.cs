using QuabeRex.Utils;

/// <summary>
/// The element of a level cell ("element" of a cell in the seed tables), or one a generator makes.
/// </summary>
public class ElementConfig
{
    public ElementType type;
    public ElementColor color;
    public int subType;
    public int hp = 1;

    public ElementConfig()
    {
    }

    public ElementConfig(MTJSONObject json)
    {
        type = (ElementType)json.GetInt("type", 0);
        color = (ElementColor)json.GetInt("color", 0);
        subType = json.GetInt("subType", 0);
        hp = json.GetInt("hp", 1);
    }
}
