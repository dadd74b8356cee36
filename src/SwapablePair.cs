/*
 * Describes one possible swap between two cells: its type, the match each side makes, and a weight
 * used to rank it. GetSwapType classifies a pair from the two cells' bomb kinds and combo values.
 * The constructor stores the cells and match infos, then computes the weight from them. The weight
 * is fixed at construction, so later edits to the public match info fields do not change it.
 */
using System;
/// <summary>
/// 可交换对象。
/// 一组可交换对象里包含ActiveCell、PassiveCell、SwapType（类型）以及关联效果。
/// </summary>

public class SwapablePair
{
    //Type枚举
    private SwapType _type;
    public SwapType type
    {
        get { return _type; }
    }

    private string _id;
    public string id
    {
        get { return _id; }
    }

    private CellModel _activeCell;
    public CellModel activeCell
    {
        get { return _activeCell; }
    }

    private CellModel _passiveCell;
    public CellModel passiveCell
    {
        get { return _passiveCell; }
    }
    /// <summary>
    /// Set by the constructor and may be null for a side that makes no match; the weight and
    /// ToString handle null.
    /// </summary>
    public MatchInfo activeMatchInfo;
    public MatchInfo passiveMatchInfo;

    /// <summary>
    /// 权值计算规则：
    /// 0，不可消。
    /// 非0，可消。 类型为InGame_SwapType中数值。普通消，开头为1，其他按类型常量列出。
    /// 同类型下 第2权值是另一个位置消除效果构成炸弹，第3位是该位置消除构成炸弹，最后二位是总消除数。
    /// </summary>
    private int _weight;
    public int weight
    {
        get
        {
            return _weight;
        }
    }

    /// <summary>
    /// 权值计算规则：
    /// 0，不可消。
    /// 非0，可消。 类型为InGame_SwapType中数值。普通消，开头为1，其他按类型常量列出。
    /// 同类型下 第2权值是另一个位置消除效果构成炸弹，第3位是该位置消除构成炸弹，最后二位是总消除数。
    /// </summary>
    private int CalculateWeight()
    {
        // Worked example for a Normal swap: an active match of 3 cells and a passive match of 4,
        // neither with a complex, gives Normal * 10000 + 3 + 1000 + 4. The 1000 is added only when
        // an active match is also present, since passiveMatchCount rises only there. Types other
        // than Normal and None score type * 10000 only.
        int weight = 0;

        if (_type == SwapType.None)
        {
            weight = 0;
        }
        else if (_type == SwapType.Normal)
        {//01位交换换色可消类型
            weight += (int)_type * 10000;
            int passiveMatchCount = 0;
            if (activeMatchInfo != null)
            {
                if (activeMatchInfo.complex != null)
                {
                    weight += (int)activeMatchInfo.complex.combo * 100;
                }
                weight += activeMatchInfo.matchCells.Count;
                passiveMatchCount++;
            }
            if (passiveMatchInfo != null)
            {
                weight += passiveMatchCount * 1000;
                if (passiveMatchInfo.complex != null)
                {
                    weight += (int)passiveMatchInfo.complex.combo * 100;
                }
                weight += passiveMatchInfo.matchCells.Count;
            }
        }
        else
        {
            weight += (int)_type * 10000;
        }
        return weight;
    }

    public static SwapType GetSwapType(CellModel activeCell, CellModel passiveCell)
    {
        if (activeCell == null || !activeCell.isSwappable
           || passiveCell == null || !passiveCell.isSwappable)
        {
            return SwapType.None;
        }
        // Two bombs are tested against the combinations in this order; a bomb pair that fits none
        // falls through to the combo arithmetic below.
        if (activeCell.element.type == ElementType.Bomb && passiveCell.element.type == ElementType.Bomb)
        {
            if (activeCell.element.isCrossBomb && passiveCell.element.isCrossBomb)
            {
                return SwapType.Cross_Cross;
            }
            else if ((activeCell.element.isCrossBomb && passiveCell.element.isSquareBomb) ||
                      passiveCell.element.isCrossBomb && activeCell.element.isSquareBomb)
            {
                return SwapType.Cross_Square;
            }
            else if ((activeCell.element.isCrossBomb && passiveCell.element.isStripedBomb) ||
                      (passiveCell.element.isCrossBomb && activeCell.element.isStripedBomb))
            {
                return SwapType.Cross_Striped;
            }
            else if ((activeCell.element.isColorBomb && passiveCell.element.isCrossBomb) ||
                     (passiveCell.element.isColorBomb && activeCell.element.isCrossBomb))
            {
                return SwapType.Color_Cross;
            }
            else if (activeCell.element.isColorBomb && passiveCell.element.isColorBomb)
            {
                return SwapType.Color_Color;
            }
            else if ((activeCell.element.isColorBomb && passiveCell.element.isStripedBomb) ||
                     (passiveCell.element.isColorBomb && activeCell.element.isStripedBomb))
            {
                return SwapType.Color_Striped;
            }
            else if ((activeCell.element.isColorBomb && passiveCell.element.isSquareBomb) ||
                     (passiveCell.element.isColorBomb && activeCell.element.isSquareBomb))
            {
                return SwapType.Color_Square;
            }
            else if ((activeCell.element.isStripedBomb && passiveCell.element.isStripedBomb))
            {
                return SwapType.Striped_Striped;
            }
            else if ((activeCell.element.isSquareBomb && passiveCell.element.isSquareBomb))
            {
                return SwapType.Square_Square;
            }
            else if ((activeCell.element.isSquareBomb && passiveCell.element.isStripedBomb) ||
                     (activeCell.element.isStripedBomb && passiveCell.element.isSquareBomb))
            {
                return SwapType.Square_Striped;
            }
        }
        else if (activeCell.element.type == ElementType.Bomb || passiveCell.element.type == ElementType.Bomb)
        {
            // A single bomb is classified only when HOP_TYPE is 0, checking square, then cross,
            // then striped, then color. Otherwise, or when a color bomb's partner can't swap with
            // it, the combo arithmetic decides.
            if (GameConfig.HOP_TYPE == 0)
            {
                if (activeCell.element.isSquareBomb || passiveCell.element.isSquareBomb)
                {
                    return SwapType.Square_Normal;
                }
                else if (activeCell.element.isCrossBomb || passiveCell.element.isCrossBomb)
                {
                    return SwapType.Cross_Normal;
                }
                else if (activeCell.element.isStripedBomb || passiveCell.element.isStripedBomb)
                {
                    return SwapType.Striped_Normal;
                }
                else if ((activeCell.element.isColorBomb && passiveCell.element.isSwappableWithColorBomb()) ||
                         (passiveCell.element.isColorBomb && activeCell.element.isSwappableWithColorBomb()))
                {
                    return SwapType.Color;
                }
            }
        }
        // From the two combo values: a minimum of -1 gives None. A minimum of 0 gives None if the
        // other is 32 or more, else Normal. A minimum of 2 with a maximum below 32 gives Normal.
        int activeCombo = (int)activeCell.element.combo;
        int passiveCombo = (int)passiveCell.element.combo;
        int minCombo = Math.Min(activeCombo, passiveCombo);
        int maxCombo = Math.Max(activeCombo, passiveCombo);
        if (minCombo == -1)
        {
            return SwapType.None;
        }
        else if (minCombo == 0)
        {
            if (maxCombo >= 32)
            {
                return SwapType.None;
            }
            else
            {
                return SwapType.Normal;
            }
        }
        else if (minCombo == 2 && maxCombo < 32)
        {
            return SwapType.Normal;
        }
        else
        {
            // Otherwise the type value is twice the larger combo plus the smaller; for combos 4
            // and 8 that is 8 * 2 + 4 = 20.
            return (SwapType)((maxCombo << 1) + minCombo);
        }
    }

    public SwapablePair(SwapType type, CellModel activeCell, CellModel passiveCell, MatchInfo active = null, MatchInfo passive = null)
    {
        _activeCell = activeCell;
        _passiveCell = passiveCell;
        _type = type;
        activeMatchInfo = active;
        passiveMatchInfo = passive;
        // Computed last because CalculateWeight reads the type and both match infos set above.
        _weight = CalculateWeight();
    }

    public override string ToString()
    {
        // Reads the element of both cells, so both cells and their elements must be set.
        var t = "[" + activeCell.element.color + "->" + passiveCell.element.color + "]";
        var a = activeMatchInfo != null ? activeMatchInfo.ToString() : "null";
        var p = passiveMatchInfo != null ? passiveMatchInfo.ToString() : "null";
        return string.Format("[SwapablePair: type={0}, id={1}, {2}, aEliminator={3}, pEliminator={4}", _type, _id, t, a, p);
    }
}
