using System.Collections.Generic;

/// <summary>
/// One match of same-coloured pieces: the cells cleared, the matched shape and, when the shape
/// makes a bomb, the bomb (complex) put in the cell the match started from.
/// </summary>
public class MatchInfo
{
    public List<CellModel> matchCells = new List<CellModel>();
    public MatchType matchType;
    public CellModel center;
    public ElementModel complex;

    public override string ToString()
    {
        return string.Format("[MatchInfo: {0} cells, {1}, complex={2}]", matchCells.Count, matchType, complex != null ? complex.ToString() : "null");
    }
}
