/// <summary>
/// Level patterns with None at 0, so the default is None, followed by Paint, the Book variants,
/// Teddy and Lights.
/// </summary>
public enum LELevelPattern
{
	None,
	Paint,
	Book,
	Book_Antique,
	Book_Mice,
	Book_ToyUnicorn,
	Teddy,
	Lights
}
