using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the alpha of the Image on this object between 0 and AlpValue over duration seconds of
/// unscaled time; the colour channels are kept.
/// </summary>
public class ImageFade : MonoBehaviour
{
    public float duration = 0.2f;

    /// <summary>
    /// Alpha reached by FadeInAnim.
    /// </summary>
    public float AlpValue = 1f;

    private Image _image;
    private bool _running;
    private float _fromAlpha;
    private float _toAlpha;
    private float _time;
    private Action _callback;

    private Image FadeImage
    {
        get
        {
            if (_image == null)
            {
                _image = GetComponent<Image>();
            }
            return _image;
        }
    }

    public void FadeInAnim(Action callback)
    {
        StartFade(AlpValue, callback);
    }

    /// <summary>
    /// Returns false, and calls nothing, when no fade can run: the object is inactive or already
    /// clear.
    /// </summary>
    public bool FadeOutAnim(Action callback)
    {
        if (!gameObject.activeInHierarchy || FadeImage == null || FadeImage.color.a <= 0f)
        {
            return false;
        }
        StartFade(0f, callback);
        return true;
    }

    public void StopActionAnim()
    {
        _running = false;
        _callback = null;
    }

    private void StartFade(float toAlpha, Action callback)
    {
        if (FadeImage == null)
        {
            if (callback != null)
            {
                callback();
            }
            return;
        }
        // A hidden image starts clear, a shown one from where it is.
        _fromAlpha = gameObject.activeInHierarchy ? FadeImage.color.a : 0f;
        SetAlpha(_fromAlpha);
        _toAlpha = toAlpha;
        _time = 0f;
        _callback = callback;
        _running = true;
    }

    void Update()
    {
        if (!_running)
        {
            return;
        }
        _time += Time.unscaledDeltaTime;
        float percent = duration > 0f ? Mathf.Clamp01(_time / duration) : 1f;
        SetAlpha(Mathf.Lerp(_fromAlpha, _toAlpha, percent));
        if (percent >= 1f)
        {
            _running = false;
            Action callback = _callback;
            _callback = null;
            if (callback != null)
            {
                callback();
            }
        }
    }

    private void SetAlpha(float alpha)
    {
        Color color = FadeImage.color;
        color.a = alpha;
        FadeImage.color = color;
    }
}
