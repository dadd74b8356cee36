using QuabeRex.Utils;

/// <summary>
/// One row of a wishing tree table: up to MaxTaps visits the tree shows skin treeVersion and gains
/// a ribbon every tapsPerRibbon visits. minTaps and realRibbonCountMin are where the row starts: the
/// visits and the ribbons the rows before it reached.
/// </summary>
public class WishingTreeConfigItem
{
    public int maxTaps;
    public int treeVersion;
    public int tapsPerRibbon;
    public int minTaps;
    public int realRibbonCountMin;

    public WishingTreeConfigItem(MTJSONObject row)
    {
        maxTaps = row.GetInt(KeyWishingTreeConfEnum.MaxTaps.ToString(), 0);
        treeVersion = row.GetInt(KeyWishingTreeConfEnum.TreeVersion.ToString(), 0);
        tapsPerRibbon = System.Math.Max(1, row.GetInt(KeyWishingTreeConfEnum.TapsPerRibbon.ToString(), 1));
    }
}
