/// <summary>
/// Two mouse states: Empty at 0 and MouseMoving at 1.
/// </summary>
public enum MouseState
{
    Empty,
    MouseMoving
}
