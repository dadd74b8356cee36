using QuabeRex.Utils;

/// <summary>
/// The obstacle over a level cell ("obstacle" of a cell, as the level editor's LEObstacle writes
/// it).
/// </summary>
public class ObstacleConfig
{
    public ObstacleType type;
    public ElementColor color;
    public int hp;

    public ObstacleConfig(MTJSONObject json)
    {
        type = (ObstacleType)json.GetInt("type", 0);
        color = (ElementColor)json.GetInt("color", 0);
        hp = json.GetInt("hp", 1);
    }
}
