/*
 * Keeps one runner object that holds a queue of cutscene names. Each Update plays the next name
 * once nothing it started is still playing. The finish event clears the playing cutscene, and a
 * tutorial start event sets a flag that the next Update uses to stop that tutorial.
 */
using System.Collections.Generic;
using CinemaDirector;
using QuabeRex;
using UnityEngine;

/// <summary>
/// Cheat that plays cutscenes by themselves: the named cutscenes (comma separated) play one after
/// another, and any tutorial they start is finished for the player on the next frame.
/// </summary>
public class CutsceneSim : MonoBehaviour
{
    private static CutsceneSim _current;

    private Queue<string> _names = new Queue<string>();
    private Cutscene _playing;
    private bool _finishTutorial;

    public static void StartPlay(string cutsceneNames)
    {
        if (string.IsNullOrEmpty(cutsceneNames))
        {
            return;
        }
        if (_current == null)
        {
            // The runner is created on the first call, and later calls made while it runs add to
            // the same queue.
            _current = new GameObject("CutsceneSim").AddComponent<CutsceneSim>();
        }
        // Names are trimmed and empty ones are dropped, so "a, ,b" queues a and then b.
        string[] names = cutsceneNames.Split(',');
        for (int i = 0; i < names.Length; i++)
        {
            string name = names[i].Trim();
            if (name.Length > 0)
            {
                _current._names.Enqueue(name);
            }
        }
    }

    private void Awake()
    {
        EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
        EventManager.RegisterEvent<string>(TutorialManager.TutorialStartEvent, OnTutorialStart);
    }

    private void OnDestroy()
    {
        EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
        EventManager.UnregisterEvent<string>(TutorialManager.TutorialStartEvent, OnTutorialStart);
        if (_current == this)
        {
            _current = null;
        }
    }

    private void Update()
    {
        if (_finishTutorial)
        {
            _finishTutorial = false;
            if (TutorialManager.Current.Tutorial != null)
            {
                TutorialManager.Current.Tutorial.Stop();
            }
        }
        if (_playing != null || CutsceneManager.Current == null)
        {
            return;
        }
        if (_names.Count == 0)
        {
            // With nothing left, the runner removes itself and OnDestroy clears _current, so the
            // next StartPlay makes a new one.
            Destroy(gameObject);
            return;
        }
        string name = _names.Dequeue();
        _playing = CutsceneManager.Current.Play(name, CutsceneStartType.Event, false);
        // _playing stays null here, so the next frame goes on to the next name.
        if (_playing == null)
        {
            MTDebug.LogError("[CutsceneSim] Cutscene not found: " + name);
        }
    }

    private void OnCutsceneFinished(Cutscene cutscene, CutsceneStartType startType)
    {
        // Cutscenes that this runner did not start leave the queue waiting.
        if (cutscene == _playing)
        {
            _playing = null;
        }
    }

    private void OnTutorialStart(string tutorialId)
    {
        _finishTutorial = true;
    }
}
