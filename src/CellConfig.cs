using QuabeRex.Utils;

/// <summary>
/// One cell of a level grid, in the format the level editor writes: an element, the addition under
/// it and the obstacle over it (each null when absent), and the cell's flags.
/// </summary>
public class CellConfig
{
    public ElementConfig element;
    public AdditionConfig addition;
    public ObstacleConfig obstacle;
    public bool isExit;
    public bool jam;
    /// <summary>
    /// Colour of the dye rug on the cell; 0 when there is none.
    /// </summary>
    public int dyeRug;
    /// <summary>
    /// Direction of the nozzle on the cell; -1 when there is none.
    /// </summary>
    public int nozzle = -1;
    /// <summary>
    /// Id of the camera point the view moves to when the cell is reached; -1 when there is none.
    /// </summary>
    public int cameraMoveToId = -1;

    public CellConfig(MTJSONObject json)
    {
        MTJSONObject part = json.Get("element");
        if (part != null && part.isDict)
        {
            element = new ElementConfig(part);
        }
        part = json.Get("addition");
        if (part != null && part.isDict)
        {
            addition = new AdditionConfig(part);
        }
        part = json.Get("obstacle");
        if (part != null && part.isDict)
        {
            obstacle = new ObstacleConfig(part);
        }
        isExit = json.GetBool("isExit", false);
        jam = json.GetBool("Jam", false);
        dyeRug = json.GetInt("dyeRug", 0);
        part = json.Get("nozzle");
        if (part != null && part.isDict)
        {
            nozzle = part.GetInt("position", -1);
        }
        cameraMoveToId = json.GetInt("cameraMoveToId", -1);
    }
}
