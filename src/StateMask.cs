/// <summary>
/// Masks and shifts over a packed ulong cell state, where each field pairs a mask with its Trans
/// shift. For example, ElementColor is 0xF &lt;&lt; 16, so the color is read as (state &amp; mask)
/// &gt;&gt; 16.
/// </summary>
public enum StateMask : ulong
{
    CellNotNull = 0X1L,

    CellHasCollection   = 0X3L << 1,
    CellCollectionTrans = 1,

    CellHasConveyer     = 0X1L << 3,

    AdditionUp      = 0X3L << 4,
    AdditionUpTrans = 4,

    CellPretzelHP    = 0X3L << 6,
    CellPretzelTrans = 6,

    ElementType      = 0XFFL << 8,
    ElementTypeTrans = 8,

    ElementColor      = 0XFL << 16,
    ElementColorTrans = 16,

    ElementSubType      = 0XF  << 20,
    ElementSubTypeTrans = 20,

    CellContainerHP    = 0X7 << 24,
    CellContainerHPTrans = 24,

    CellHasChain = 0X1L << 27,

    CellIceBlockHP  = 0X3L << 28,
    CellIceBlockTrans = 28,

    All = 0Xffffffff
}
