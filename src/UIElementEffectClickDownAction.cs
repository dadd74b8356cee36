using UnityEngine;

/// <summary>
/// Press feedback: shrinks the view to pressedScale of its size.
/// </summary>
public class UIElementEffectClickDownAction : UIElementEffectBaseAction
{
    public float duration = 0.08f;
    public float pressedScale = 0.9f;

    private Vector3 _startScale;

    protected override float Duration
    {
        get { return duration; }
    }

    protected override void OnStartAction()
    {
        _startScale = _view.localScale;
    }

    protected override void OnUpdateAction(float percent)
    {
        _view.localScale = _startScale * Mathf.Lerp(1f, pressedScale, percent);
    }
}
