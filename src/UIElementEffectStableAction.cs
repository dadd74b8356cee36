/// <summary>
/// Leaves the view as it is for delayTime seconds, then finishes.
/// </summary>
public class UIElementEffectStableAction : UIElementEffectBaseAction
{
    public float delayTime = 0f;

    protected override float Duration
    {
        get { return delayTime; }
    }

    protected override void OnUpdateAction(float percent)
    {
    }
}
