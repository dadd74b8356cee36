using UnityEngine;
using QuabeRex.Utils;

/// <summary>
/// A bubble nozzle beside a level grid: the cell it stands on and the unit step (x = column,
/// y = row) towards the cell it faces.
/// </summary>
public class OutBubbleNozzleConfig
{
    public int row;
    public int col;
    public Vector2 direction;

    public OutBubbleNozzleConfig(MTJSONObject json)
    {
        row = json.GetInt("row", 0);
        col = json.GetInt("col", 0);
        direction = new Vector2(json.GetInt("dirX", 0), json.GetInt("dirY", 0));
    }
}
