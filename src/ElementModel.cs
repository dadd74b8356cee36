using UnityEngine;

/// <summary>
/// Element standing on a board cell: a plain coloured jelly, a bomb or a blocker with hp. Plain
/// jellies of one colour match; bombs are colourless and go off when tapped, swapped or hit.
/// combo rates what a swap of the element can do (see SwapType): -1 cannot be swapped, 0 is a
/// plain piece, bombs have their own values.
/// </summary>
public class ElementModel : ItemModel
{
    public const int COMBO_LOCKED = -1;
    public const int COMBO_PLAIN = 0;
    public const int COMBO_CROSS = 4;
    public const int COMBO_STRIPED = 8;
    public const int COMBO_SQUARE = 16;
    public const int COMBO_COLOR = 32;

    public ElementType type;
    public int subType;
    public ElementColor color;
    public int hp;
    public int rowSpan = 1;
    public int colSpan = 1;
    /// <summary>
    /// Colour an element copies or aims at, e.g. for colour copiers.
    /// </summary>
    public ElementColor targetColor;
    public Direction direction;
    /// <summary>
    /// Carries a piece of inspiration of the time-limited decor event, collected when it is cleared.
    /// </summary>
    public bool inspiration;

    public ElementModel(ElementConfig conf)
        : this(conf.type, conf.subType, conf.color, conf.hp, 1, 1, ElementColor.None, 0, 0, Direction.None)
    {
    }

    public ElementModel(ElementType type, int subType, ElementColor color, int hp, int rowSpan, int colSpan, ElementColor targetColor, int row, int col, Direction direction)
    {
        this.type = type;
        this.subType = subType;
        this.color = color;
        this.hp = Mathf.Max(1, hp);
        this.rowSpan = Mathf.Max(1, rowSpan);
        this.colSpan = Mathf.Max(1, colSpan);
        this.targetColor = targetColor;
        this.direction = direction;
        _row = row;
        _col = col;
        UpdateName();
    }

    public static ElementModel CreateJelly(ElementColor color)
    {
        return new ElementModel(ElementType.Jelly, 0, color, 1, 1, 1, ElementColor.None, 0, 0, Direction.None);
    }

    /// <summary>
    /// Resources path of the element's view, e.g. "Level/Elements/Jelly" or
    /// "Level/Elements/Bomb_Horizontal"; the colour is shown by the view.
    /// </summary>
    public string prefabPath
    {
        get { return "Level/Elements/" + type + (type == ElementType.Bomb ? "_" + (BombType)subType : string.Empty); }
    }

    public void UpdateName()
    {
        _name = "Element:" + type + (type == ElementType.Bomb ? "_" + (BombType)subType : string.Empty) + ":" + color + ":" + _row + "_" + _col;
    }

    public bool isBomb
    {
        get { return type == ElementType.Bomb; }
    }

    public bool isStripedBomb
    {
        get { return isBomb && (subType == (int)BombType.Horizontal || subType == (int)BombType.Vertical); }
    }

    public bool isSquareBomb
    {
        get { return isBomb && subType == (int)BombType.Square; }
    }

    public bool isCrossBomb
    {
        get { return isBomb && subType == (int)BombType.Cross; }
    }

    public bool isColorBomb
    {
        get { return isBomb && subType == (int)BombType.Color; }
    }

    public bool isCottonCandy
    {
        get { return type == ElementType.CottonCandy; }
    }

    /// <summary>
    /// Plain coloured pieces that line up into matches.
    /// </summary>
    public bool isMatchable
    {
        get
        {
            return (type == ElementType.Jelly || type == ElementType.MarkedJelly) && color != ElementColor.None && color != ElementColor.MagicMirror;
        }
    }

    /// <summary>
    /// Whether the element falls into empty cells below it.
    /// </summary>
    public bool isMovable
    {
        get { return combo != COMBO_LOCKED; }
    }

    public int combo
    {
        get
        {
            switch (type)
            {
                case ElementType.Jelly:
                case ElementType.MarkedJelly:
                    return COMBO_PLAIN;
                case ElementType.Bomb:
                    if (isColorBomb)
                    {
                        return COMBO_COLOR;
                    }
                    if (isSquareBomb)
                    {
                        return COMBO_SQUARE;
                    }
                    if (isStripedBomb)
                    {
                        return COMBO_STRIPED;
                    }
                    if (isCrossBomb)
                    {
                        return COMBO_CROSS;
                    }
                    return COMBO_PLAIN;
                default:
                    return COMBO_LOCKED;
            }
        }
    }

    /// <summary>
    /// A colour bomb swapped with this element clears every element of its colour.
    /// </summary>
    public bool isSwappableWithColorBomb()
    {
        return isMatchable;
    }
}
