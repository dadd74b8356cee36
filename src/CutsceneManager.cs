/*
 * Starts CinemaDirector cutscenes by name and tracks the running ones, keeping one slot for the
 * current blocking cutscene and one for the current feedback cutscene. Play stops or skips
 * whatever holds the matching slot, loads and registers the new cutscene, and for blocking ones
 * switches to cutscene mode with black bars and a default camera size. When a cutscene finishes,
 * OnCutsceneFinished undoes that setup, restores the previous map status, removes and destroys the
 * cutscene and raises the finish event. Has and Get look cutscenes up by name, path or start type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using CinemaDirector;

public class CutsceneManager : MonoBehaviour {
    public static string CutsceneStartEvent = "CutsceneManagerCutsceneStart";
    public static string CutsceneFinishEvent = "CutsceneManagerCutsceneFinish";
    public static string EventCutsceneTrigger = "Event_Cutscene_trigger";

    [SerializeField]
    private MapCamera _camera;

    private Cutscene _currBlockCutscene;
    private Cutscene _currFeedbackCutscene;
    /// <summary>
    /// Start type of every registered cutscene; OnCutsceneFinished reads it to know which slot and
    /// setup to undo.
    /// </summary>
    private Dictionary<Cutscene, CutsceneStartType> _cutscenes = new Dictionary<Cutscene, CutsceneStartType>();

    public static CutsceneManager Current {
        get { return SingleObject.Get<CutsceneManager>(); }
    }

    public Cutscene Play (string cutsceneName, CutsceneStartType startType, bool trackable) {
        if (String.IsNullOrEmpty(cutsceneName)) {

            return null;
        }

        // Blocking is decided by Block.Has on the start type, while feedback needs an exact match.
        var hasBlock = CutsceneStartType.Block.Has(startType);
        var isFeedBack = startType == CutsceneStartType.Feedback;
        if (hasBlock) {
            // Map views are refreshed only for the Task start type, and only when it also passes
            // the blocking check.
            if (startType == CutsceneStartType.Task && MapManager.Current != null) {

                MapManager.Current.UpdateViews();
            }

            if (_currBlockCutscene != null) {
                _currBlockCutscene.Stop();
            }
        }
        if (isFeedBack) {
            if (_currFeedbackCutscene != null) {

                _currFeedbackCutscene.Skip();
            }
        }

        Cutscene newCutscene = AssetUtility.GetCutscene(cutsceneName);
        if (newCutscene == null) {
            MTDebug.LogError("[CutsceneManager] Play cutscene is not exist! cutscenName : " + cutsceneName);
            return null;
        }
        // A cutscene already registered is returned as is, without being played or registered
        // again.
        if (_cutscenes.ContainsKey(newCutscene)) {
            return newCutscene;
        }

        // Process new cutscene
        newCutscene.CutsceneFinished += OnCutsceneFinished;
        if (hasBlock) {
            _currBlockCutscene = newCutscene;
            HopEnvController.Current.Status = HopEnvStatus.Cutscene;
            ContentUIBase<BlackBar>.Current.Show();
            _camera.SetOrthographicSizeToDefault();
        }
        if (isFeedBack) {
            _currFeedbackCutscene = newCutscene;
        }

        // Destroy killed objects from _cutscenes
        var cutsceneList = new List<Cutscene>(_cutscenes.Keys);
        foreach (var key in cutsceneList) {
            if (key == null) {
                _cutscenes.Remove(key);
            }
        }
        newCutscene.trackable = trackable;
        // Registered before Play, since OnCutsceneFinished looks the cutscene up in this
        // dictionary.
        _cutscenes.Add(newCutscene, startType);
        EventManager.ExecuteEvent(CutsceneStartEvent, newCutscene, startType);

        newCutscene.Play();

        if(trackable)
            Tracker.Instance.Track("startCutscene",newCutscene.name);

        return newCutscene;
    }

    public bool Has (string cutsceneName, bool isPath = false) {
        return Get(cutsceneName, isPath) != null;
    }

    public bool Has (CutsceneStartType startType) {
        return Get(startType) != null;
    }

    public Cutscene Get(string cutsceneName, bool isPath = false) {
        foreach (var pair in _cutscenes) {
            if (pair.Key == null) {
                continue;
            }
            // Compared without regard to case, so "Intro" matches a cutscene named "intro"; the
            // first match wins.
            string curName = isPath ? pair.Key.path : pair.Key.name;

            if (pair.Key != null &&
                String.Equals(curName, cutsceneName, StringComparison.OrdinalIgnoreCase)) {
                return pair.Key;
            }
        }

        return null;
    }

    public Cutscene Get(CutsceneStartType startType) {
        // Block and Feedback answer from their slots; other types search the registry for the
        // first entry whose stored type passes startType.Has.
        if (startType == CutsceneStartType.Block) {

            return _currBlockCutscene;
        }

        if (startType == CutsceneStartType.Feedback) {

            return _currFeedbackCutscene;
        }

        foreach (var pair in _cutscenes) {
            if (pair.Key != null && startType.Has(pair.Value)) {

                return pair.Key;
            }
        }

        return null;
    }

    private void OnCutsceneFinished (object sender, CutsceneEventArgs e) {
        var cutscene = (Cutscene)sender;
        // Unsubscribed first so this cutscene is not handled twice.
        cutscene.CutsceneFinished -= OnCutsceneFinished;

        var startType = _cutscenes[cutscene];
        if (startType == CutsceneStartType.Feedback) {
            _currFeedbackCutscene = null;
        }
        if (CutsceneStartType.Block.Has(startType)) {
            _currBlockCutscene = null;
            _camera.SetOrthographicSizeToDefault();
            // Leaves cutscene mode only if the status is still Cutscene; the beach, Halloween and
            // time-limited decor maps return to their own status, and anything else returns to
            // Normal.
            if (HopEnvController.Current.Status == HopEnvStatus.Cutscene) {
                if (HopEnvController.Current.LastStatus == HopEnvStatus.BeachPartyMap) {
					HopEnvController.Current.Status = HopEnvStatus.BeachPartyMap;
				} else if (HopEnvController.Current.LastStatus == HopEnvStatus.HalloweenMap) {
					HopEnvController.Current.Status = HopEnvStatus.HalloweenMap;
				} else if (HopEnvController.Current.LastStatus == HopEnvStatus.TimeLimitedDecorMap) {
					HopEnvController.Current.Status = HopEnvStatus.TimeLimitedDecorMap;
				} else {
					HopEnvController.Current.Status = HopEnvStatus.Normal;
				}
            }

            ContentUIBase<BlackBar>.Current.Hide();
        }

        if (cutscene.ClearCloseupCacheCharactorID && Closeup.Current != null) {

            Closeup.Current.ClearCacheCharactorIds();
        }

        // Removed before the finish event so listeners calling Has or Get no longer find it.
        _cutscenes.Remove(cutscene);
        EventManager.ExecuteEvent(CutsceneFinishEvent, cutscene, startType);
        GameObject.Destroy(cutscene.gameObject);
    }

    public void StopAllCutScene () {
        // Stops run over a snapshot, so OnCutsceneFinished removing entries during Stop cannot
        // disturb the iteration.
        var dumpList = new List<Cutscene>();
        foreach (var pair in _cutscenes) {
            if (pair.Key != null) {
                dumpList.Add(pair.Key);
            }
        }
        if (_currFeedbackCutscene != null) {
            dumpList.Add(_currFeedbackCutscene);
        }

        for (int i = 0; i < dumpList.Count; i++) {
            dumpList[i].Stop();
        }
    }
}
