/// <summary>
/// Base of the models of board items: where the item sits and its name for logs. An invincible
/// item takes no more damage.
/// </summary>
public class ItemModel
{
    protected int _row;
    protected int _col;
    protected string _name = string.Empty;

    public bool isInvincible;

    public int row
    {
        get { return _row; }
        set { _row = value; }
    }

    public int col
    {
        get { return _col; }
        set { _col = value; }
    }

    public GridPosition pos
    {
        get { return new GridPosition(_row, _col); }
    }

    public override string ToString()
    {
        return _name;
    }
}
