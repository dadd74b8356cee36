/*
 * Builds a grid config from level JSON. Cells come from a list of row lists, and any entry that is
 * not a dictionary becomes null. Collections, generators and bubble nozzles are each read from
 * their own list when it is present and left empty otherwise. rows and cols are first taken from
 * the cell lists and then overridden by explicit "rows" and "cols" values.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One grid of a level seed: its cells by row and column (null where there is no cell), the
/// collection items, the generators and the bubble nozzles beside it.
/// </summary>
public class GridConfig
{
    public int rows;
    public int cols;
    public List<List<CellConfig>> cells = new List<List<CellConfig>>();
    public List<CollectionConfig> collections = new List<CollectionConfig>();
    public List<GeneratorConfig> generators = new List<GeneratorConfig>();
    public List<OutBubbleNozzleConfig> outBubbleNozzles = new List<OutBubbleNozzleConfig>();

    public GridConfig(MTJSONObject json)
    {
        MTJSONObject list = json.Get("cells");
        if (list != null && list.isList)
        {
            for (int r = 0; r < list.list.Count; r++)
            {
                List<CellConfig> row = new List<CellConfig>();
                MTJSONObject rowJson = list.list[r];
                // A row entry that is not a list still adds an empty row, so later row indices do
                // not shift.
                if (rowJson.isList)
                {
                    for (int c = 0; c < rowJson.list.Count; c++)
                    {
                        MTJSONObject cellJson = rowJson.list[c];
                        row.Add(cellJson != null && cellJson.isDict ? new CellConfig(cellJson) : null);
                    }
                }
                cells.Add(row);
                // cols tracks the widest row. Rows of lengths 3, 5 and 4 give 5.
                cols = System.Math.Max(cols, row.Count);
            }
        }
        // Explicit keys win, so rows and cols may differ from the parsed lists. GridModel treats
        // entries missing from the lists as holes.
        rows = json.GetInt("rows", cells.Count);
        cols = json.GetInt("cols", cols);
        list = json.Get("collections");
        if (list != null && list.isList)
        {
            for (int i = 0; i < list.list.Count; i++)
            {
                collections.Add(new CollectionConfig(list.list[i]));
            }
        }
        list = json.Get("generators");
        if (list != null && list.isList)
        {
            for (int i = 0; i < list.list.Count; i++)
            {
                generators.Add(new GeneratorConfig(list.list[i]));
            }
        }
        list = json.Get("outBubbleNozzles");
        if (list != null && list.isList)
        {
            for (int i = 0; i < list.list.Count; i++)
            {
                outBubbleNozzles.Add(new OutBubbleNozzleConfig(list.list[i]));
            }
        }
    }
}
