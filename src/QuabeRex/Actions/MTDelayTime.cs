/*
 * Waits by reusing the base finite-time state. Its empty Update leaves only Elapsed counting until
 * Duration has passed, and a negative duration becomes 0.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Does nothing for its duration.
    /// </summary>
    public class MTDelayTime : MTFiniteTimeAction
    {
        public MTDelayTime(float duration) : base(duration)
        {
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new MTFiniteTimeActionState(this, target);
        }
    }
}
