/*
 * FadeInAnim and FadeOutAnim both go through StartFade, which takes the group's current alpha as
 * the start, so a fade begun mid-way goes on from there. Update then lerps toward the target each
 * frame until Finish sets the target exactly and runs the callback.
 */
using System;
using UnityEngine;

/// <summary>
/// Fades the CanvasGroup on this object in to alpha 1 or out to 0 over duration seconds of
/// unscaled time. On an inactive object the fade ends at once.
/// </summary>
public class CanvasGroupFade : MonoBehaviour
{
    public float duration = 0.3f;

    private CanvasGroup _canvasGroup;
    private bool _running;
    private float _fromAlpha;
    private float _toAlpha;
    private float _time;
    private Action _callback;

    /// <summary>
    /// Finds the CanvasGroup on first use and adds one if the object has none, so a fade always has
    /// a group to drive.
    /// </summary>
    private CanvasGroup Group
    {
        get
        {
            if (_canvasGroup == null)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
                if (_canvasGroup == null)
                {
                    _canvasGroup = gameObject.AddComponent<CanvasGroup>();
                }
            }
            return _canvasGroup;
        }
    }

    public void FadeInAnim(Action callback = null)
    {
        StartFade(1f, callback);
    }

    public void FadeOutAnim(Action callback = null)
    {
        StartFade(0f, callback);
    }

    private void StartFade(float toAlpha, Action callback)
    {
        _fromAlpha = Group.alpha;
        _toAlpha = toAlpha;
        _time = 0f;
        _callback = callback;
        _running = true;
        // Update does not run on an inactive object, so without finishing here the alpha and the
        // callback would wait until the object is activated.
        if (!gameObject.activeInHierarchy)
        {
            Finish();
        }
    }

    void Update()
    {
        if (!_running)
        {
            return;
        }
        _time += Time.unscaledDeltaTime;
        // A duration of zero or less jumps straight to the target; with 0.3 seconds and 0.15
        // elapsed, percent is 0.5, halfway between the start and target alpha.
        float percent = duration > 0f ? Mathf.Clamp01(_time / duration) : 1f;
        Group.alpha = Mathf.Lerp(_fromAlpha, _toAlpha, percent);
        if (percent >= 1f)
        {
            Finish();
        }
    }

    private void Finish()
    {
        Group.alpha = _toAlpha;
        _running = false;
        // The callback is cleared before it runs, so a callback that starts a new fade keeps the
        // new fade's callback rather than having it wiped afterwards.
        Action callback = _callback;
        _callback = null;
        if (callback != null)
        {
            callback();
        }
    }
}
