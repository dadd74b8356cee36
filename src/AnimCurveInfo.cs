using System;
using UnityEngine;

/// <summary>
/// One flight of an object along a curve template: how far it moves (local units), how its scale
/// changes, how long it takes (0 uses the curve's own length) and what runs when it lands.
/// </summary>
public class AnimCurveInfo
{
    public GameObject target;
    public float distanceX;
    public float distanceY;
    public float scaleX;
    public float scaleY;
    public float duration;
    /// <summary>
    /// Scale the object takes before it starts; zero keeps its current scale.
    /// </summary>
    public Vector3 startScale = Vector3.zero;
    public Action endCallBack;

    public AnimCurveInfo(GameObject target, float distanceX, float distanceY, float scaleX = 1f, float scaleY = 1f, float duration = 0f)
    {
        this.target = target;
        this.distanceX = distanceX;
        this.distanceY = distanceY;
        this.scaleX = scaleX;
        this.scaleY = scaleY;
        this.duration = duration;
    }
}
