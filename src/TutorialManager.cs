using System.Collections.Generic;
using QuabeRex;
using UnityEngine;

/// <summary>
/// Runs the guided taps of the home map that cutscenes start by id. At most one tutorial runs;
/// the objects marked for that id (TutorialedObj) are told when it begins and ends, and the
/// tutorial ends when the player taps one of them or it is stopped.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public const string TutorialStartEvent = "TutorialManager.TutorialStartEvent";
    public const string TutorialFinishEvent = "TutorialManager.TutorialFinishEvent";

    private static TutorialManager _current;

    private List<TutorialedObj> _objs = new List<TutorialedObj>();
    private Tutorial _tutorial;

    /// <summary>
    /// Created on first use and kept across scenes.
    /// </summary>
    public static TutorialManager Current
    {
        get
        {
            if (_current == null)
            {
                GameObject obj = new GameObject("TutorialManager");
                DontDestroyOnLoad(obj);
                _current = obj.AddComponent<TutorialManager>();
            }
            return _current;
        }
    }

    public static bool Exists
    {
        get { return _current != null; }
    }

    /// <summary>
    /// The running tutorial, or null.
    /// </summary>
    public Tutorial Tutorial
    {
        get { return _tutorial; }
    }

    private void Awake()
    {
        if (_current == null)
        {
            _current = this;
        }
    }

    private void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }

    public void Register(TutorialedObj obj)
    {
        if (!_objs.Contains(obj))
        {
            _objs.Add(obj);
        }
    }

    public void Unregister(TutorialedObj obj)
    {
        _objs.Remove(obj);
    }

    /// <summary>
    /// A tutorial already running is stopped first. One without any marked object on screen ends
    /// at once, so nothing waits for a tap that cannot come.
    /// </summary>
    public void Play(string tutorialID)
    {
        if (_tutorial != null)
        {
            _tutorial.Stop();
        }
        List<TutorialedObj> targets = new List<TutorialedObj>();
        for (int i = 0; i < _objs.Count; i++)
        {
            if (_objs[i] != null && _objs[i].tutorialId == tutorialID && _objs[i].gameObject.activeInHierarchy)
            {
                targets.Add(_objs[i]);
            }
        }
        _tutorial = new Tutorial(tutorialID, targets);
        EventManager.ExecuteEvent<string>(TutorialStartEvent, tutorialID);
        _tutorial.Begin();
        if (targets.Count == 0)
        {
            MTDebug.LogError("[TutorialManager] No object for tutorial " + tutorialID);
            _tutorial.Stop();
        }
    }

    public void OnTutorialFinished(Tutorial tutorial)
    {
        if (_tutorial != tutorial)
        {
            return;
        }
        _tutorial = null;
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.IsActiveMapScene() && HopEnvController.Current != null)
        {
            HopEnvController.Current.UpdateOperable();
        }
        EventManager.ExecuteEvent<string>(TutorialFinishEvent, tutorial.id);
    }
}
