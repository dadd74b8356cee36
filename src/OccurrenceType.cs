/// <summary>
/// Values are pinned to 0, 1 and 2.
/// </summary>
public enum OccurrenceType
{
    Possible = 0,       //	可能（能出现，不一定出现）
    Inevitable = 1,     //	必然
    Impossible = 2      //	不可能
}
