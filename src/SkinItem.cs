using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One row of the skin table (SkinConfig): the map objects that show the skin and the id of its
/// styles in SkinInfoConfig.
/// </summary>
public class SkinItem
{
    public string id;
    public List<string> objs;
    public string skinInfoID;

    public SkinItem(string id_, MTJSONObject row)
    {
        id = id_;
        objs = ConfigTableReader.GetStringList(row, KeySkinConfigEnum.objs.ToString());
        skinInfoID = row.GetString(KeySkinConfigEnum.SkinInfoId.ToString(), string.Empty);
    }

    public override string ToString()
    {
        return string.Format("[SkinItem] id = {0}, skinInfoID = {1}, objs = {2}", id, skinInfoID, objs.Count);
    }
}
