using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of a counter that holds back delayed amounts. Each frame it looks for entries whose delay
/// has run out, announces them through onDelayComplete and drops those not kept; every change of
/// the list is announced through onDelayInfoChanged so the counter can redraw.
/// </summary>
public abstract class PropertyView<T> : MonoBehaviour
{
    protected Action onDelayInfoChanged;
    protected Action onDelayComplete;

    private List<PropertyViewDelayInfo<T>> _delayInfo = new List<PropertyViewDelayInfo<T>>();

    public List<PropertyViewDelayInfo<T>> DelayInfo
    {
        get { return _delayInfo; }
    }

    public bool HasDelayInfo
    {
        get { return _delayInfo.Count > 0; }
    }

    protected virtual void Awake()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    public PropertyViewDelayInfo<T> AddDelayInfo(float delayTime, T value, bool keepAfterDone = false)
    {
        PropertyViewDelayInfo<T> info = new PropertyViewDelayInfo<T>(delayTime, value, keepAfterDone);
        _delayInfo.Add(info);
        NotifyDelayInfoChanged();
        return info;
    }

    public void RemoveDelayInfo(PropertyViewDelayInfo<T> info)
    {
        if (info != null && _delayInfo.Remove(info))
        {
            NotifyDelayInfoChanged();
        }
    }

    public void ClearDelayValues()
    {
        if (_delayInfo.Count > 0)
        {
            _delayInfo.Clear();
            NotifyDelayInfoChanged();
        }
    }

    protected virtual void Update()
    {
        bool changed = false;
        for (int i = _delayInfo.Count - 1; i >= 0; i--)
        {
            PropertyViewDelayInfo<T> info = _delayInfo[i];
            if (info.CompleteNotified || !info.Check())
            {
                continue;
            }
            info.CompleteNotified = true;
            if (!info.KeepAfterDone)
            {
                _delayInfo.RemoveAt(i);
            }
            changed = true;
            if (onDelayComplete != null)
            {
                onDelayComplete();
            }
        }
        if (changed)
        {
            NotifyDelayInfoChanged();
        }
    }

    private void NotifyDelayInfoChanged()
    {
        if (onDelayInfoChanged != null)
        {
            onDelayInfoChanged();
        }
    }
}
