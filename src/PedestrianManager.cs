using UnityEngine;

/// <summary>
/// Sends the map's pedestrians walking along its paths (startPoints[i] to endPoints[i]). An
/// infinite pedestrian walks its path to and fro for good, from the start; the others are sent one
/// at a time, every minInterval to maxInterval seconds, along a random path either way, and leave
/// the map at its end until they are sent again.
/// </summary>
public class PedestrianManager : MonoBehaviour
{
    public PedestrianObjectBase[] pedestrians;
    public Transform[] startPoints;
    public Transform[] endPoints;
    public float minInterval = 3f;
    public float maxInterval = 6f;

    private float _nextSendTime;
    private bool[] _backwards;

    private void Start()
    {
        _backwards = new bool[pedestrians.Length];
        for (int i = 0; i < pedestrians.Length; i++)
        {
            pedestrians[i].SetVisiable(false);
        }
    }

    private void Update()
    {
        bool canSend = Time.time >= _nextSendTime;
        for (int i = 0; i < pedestrians.Length; i++)
        {
            PedestrianObjectBase pedestrian = pedestrians[i];
            if (!pedestrian.IsIdle())
            {
                continue;
            }
            if (pedestrian.isInfinite)
            {
                // Back along the same path once it has arrived.
                int path = i % startPoints.Length;
                Send(pedestrian, path, _backwards[i]);
                _backwards[i] = !_backwards[i];
            }
            else if (pedestrian.gameObject.activeSelf)
            {
                pedestrian.SetVisiable(false);
            }
            else if (canSend)
            {
                Send(pedestrian, Random.Range(0, startPoints.Length), Random.Range(0, 2) == 1);
                canSend = false;
                _nextSendTime = Time.time + Random.Range(minInterval, maxInterval);
            }
        }
    }

    private void Send(PedestrianObjectBase pedestrian, int path, bool backwards)
    {
        Vector3 start = startPoints[path].position;
        Vector3 end = endPoints[path].position;
        pedestrian.Move(backwards ? end : start, backwards ? start : end);
    }
}
