/// <summary>
/// None means the cell has no note.
/// </summary>
public enum MusicNoteType
{
    None,
    SixteenthNote,			// 16分音符
    EighthNote,				// 8分音符
    GClef					// 高音谱号
}
