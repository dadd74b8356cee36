/// <summary>
/// Bubble with a notice mark over a map object.
/// </summary>
public class NoticeBubble : Bubble<NoticeBubble>
{
}
