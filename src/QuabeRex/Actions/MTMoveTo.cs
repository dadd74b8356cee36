/*
 * Moves the target in a straight line to a fixed position. The flag picks world position or
 * localPosition, and that one space is used both to read the start and to write each frame, so
 * both ends of the line are in the same space.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Moves the target in a straight line to a position: a world position, or with isWorld false a
    /// position in its parent's space (localPosition).
    /// </summary>
    public class MTMoveTo : MTFiniteTimeAction
    {
        private readonly Vector3 _position;
        private readonly bool _isWorld;

        public MTMoveTo(float duration, Vector3 position, bool isWorld = true) : base(duration)
        {
            _position = position;
            _isWorld = isWorld;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new State(this, target);
        }

        private class State : MTFiniteTimeActionState
        {
            private readonly MTMoveTo _action;
            private readonly Vector3 _start;

            public State(MTMoveTo action, GameObject target) : base(action, target)
            {
                _action = action;
                if (target != null)
                {
                    // With no target the start stays zero, but Update then returns at once, so the
                    // start is never used.
                    _start = action._isWorld ? target.transform.position : target.transform.localPosition;
                }
            }

            public override void Update(float time)
            {
                if (Target == null)
                {
                    return;
                }
                // The interpolation is unclamped, so a progress outside 0 to 1 carries past the
                // ends. For example, start (0,0,0), end (4,0,0) and time 0.25 give (1,0,0).
                Vector3 position = Vector3.LerpUnclamped(_start, _action._position, time);
                if (_action._isWorld)
                {
                    Target.transform.position = position;
                }
                else
                {
                    Target.transform.localPosition = position;
                }
            }
        }
    }
}
