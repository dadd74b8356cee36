using UnityEngine;

/// <summary>
/// Release feedback: the view swells a little past its size and settles back.
/// </summary>
public class UIElementEffectClickUpAction : UIElementEffectBaseAction
{
    public float duration = 0.15f;
    public float overScale = 1.08f;

    private Vector3 _restScale;

    protected override float Duration
    {
        get { return duration; }
    }

    protected override void OnStartAction()
    {
        // UIElementEffect has put the view back at rest before starting this action.
        _restScale = _view.localScale;
    }

    protected override void OnUpdateAction(float percent)
    {
        float scale = percent < 0.5f ? Mathf.Lerp(1f, overScale, percent * 2f) : Mathf.Lerp(overScale, 1f, (percent - 0.5f) * 2f);
        _view.localScale = _restScale * scale;
    }
}
