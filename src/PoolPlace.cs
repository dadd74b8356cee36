/// <summary>
/// Pool places as bit values: Map is 0x1 and Level is 0x2, while Global is 0xFFF and has both bits
/// set.
/// </summary>
public enum PoolPlace
{
    None = 0x0,
	Global = 0XFFF,
    Map = 0x1,
    Level = 0x2,
}
