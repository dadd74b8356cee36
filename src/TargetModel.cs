/// <summary>
/// One goal of a level in play: clear numReq board items of a kind (type and subType as in the
/// level table, e.g. Element and an ElementType number). numElim counts what was cleared;
/// NumFlyArrived counts the items whose flight to the goal bar has landed.
/// </summary>
public class TargetModel
{
    public ItemType type;
    public int subType;
    public int numReq;
    public int numElim;
    public int NumFlyArrived;

    public TargetModel(TargetConfig conf)
    {
        type = conf.type;
        subType = conf.subType;
        numReq = conf.num;
    }

    public bool isComplete
    {
        get { return numElim >= numReq; }
    }

    public int numLeft
    {
        get { return numReq > numElim ? numReq - numElim : 0; }
    }

    public bool Matches(ItemType itemType, int itemSubType)
    {
        return type == itemType && subType == itemSubType;
    }

    public string GetDebugInfo()
    {
        return string.Format("{0}:{1} {2}/{3}", type, subType, numElim, numReq);
    }
}
