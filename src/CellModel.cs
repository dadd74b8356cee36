using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of the board. It may hold an element, an obstacle over it, an addition under it, a
/// generator that drops new elements in, and a curtain. direction is where elements in the cell
/// fall (next is the cell there); rawDirection is the direction the level set for it.
/// </summary>
public class CellModel
{
    public readonly GridModel grid;
    public readonly int row;
    public readonly int col;

    public ElementModel element;
    public ObstacleModel obstacle;
    public AdditionModel addition;
    public GeneratorModel generator;
    public CollectionModel collection;
    public CurtainModel Curtain;

    public Vector2 direction = Vector2.down;
    public Vector2 rawDirection = Vector2.zero;
    public CellModel next;

    public bool enable = true;
    public bool generatorEnable = true;
    public bool isShaft;
    public bool isInTeleporter;
    public List<CellModel> affectedNextHeadCells;

    public CellModel(GridModel grid, int row, int col)
    {
        this.grid = grid;
        this.row = row;
        this.col = col;
    }

    public GridPosition pos
    {
        get { return new GridPosition(row, col); }
    }

    public bool HasElement()
    {
        return element != null;
    }

    public bool HasObstacle()
    {
        return obstacle != null;
    }

    public bool HasGenerator()
    {
        return generator != null;
    }

    public bool HasCurtain
    {
        get { return Curtain != null; }
    }

    /// <summary>
    /// Elements under an obstacle or a closed curtain stay where they are.
    /// </summary>
    public bool isLocked
    {
        get { return HasObstacle() || (HasCurtain && !Curtain.isOpen); }
    }

    public bool isSwappable
    {
        get { return enable && HasElement() && !isLocked && element.combo != ElementModel.COMBO_LOCKED; }
    }

    /// <summary>
    /// Cells a conveyor moves an element across at once; this board has none, so 0.
    /// </summary>
    public int CanBeCrossedCellsCount()
    {
        return 0;
    }

    /// <summary>
    /// How much going off here would clear: the number of filled cells a bomb in the cell hits.
    /// </summary>
    public int weight
    {
        get
        {
            if (!HasElement() || !element.isBomb || grid == null)
            {
                return 0;
            }
            int count = 0;
            List<CellModel> cells = grid.GetBombRangeCells(this, element);
            for (int i = 0; i < cells.Count; i++)
            {
                if (cells[i].HasElement() || cells[i].HasObstacle() || cells[i].addition != null)
                {
                    count++;
                }
            }
            return count;
        }
    }

    /// <summary>
    /// Adds the layers still to clear on this cell; blocker tells whether anything other than a
    /// plain piece or bomb is left.
    /// </summary>
    public void GetLayerInfo(ref int layers, ref bool blocker)
    {
        if (obstacle != null)
        {
            layers += obstacle.hp;
            blocker = true;
        }
        if (addition != null)
        {
            layers += addition.hp;
            blocker = true;
        }
        if (element != null && element.combo == ElementModel.COMBO_LOCKED)
        {
            layers += element.hp;
            blocker = true;
        }
    }

    /// <summary>
    /// Hammer-like props work on anything but empty cells; the others need an element here.
    /// </summary>
    public bool CanUseProp(PropsType type)
    {
        if (!enable)
        {
            return false;
        }
        switch (type)
        {
            case PropsType.Spoon:
                return HasElement() || HasObstacle() || addition != null;
            case PropsType.Cross:
            case PropsType.ColorBomb:
                return HasElement();
            default:
                return false;
        }
    }

    public override string ToString()
    {
        return "Cell" + pos + (element != null ? " " + element : string.Empty);
    }
}
