/*
 * Moves the target's localPosition by a fixed offset from the position read when the state is
 * created. The offset is spread evenly over the progress.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Moves the target by an offset in its parent's space (localPosition).
    /// </summary>
    public class MTMoveBy : MTFiniteTimeAction
    {
        private readonly Vector3 _delta;

        public MTMoveBy(float duration, Vector3 delta) : base(duration)
        {
            _delta = delta;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new State(this, target);
        }

        private class State : MTFiniteTimeActionState
        {
            private readonly Vector3 _delta;
            private readonly Vector3 _start;

            public State(MTMoveBy action, GameObject target) : base(action, target)
            {
                _delta = action._delta;
                if (target != null)
                {
                    _start = target.transform.localPosition;
                }
            }

            public override void Update(float time)
            {
                if (Target != null)
                {
                    // For example, start (1,0,0), offset (0,2,0) and time 0.5 give (1,1,0). Each
                    // new state reads the current position, so repeated runs add up instead of
                    // coming back to one spot.
                    Target.transform.localPosition = _start + _delta * time;
                }
            }
        }
    }
}
