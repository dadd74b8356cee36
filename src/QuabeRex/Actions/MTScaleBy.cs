/*
 * Scales the target's localScale from the scale read when the state is created to that scale times
 * a single factor, which is applied to all three axes.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Scales the target (localScale) by a factor of the scale it has when the action starts.
    /// </summary>
    public class MTScaleBy : MTFiniteTimeAction
    {
        private readonly float _factor;

        public MTScaleBy(float duration, float factor) : base(duration)
        {
            _factor = factor;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new State(this, target);
        }

        private class State : MTFiniteTimeActionState
        {
            private readonly Vector3 _start;
            private readonly Vector3 _end;

            public State(MTScaleBy action, GameObject target) : base(action, target)
            {
                if (target != null)
                {
                    _start = target.transform.localScale;
                    // For example, start (2,2,1) and factor 1.5 give the end (3,3,1.5), and time
                    // 0.5 gives (2.5,2.5,1.25). Each new state reads the current scale, so
                    // repeated runs multiply again.
                    _end = _start * action._factor;
                }
            }

            public override void Update(float time)
            {
                if (Target != null)
                {
                    Target.transform.localScale = Vector3.LerpUnclamped(_start, _end, time);
                }
            }
        }
    }
}
