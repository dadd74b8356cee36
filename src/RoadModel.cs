/*
 * Represents a route as an ordered linked list of road nodes.
 */
using System.Collections.Generic;

/// <summary>
/// 路线
/// </summary>
public class RoadModel
{
    public LinkedList<RoadNodeModel> roadNodes = new LinkedList<RoadNodeModel>();
}
