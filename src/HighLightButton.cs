using Spine.Unity;

/// <summary>
/// Highlight button that also darkens the spine animations under it.
/// </summary>
public class HighLightButton : HighLightButtonBak
{
    protected override void Awake()
    {
        base.Awake();
        InitTargetSpine();
    }

    /// <summary>
    /// Takes the spines now under the button as ones to darken; call again after adding new ones.
    /// </summary>
    public void InitTargetSpine()
    {
        AddTargets(GetComponentsInChildren<SkeletonGraphic>(true));
    }
}
