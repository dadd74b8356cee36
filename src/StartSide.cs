/// <summary>
/// Start sides with explicit values: UnKnown is 0, and Left, Right, Up and Down are 1 to 4.
/// </summary>
public enum StartSide
{
	UnKnown	= 0,
	Left	= 1,
	Right	= 2,
	Up		= 3,
	Down	= 4,
}
