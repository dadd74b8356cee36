/*
 * Opens an Animator-driven door while at least one active collider tagged Player is inside its
 * trigger, and closes it when none remain. Trigger callbacks maintain the collider set. In an
 * active map scene, FixedUpdate drops destroyed or inactive entries, counts the rest, and acts
 * only when the count differs from the last tick. The open and close helpers check the layer-0
 * state, so a door that is already opening or open is not restarted.
 */
using QuabeRex;
using System.Collections.Generic;
using UnityEngine;

public class MapAutoDoor : MonoBehaviour
{
    private int _lastCharactorsCount;

    private HashSet<Collider> _charactors = new HashSet<Collider>();
    private HashSet<Collider> _temp = new HashSet<Collider>();

    public Animator Animator { get; private set; }

    public bool IsAnims(params string[] animNames)
    {
        AnimatorStateInfo info = Animator.GetCurrentAnimatorStateInfo(0);
        for (int i = 0; i < animNames.Length; i++)
        {
            if (info.IsName(animNames[i]))
            {
                return true;
            }
        }
        return false;
    }

    void Awake()
    {
        Animator = gameObject.GetComponent<Animator>();
    }

    void FixedUpdate()
    {
        if (Singleton<GameManager>.Instance.IsActiveMapScene() == false)
        {
            return;
        }
        int count = 0;
        _temp.Clear();
        // Stale entries are gathered in _temp and removed afterwards because a HashSet cannot
        // change while it is enumerated; the null test also catches destroyed colliders.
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
            if (count == 0)
            {
                CloseDoor();
            }
            else
            {
                OpenDoor();
            }
        }
    }

    void OnDisable()
    {
        // -1 differs from any real count, so the first FixedUpdate after re-enabling always
        // reapplies the door state.
        _lastCharactorsCount = -1;
    }

    void OpenDoor()
    {
        if (this.IsAnims("Door_Close", "Door_Closeing"))
        {
            this.Animator.Play("Door_Opening");
        }
    }

    void CloseDoor()
    {
        if (this.IsAnims("Door_Open", "Door_Opening"))
        {
            this.Animator.Play("Door_Closeing");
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
