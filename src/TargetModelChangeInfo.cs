/// <summary>
/// Tells the goal bar that a target's count changed once the collected item reached it.
/// </summary>
public class TargetModelChangeInfo
{
    public TargetModel targetModel;
    public int changeValue;
    public bool showAnim;

    public TargetModelChangeInfo(TargetModel targetModel, int changeValue, bool showAnim)
    {
        this.targetModel = targetModel;
        this.changeValue = changeValue;
        this.showAnim = showAnim;
    }
}
