/// <summary>
/// View of the lawnmower element: it counts the pieces it has cut toward the number it needs.
/// </summary>
public class ElementLawnmower : Element
{
    public int targetCount;
    public int currentCount;

    protected override void InitView()
    {
        base.InitView();
        ElementModel element = elementModel;
        targetCount = element != null ? element.hp : 0;
        currentCount = 0;
    }
}
