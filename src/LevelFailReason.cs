/// <summary>
/// Level failure reasons; None is 0, so an unset value means no reason.
/// </summary>
public enum LevelFailReason
{
	None,
	OutOfMoves,
	ClockTimeUp
}
