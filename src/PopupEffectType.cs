/// <summary>
/// Popup effects: none, four slide directions, fade, jelly or DIY.
/// </summary>
public enum PopupEffectType
{
	NONE,
	SLIDE_UP,
	SLIDE_DOWN,
	SLIDE_LEFT,
	SLIDE_RIGHT,
	FADE,
	JELLY,
	DIY,
}
