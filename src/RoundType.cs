/*
 * A round record with an id, a State or Operation round type, a long time value and a sub id.
 */
using UnityEngine;

public struct RoundData
{
    public int roundId;
    public RoundType roundType;
    public long roundTime;
    public int subId;
}

public enum RoundType
{
    State = 0,
    Operation
}
