/*
 * Reads a map's id, first and last level ids from a parsed JSON dictionary and derives its node
 * count.
 */
using QuabeRex.Utils;
using System.Collections.Generic;

public class MapModel
{
    public int id;
    public int startID;
    public int endID;
    public int nodesCount;
    public int currentLV;//当前关卡id

    public static MapModel Instance { get; private set; }

    public MapModel(Dictionary<string, MTJSONObject> conf)
    {
        this.id = conf["id"].i;
        this.startID = conf["start"].i;
        this.endID = conf["end"].i;
        // Both ends count, so start 1 and end 20 give 20 nodes.
        this.nodesCount = endID - startID + 1;
        this.InitNodes(conf["nodes"].list);
    }

    private void InitNodes(List<MTJSONObject> nodeList)
    {

    }
}
