using System;
using UnityEngine;

/// <summary>
/// A single screen element of the scene (skip button, cutscene bars, skin panel ...) that is shown
/// and hidden by turning its content on and off; the object itself stays active so Current can
/// always find it. Hided is raised after each Hide.
/// </summary>
public class ContentUIBase<T> : MonoBehaviour where T : ContentUIBase<T>
{
    private static T _current;

    public static T Current
    {
        get
        {
            if (_current == null)
            {
                _current = FindObjectOfType<T>();
            }
            return _current;
        }
    }

    [SerializeField]
    protected GameObject _content;

    private bool _isShow;

    public event EventHandler Hided;

    public bool IsShow
    {
        get { return _isShow; }
    }

    public virtual void Show()
    {
        _isShow = true;
        if (_content != null)
        {
            _content.SetActive(true);
        }
    }

    public virtual void Hide()
    {
        _isShow = false;
        if (_content != null)
        {
            _content.SetActive(false);
        }
        if (Hided != null)
        {
            Hided(this, EventArgs.Empty);
        }
    }
}
