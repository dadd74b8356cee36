/*
 * Sets the target's world position in one step. With Duration 0, the first step passes progress 1,
 * and the action is then done.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Puts the target at a world position, at once.
    /// </summary>
    public class MTPlace : MTFiniteTimeAction
    {
        private readonly Vector3 _position;

        public MTPlace(Vector3 position) : base(0f)
        {
            _position = position;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new State(this, target);
        }

        private class State : MTFiniteTimeActionState
        {
            private readonly Vector3 _position;

            public State(MTPlace action, GameObject target) : base(action, target)
            {
                _position = action._position;
            }

            public override void Update(float time)
            {
                // There is no guard flag here, so each Update given 1 writes the same position
                // again. A destroyed or missing target is skipped.
                if (time >= 1f && Target != null)
                {
                    Target.transform.position = _position;
                }
            }
        }
    }
}
