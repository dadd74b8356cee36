/*
 * Builds the board from a GridConfig. It makes a cell for each non-null config entry and then
 * attaches configured generators and collections. LinkCells runs last to set each cell's fall
 * target and fill the head and tail lists. range is the fixed full span. activeRange can change
 * and bounds every lookup through GetActiveCellAt: ActiveCells, lines, blocks, bomb ranges and the
 * most common colour. Those lookups also skip disabled cells.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The board of a level: cells indexed [row][col] (row 0 at the bottom, null for holes), their
/// generators, planks, collections and bubble nozzles. Elements fall down; the top cell of each
/// column is the head of its column, where a generator drops new elements in, and the bottom cell
/// is its tail.
/// </summary>
public class GridModel
{
    /// <summary>
    /// Both spans are at least 1, even when the config gives 0 or less.
    /// </summary>
    public readonly int rowSpan;
    public readonly int colSpan;
    public readonly List<List<CellModel>> cells = new List<List<CellModel>>();
    public readonly GridRange range;
    /// <summary>
    /// GetActiveCellAt indexes cells directly after checking only this range, so the range must
    /// stay inside range.
    /// </summary>
    public GridRange activeRange;
    public readonly List<CellModel> heads = new List<CellModel>();
    public readonly List<CellModel> tails = new List<CellModel>();
    public readonly List<PlankModel> planks = new List<PlankModel>();
    public readonly List<CollectionModel> collections = new List<CollectionModel>();
    public readonly List<OutBubbleNozzleModel> nozzles = new List<OutBubbleNozzleModel>();

    private static readonly ElementColor[] DEFAULT_COLORS = { ElementColor.Red, ElementColor.Yellow, ElementColor.Blue, ElementColor.Green, ElementColor.Purple };

    public GridModel(GridConfig conf)
    {
        rowSpan = Mathf.Max(1, conf.rows);
        colSpan = Mathf.Max(1, conf.cols);
        range = new GridRange(0, rowSpan - 1, 0, colSpan - 1);
        activeRange = new GridRange(0, rowSpan - 1, 0, colSpan - 1);

        for (int r = 0; r < rowSpan; r++)
        {
            List<CellModel> row = new List<CellModel>(colSpan);
            for (int c = 0; c < colSpan; c++)
            {
                // A config row that is shorter or missing yields a hole (null) at that position.
                CellConfig cellConf = r < conf.cells.Count && c < conf.cells[r].Count ? conf.cells[r][c] : null;
                row.Add(cellConf != null ? CreateCell(cellConf, r, c) : null);
            }
            cells.Add(row);
        }

        for (int i = 0; i < conf.generators.Count; i++)
        {
            // Generators placed outside the board or on a hole are dropped.
            CellModel cell = GetCell(conf.generators[i].row, conf.generators[i].col);
            if (cell != null)
            {
                cell.generator = new GeneratorModel(conf.generators[i]);
            }
        }
        for (int i = 0; i < conf.collections.Count; i++)
        {
            CollectionModel collection = new CollectionModel(conf.collections[i]);
            CellModel cell = GetCell(collection.row, collection.col);
            // A collection is kept only on an existing cell without an element. Otherwise it is
            // neither placed nor listed.
            if (cell != null && !cell.HasElement())
            {
                cell.collection = collection;
                collections.Add(collection);
            }
        }
        for (int i = 0; i < conf.outBubbleNozzles.Count; i++)
        {
            nozzles.Add(new OutBubbleNozzleModel(conf.outBubbleNozzles[i]));
        }
        // Linking runs after the configured generators are set, so default generators fill only
        // the heads that have none.
        LinkCells();
    }

    private CellModel CreateCell(CellConfig conf, int r, int c)
    {
        CellModel cell = new CellModel(this, r, c);
        if (conf.element != null)
        {
            cell.element = new ElementModel(conf.element);
            cell.element.row = r;
            cell.element.col = c;
            cell.element.UpdateName();
        }
        if (conf.obstacle != null)
        {
            cell.obstacle = new ObstacleModel(conf.obstacle, r, c);
        }
        // An addition of type None counts as no addition.
        if (conf.addition != null && conf.addition.type != AdditionType.None)
        {
            cell.addition = new AdditionModel(conf.addition.type, conf.addition.hp, r, c);
        }
        return cell;
    }

    /// <summary>
    /// Every cell falls into the filled cell below it; the topmost cell of a column run is a head
    /// and gets a generator of plain jellies when the level gives it none.
    /// </summary>
    private void LinkCells()
    {
        heads.Clear();
        tails.Clear();
        for (int c = 0; c < colSpan; c++)
        {
            // Each column is scanned from the bottom up, so heads and tails are listed column by
            // column.
            for (int r = 0; r < rowSpan; r++)
            {
                CellModel cell = cells[r][c];
                if (cell == null)
                {
                    continue;
                }
                cell.direction = Vector2.down;
                // next is the cell below. Row 0 or a hole below gives null, which makes the cell a
                // tail. In a column with cells at rows 0-2, a hole at row 3 and a cell at row 4 on
                // a 5-row board, the tails are rows 0 and 4 and the heads are rows 2 and 4.
                cell.next = GetCell(r - 1, c);
                if (cell.next == null)
                {
                    tails.Add(cell);
                }
                if (GetCell(r + 1, c) == null)
                {
                    heads.Add(cell);
                    if (cell.generator == null)
                    {
                        cell.generator = CreateDefaultGenerator();
                    }
                }
            }
        }
    }

    private static GeneratorModel CreateDefaultGenerator()
    {
        GeneratorModel generator = new GeneratorModel();
        GenerateElementModel element = new GenerateElementModel();
        for (int i = 0; i < DEFAULT_COLORS.Length; i++)
        {
            // Each of the five default colours gets weight 1.
            element.colorWeights[(int)DEFAULT_COLORS[i] - 1] = 1;
        }
        generator.elementModels = new List<GenerateElementModel> { element };
        return generator;
    }

    public CellModel GetCell(int row, int col)
    {
        // Out of bounds returns null, so callers can probe r - 1 and r + 1 without checks.
        if (row < 0 || row >= rowSpan || col < 0 || col >= colSpan)
        {
            return null;
        }
        return cells[row][col];
    }

    public CellModel GetActiveCellAt(int row, int col)
    {
        if (!activeRange.Contains(row, col))
        {
            return null;
        }
        CellModel cell = cells[row][col];
        // Disabled cells count as absent, just like holes.
        return cell != null && cell.enable ? cell : null;
    }

    public bool HasPlankAtPos(int row, int col)
    {
        return GetPlankAt(row, col) != null;
    }

    public PlankModel GetPlankAt(int row, int col)
    {
        for (int i = 0; i < planks.Count; i++)
        {
            if (planks[i].Covers(row, col))
            {
                return planks[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Yields lazily in row order, starting from the bottom row of the active range.
    /// </summary>
    public IEnumerable<CellModel> ActiveCells()
    {
        for (int r = activeRange.minRow; r <= activeRange.maxRow; r++)
        {
            for (int c = activeRange.minCol; c <= activeRange.maxCol; c++)
            {
                CellModel cell = GetActiveCellAt(r, c);
                if (cell != null)
                {
                    yield return cell;
                }
            }
        }
    }

    /// <summary>
    /// The cells a bomb standing in cell hits: a row or a column for striped bombs, row and column
    /// for cross bombs, the 3x3 block for square bombs and every cell of the most common colour for
    /// colour bombs.
    /// </summary>
    public List<CellModel> GetBombRangeCells(CellModel cell, ElementModel bomb)
    {
        List<CellModel> result = new List<CellModel>();
        if (bomb.isColorBomb)
        {
            ElementColor color = GetMostCommonColor();
            foreach (CellModel other in ActiveCells())
            {
                if (other.HasElement() && other.element.isMatchable && other.element.color == color)
                {
                    result.Add(other);
                }
            }
            // The bomb's own cell is appended last.
            result.Add(cell);
            return result;
        }
        // A cross bomb takes both branches, and AddUnique keeps the crossing cell from appearing
        // twice.
        if (bomb.subType == (int)BombType.Horizontal || bomb.isCrossBomb)
        {
            AddLine(result, cell.row, -1);
        }
        if (bomb.subType == (int)BombType.Vertical || bomb.isCrossBomb)
        {
            AddLine(result, -1, cell.col);
        }
        if (bomb.isSquareBomb)
        {
            // With radius 1 this is the 3x3 block clipped to active cells. At a board corner it
            // gives 4 cells.
            AddBlock(result, cell.row, cell.col, 1);
        }
        // The bomb cell is always part of the result, even when it lies outside the active range
        // or is disabled.
        if (!result.Contains(cell))
        {
            result.Add(cell);
        }
        return result;
    }

    /// <summary>
    /// A whole row (col -1) or a whole column (row -1).
    /// </summary>
    public void AddLine(List<CellModel> result, int row, int col)
    {
        // Any row of 0 or more selects that row and ignores col. col is used only when row is
        // negative.
        if (row >= 0)
        {
            for (int c = activeRange.minCol; c <= activeRange.maxCol; c++)
            {
                AddUnique(result, GetActiveCellAt(row, c));
            }
        }
        else
        {
            for (int r = activeRange.minRow; r <= activeRange.maxRow; r++)
            {
                AddUnique(result, GetActiveCellAt(r, col));
            }
        }
    }

    public void AddBlock(List<CellModel> result, int row, int col, int radius)
    {
        for (int r = row - radius; r <= row + radius; r++)
        {
            for (int c = col - radius; c <= col + radius; c++)
            {
                AddUnique(result, GetActiveCellAt(r, c));
            }
        }
    }

    private static void AddUnique(List<CellModel> result, CellModel cell)
    {
        // Holes, disabled cells and cells outside the active range come in as null and are
        // skipped.
        if (cell != null && !result.Contains(cell))
        {
            result.Add(cell);
        }
    }

    public ElementColor GetMostCommonColor()
    {
        Dictionary<ElementColor, int> counts = new Dictionary<ElementColor, int>();
        ElementColor best = ElementColor.None;
        int bestCount = 0;
        foreach (CellModel cell in ActiveCells())
        {
            if (!cell.HasElement() || !cell.element.isMatchable)
            {
                continue;
            }
            int count;
            // A colour seen for the first time starts from 0.
            counts.TryGetValue(cell.element.color, out count);
            count++;
            counts[cell.element.color] = count;
            // The comparison is strict, so on a tie the colour that first reached the count wins.
            // If Red reaches 3 before Blue does, Red stays. With no matchable element the result
            // is None.
            if (count > bestCount)
            {
                bestCount = count;
                best = cell.element.color;
            }
        }
        return best;
    }
}
