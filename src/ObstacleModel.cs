/// <summary>
/// Obstacle lying over a cell's element (chain, ice block, container, pretzel); while it is there
/// the element cannot move. Each hit takes one hp; at 0 it is gone.
/// </summary>
public class ObstacleModel : ItemModel
{
    public ObstacleType type;
    public ElementColor color;
    public int hp;

    public ObstacleModel(ObstacleConfig conf, int row, int col)
    {
        type = conf.type;
        color = conf.color;
        hp = System.Math.Max(1, conf.hp);
        _row = row;
        _col = col;
        _name = "Obstacle:" + type + ":" + row + "_" + col;
    }
}
