/// <summary>
/// Collectable lying on the board (e.g. the toy unicorn); it is collected when it reaches the
/// bottom of its column.
/// </summary>
public class CollectionModel : ItemModel
{
    public CollectionType type;

    public CollectionModel(CollectionConfig conf)
    {
        type = conf.type;
        _row = conf.row;
        _col = conf.col;
        _name = "Collection:" + type + ":" + _row + "_" + _col;
    }
}
