/// <summary>
/// Values are single bits (1, 2, 4), so they can be combined as flags. Horizontal plus Vertical is
/// 3.
/// </summary>
public enum MatchType
{
    None = 0,
    Horizontal = 1,		//	五消情况
    Vertical = 2,       //  L情况
    Foursquare = 4		//	田情况
}
