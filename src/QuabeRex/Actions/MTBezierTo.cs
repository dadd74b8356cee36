/*
 * Moves a target's localPosition along a cubic Bezier curve. The curve starts at the position read
 * when the state is created, so each run begins from wherever the target stands at that moment.
 * The state copies the config and works out the curve at the progress that the finite-time
 * stepping passes to Update.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Moves the target (localPosition) along a cubic Bezier curve from where it is to the config's
    /// end position, pulled toward its two control points.
    /// </summary>
    public class MTBezierTo : MTFiniteTimeAction
    {
        private readonly MTBezierConfig _config;

        public MTBezierTo(float duration, MTBezierConfig config) : base(duration)
        {
            _config = config;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new State(this, target);
        }

        private class State : MTFiniteTimeActionState
        {
            private readonly MTBezierConfig _config;
            private readonly Vector3 _start;

            public State(MTBezierTo action, GameObject target) : base(action, target)
            {
                _config = action._config;
                if (target != null)
                {
                    _start = target.transform.localPosition;
                }
            }

            public override void Update(float time)
            {
                if (Target == null)
                {
                    return;
                }
                // u is the share of the path still to go. At time 0.5 the four weights are 0.125,
                // 0.375, 0.375 and 0.125. At times 0 and 1 the curve passes exactly through the
                // start and the end position.
                float u = 1f - time;
                Target.transform.localPosition = u * u * u * _start
                    + 3f * u * u * time * _config.ControlPoint1
                    + 3f * u * time * time * _config.ControlPoint2
                    + time * time * time * _config.EndPosition;
            }
        }
    }
}
