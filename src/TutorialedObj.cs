using System;
using UnityEngine;

/// <summary>
/// Marks an object a map tutorial guides the player to (the tutorial with id tutorialId). onBegin
/// and onEnd are raised as that tutorial starts and ends; tapping the object ends the tutorial.
/// </summary>
public class TutorialedObj : MonoBehaviour
{
    public string tutorialId = string.Empty;

    public event Action onBegin;
    public event Action onEnd;

    private Tutorial _tutorial;

    private void Awake()
    {
        TutorialManager.Current.Register(this);
        EventTriggerListener.Get(gameObject).onClick += OnClick;
    }

    private void OnDestroy()
    {
        if (!TutorialManager.Exists)
        {
            return;
        }
        TutorialManager.Current.Unregister(this);
        if (_tutorial != null)
        {
            _tutorial.Stop();
        }
    }

    public void Begin(Tutorial tutorial)
    {
        _tutorial = tutorial;
        if (onBegin != null)
        {
            onBegin();
        }
    }

    public void End(Tutorial tutorial)
    {
        if (_tutorial != tutorial)
        {
            return;
        }
        _tutorial = null;
        if (onEnd != null)
        {
            onEnd();
        }
    }

    private void OnClick(GameObject go)
    {
        if (_tutorial != null)
        {
            _tutorial.Stop();
        }
    }
}
