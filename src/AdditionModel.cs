/// <summary>
/// Layer under a cell's element (ice layer, tiles, cloud, red carpet). Clearing the element above
/// takes one hp; at 0 the layer is gone.
/// </summary>
public class AdditionModel : ItemModel
{
    public AdditionType type;
    public int hp;

    public AdditionModel(AdditionType type, int hp, int row, int col)
    {
        this.type = type;
        this.hp = System.Math.Max(1, hp);
        _row = row;
        _col = col;
        _name = "Addition:" + type + ":" + row + "_" + col;
    }
}
