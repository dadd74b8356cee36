using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One layout of a level (a "seeds_&lt;level&gt;" table holds several): the grids it is played on,
/// in order.
/// </summary>
public class SeedConfig
{
    public List<GridConfig> grids = new List<GridConfig>();

    public SeedConfig(MTJSONObject json)
    {
        MTJSONObject list = json.Get("grids");
        if (list != null && list.isList)
        {
            for (int i = 0; i < list.list.Count; i++)
            {
                grids.Add(new GridConfig(list.list[i]));
            }
        }
    }
}
