/// <summary>
/// One cell on a route (RoadModel) across the board.
/// </summary>
public class RoadNodeModel
{
}
