using UnityEngine;

/// <summary>
/// View of a chain obstacle holding the element of its cell.
/// </summary>
public class ChainView : Obstacle
{
    /// <summary>
    /// Shakes the chain links at pos; with all the whole chain view moves.
    /// </summary>
    public void BlowShake(AnimationCurve curve, Vector2 dir, GridPosition pos, bool all)
    {
        BlowShake(curve, dir);
    }
}
