/// <summary>
/// Drops new elements into the board: each head cell with a free place asks its generator for an
/// element; every drop is recorded in multiDropMode.
/// </summary>
public class ItemGeneratorManager
{
    public readonly MultiDropMode multiDropMode = new MultiDropMode();

    private GridModel _grid;

    public ItemGeneratorManager(GridModel grid)
    {
        _grid = grid;
    }

    /// <summary>
    /// Fills every empty, enabled head cell that has a working generator; returns the cells filled.
    /// </summary>
    public System.Collections.Generic.List<CellModel> Generate()
    {
        System.Collections.Generic.List<CellModel> filled = new System.Collections.Generic.List<CellModel>();
        for (int i = 0; i < _grid.heads.Count; i++)
        {
            CellModel head = _grid.heads[i];
            if (!head.enable || head.HasElement() || head.collection != null || !head.HasGenerator() || !head.generatorEnable)
            {
                continue;
            }
            ElementModel element = head.generator.GenerateElement();
            if (element == null)
            {
                continue;
            }
            element.row = head.row;
            element.col = head.col;
            element.UpdateName();
            head.element = element;
            multiDropMode.RecordDrop(head);
            filled.Add(head);
        }
        return filled;
    }
}
