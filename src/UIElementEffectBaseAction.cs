using System;
using UnityEngine;

/// <summary>
/// One action a UIElementEffect plays on its view (show, hide, press, release). It runs for its
/// duration, posing the view each frame, then calls the finish callback.
/// </summary>
public abstract class UIElementEffectBaseAction : MonoBehaviour
{
    protected Transform _view;

    private Action _finishCallback;
    private float _time;
    private bool _running;

    protected abstract float Duration { get; }

    /// <summary>
    /// Starts on view and returns how long the action lasts.
    /// </summary>
    public float StartAction(Transform view, Action finishCallback)
    {
        _view = view;
        _finishCallback = finishCallback;
        _time = 0f;
        _running = true;
        OnStartAction();
        if (Duration <= 0f)
        {
            Finish();
        }
        return Duration;
    }

    /// <summary>
    /// Ends the action where it is, without the finish callback.
    /// </summary>
    public void StopAction()
    {
        _running = false;
        _finishCallback = null;
    }

    protected virtual void OnStartAction()
    {
    }

    /// <summary>
    /// Poses the view at percent (0 to 1) of the action.
    /// </summary>
    protected abstract void OnUpdateAction(float percent);

    void Update()
    {
        if (!_running)
        {
            return;
        }
        _time += Time.unscaledDeltaTime;
        float percent = Mathf.Clamp01(_time / Duration);
        OnUpdateAction(percent);
        if (percent >= 1f)
        {
            Finish();
        }
    }

    private void Finish()
    {
        _running = false;
        Action callback = _finishCallback;
        _finishCallback = null;
        if (callback != null)
        {
            callback();
        }
    }
}
