using UnityEngine;

/// <summary>
/// An amount a counter does not show yet: it is already in the save but still travels to the
/// counter (a flying coin, an unopened gift). Check turns true when the delay has run out.
/// </summary>
public class PropertyViewDelayInfo<T>
{
    private float _endTime;

    public T Value { get; private set; }

    /// <summary>
    /// A kept entry stays in the view's list after it is done, until its owner removes it.
    /// </summary>
    public bool KeepAfterDone { get; private set; }

    /// <summary>
    /// Set by the view once it has announced the end of the delay.
    /// </summary>
    public bool CompleteNotified { get; set; }

    public PropertyViewDelayInfo(float delayTime, T value, bool keepAfterDone)
    {
        Value = value;
        KeepAfterDone = keepAfterDone;
        SetDelayTime(delayTime);
    }

    /// <summary>
    /// Restarts the delay from now; a huge delay holds the amount until the next call.
    /// </summary>
    public void SetDelayTime(float delayTime)
    {
        _endTime = delayTime >= float.MaxValue - Time.time ? float.MaxValue : Time.time + delayTime;
    }

    public bool Check()
    {
        return Time.time >= _endTime;
    }
}
