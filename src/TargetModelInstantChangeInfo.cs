using UnityEngine;

/// <summary>
/// Tells the goal bar at once that a target's count changed; flySource is where the collected item
/// left the board, in world space.
/// </summary>
public class TargetModelInstantChangeInfo
{
    public TargetModel targetModel;
    public Vector3 flySource;

    public TargetModelInstantChangeInfo(TargetModel targetModel, Vector3 flySource)
    {
        this.targetModel = targetModel;
        this.flySource = flySource;
    }
}
