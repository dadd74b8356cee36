// Support for the plug-in stand-ins (AppLovin, Facebook, Unity IAP): the hidden object that calls
// their answers back later on the engine clock, as the real SDKs answer from the platform. An
// answer runs on a frame after the one it was asked in, once its delay of game time (unscaled) has
// passed; answers due together run in the order they were asked.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class StandInRunner : MonoBehaviour
{
    private struct Pending
    {
        public float due;
        public int askedFrame;
        public Action action;
    }

    private static StandInRunner s_Runner;
    private readonly List<Pending> _pending = new List<Pending>();
    private float _clock;

    /// <summary>Calls the action after the given seconds of game time, at the earliest next frame.</summary>
    public static void After(float seconds, Action action)
    {
        if (s_Runner == null)
        {
            GameObject go = new GameObject("PluginStandInRunner");
            DontDestroyOnLoad(go);
            s_Runner = go.AddComponent<StandInRunner>();
        }
        s_Runner._pending.Add(new Pending { due = s_Runner._clock + seconds, askedFrame = Time.frameCount, action = action });
    }

    private void Update()
    {
        _clock += Time.unscaledDeltaTime;
        // An action may ask for more; those wait for their own turn.
        while (true)
        {
            int next = -1;
            for (int i = 0; i < _pending.Count; i++)
            {
                Pending p = _pending[i];
                if (p.askedFrame < Time.frameCount && p.due <= _clock && (next < 0 || p.due < _pending[next].due))
                {
                    next = i;
                }
            }
            if (next < 0)
            {
                return;
            }
            Action action = _pending[next].action;
            _pending.RemoveAt(next);
            action();
        }
    }
}
