/*
 * Turns the target's localEulerAngles from the angles read when the state is created to fixed
 * angles. Each axis is interpolated on its own with LerpAngle.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Turns the target (localEulerAngles) to the given angles, each axis the short way round.
    /// </summary>
    public class MTRotateTo : MTFiniteTimeAction
    {
        private readonly Vector3 _angles;

        public MTRotateTo(float duration, Vector3 angles) : base(duration)
        {
            _angles = angles;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new State(this, target);
        }

        private class State : MTFiniteTimeActionState
        {
            private readonly Vector3 _end;
            private readonly Vector3 _start;

            public State(MTRotateTo action, GameObject target) : base(action, target)
            {
                _end = action._angles;
                if (target != null)
                {
                    _start = target.transform.localEulerAngles;
                }
            }

            public override void Update(float time)
            {
                if (Target != null)
                {
                    // LerpAngle takes the shorter way round. For example, going from 350 to 10
                    // degrees passes through 0 and covers 20 degrees, so time 0.5 gives 360, which
                    // is the same as 0.
                    Target.transform.localEulerAngles = new Vector3(
                        Mathf.LerpAngle(_start.x, _end.x, time),
                        Mathf.LerpAngle(_start.y, _end.y, time),
                        Mathf.LerpAngle(_start.z, _end.z, time));
                }
            }
        }
    }
}
