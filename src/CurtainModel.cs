/// <summary>
/// Curtain over a cell; while it is closed the element under it cannot be tapped.
/// </summary>
public class CurtainModel
{
    public bool isOpen = true;
}
