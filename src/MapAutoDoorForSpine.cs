/*
 * Spine version of the trigger door, with the same Player-collider counting in FixedUpdate driving
 * every SkeletonAnimation in doors. A change in count plays the transition animation on all doors.
 * The first door's Complete event then switches them to the matching still animation and
 * unsubscribes itself after any completion.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;
using QuabeRex;

public class MapAutoDoorForSpine : MonoBehaviour
{
    private int _lastCharactorsCount;

    private HashSet<Collider> _charactors = new HashSet<Collider>();
    private HashSet<Collider> _temp = new HashSet<Collider>();
    public SkeletonAnimation[] doors;
    public string closeAnimName = "still_1";
    public string openAnimName = "still_2";
    public string closeToOpenAnimName = "strike_3";
    public string openToCloseAnimName = "strike_2";

    void FixedUpdate()
    {
        if (Singleton<GameManager>.Instance.IsActiveMapScene() == false)
        {
            return;
        }
        int count = 0;
        _temp.Clear();
        foreach (Collider collider in _charactors)
        {
            if (collider != null && collider.gameObject != null && collider.gameObject.activeSelf)
            {
                count++;
            }
            else
            {
                _temp.Add(collider);
            }
        }
        foreach (Collider collider in _temp)
        {
            _charactors.Remove(collider);
        }
        if (_lastCharactorsCount != count)
        {
            _lastCharactorsCount = count;
            if (doors != null && doors.Length > 0)
            {
                // Only the first door's completion is observed, and its timing decides when all
                // doors switch to a still animation.
                doors[0].AnimationState.Complete += OnAnimComplete;
            }
            
            if (count == 0)
            {
                PlayAnim(openToCloseAnimName);
            }
            else
            {
                PlayAnim(closeToOpenAnimName);
            }
        }
    }

    public void OnAnimComplete(TrackEntry trackEntry)
    {
        // With the defaults, finishing strike_3 plays still_2 and finishing strike_2 plays
        // still_1; any other name only unsubscribes.
        if (trackEntry.animation.Name == closeToOpenAnimName)
        {
            PlayAnim(openAnimName);
        }
        else if (trackEntry.animation.Name == openToCloseAnimName)
        {
            PlayAnim(closeAnimName);
        }
        doors[0].AnimationState.Complete -= OnAnimComplete;
    }

    private void PlayAnim(string name)
    {
        if (doors != null && doors.Length > 0)
        {
            for (int i = 0; i < doors.Length; i++)
            {
                // Clearing the name to null first makes the next assignment start the animation
                // again, even if a door already shows that name.
                doors[i].AnimationName = null;
                doors[i].AnimationName = name;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag.CompareTo("Player") == 0 && !_charactors.Contains(other))
        {
            _charactors.Add(other);
        }
    }

    void OnTriggerExit(Collider other)
    {
        _charactors.Remove(other);
    }
}
