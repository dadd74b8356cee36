using QuabeRex.Utils;

/// <summary>
/// The addition under a level cell's element ("addition" of a cell, as the level editor's
/// LEAddition writes it).
/// </summary>
public class AdditionConfig
{
    public AdditionType type;
    public int hp;

    public AdditionConfig(MTJSONObject json)
    {
        type = (AdditionType)json.GetInt("type", 0);
        hp = json.GetInt("hp", 1);
    }
}
