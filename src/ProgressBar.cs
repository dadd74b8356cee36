using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bar showing CurrValue out of MaxValue through the fill amount of fillImage. SetValueTween moves
/// the value over tweenDuration seconds; when the bar becomes full, finishedCallback runs once.
/// </summary>
public class ProgressBar : MonoBehaviour
{
    public Image fillImage;
    public float MaxValue = 1f;
    public float tweenDuration = 0.5f;

    /// <summary>
    /// Runs once the next time the bar reaches MaxValue, then is cleared.
    /// </summary>
    public Action finishedCallback;

    private float _currValue;
    private bool _tweening;
    private float _fromValue;
    private float _toValue;
    private float _tweenTime;
    private Action _tweenCallback;

    public float CurrValue
    {
        get { return _currValue; }
    }

    public void SetValueImmedia(float value)
    {
        _tweening = false;
        _tweenCallback = null;
        SetCurrValue(value);
    }

    /// <summary>
    /// Moves the bar from where it is to value; callback runs when it gets there. On an inactive
    /// bar the value is set at once.
    /// </summary>
    public void SetValueTween(float value, Action callback = null)
    {
        _fromValue = _currValue;
        _toValue = value;
        _tweenTime = 0f;
        _tweenCallback = callback;
        _tweening = true;
        if (!gameObject.activeInHierarchy || tweenDuration <= 0f)
        {
            FinishTween();
        }
    }

    void Update()
    {
        if (!_tweening)
        {
            return;
        }
        _tweenTime += Time.deltaTime;
        if (_tweenTime >= tweenDuration)
        {
            FinishTween();
        }
        else
        {
            SetCurrValue(Mathf.Lerp(_fromValue, _toValue, _tweenTime / tweenDuration));
        }
    }

    private void FinishTween()
    {
        _tweening = false;
        SetCurrValue(_toValue);
        Action callback = _tweenCallback;
        _tweenCallback = null;
        if (callback != null)
        {
            callback();
        }
    }

    private void SetCurrValue(float value)
    {
        _currValue = value;
        ApplyView(MaxValue > 0f ? Mathf.Clamp01(_currValue / MaxValue) : 0f);
        if (MaxValue > 0f && _currValue >= MaxValue && finishedCallback != null)
        {
            Action callback = finishedCallback;
            finishedCallback = null;
            callback();
        }
    }

    /// <summary>
    /// Draws the filled part, ratio from 0 to 1.
    /// </summary>
    protected virtual void ApplyView(float ratio)
    {
        if (fillImage != null)
        {
            fillImage.fillAmount = ratio;
        }
    }
}
