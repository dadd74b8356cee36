using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Swings the target round a center (in its parent's space, localPosition) at the distance it has
    /// from the center when the action starts: from startAngle (degrees, counter-clockwise from +x)
    /// through deltaAngle (negative is clockwise). Its angular speed goes evenly from startSpeed to
    /// endSpeed (relative to each other), and the target turns about z with its swing.
    /// </summary>
    public class MTRotateMoveRoundTo : MTFiniteTimeAction
    {
        private readonly float _startSpeed;
        private readonly float _endSpeed;
        private readonly Vector3 _center;
        private readonly float _startAngle;
        private readonly float _deltaAngle;

        public MTRotateMoveRoundTo(float duration, float startSpeed, float endSpeed, Vector3 center, float startAngle, float deltaAngle) : base(duration)
        {
            _startSpeed = startSpeed;
            _endSpeed = endSpeed;
            _center = center;
            _startAngle = startAngle;
            _deltaAngle = deltaAngle;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new State(this, target);
        }

        private class State : MTFiniteTimeActionState
        {
            private readonly MTRotateMoveRoundTo _action;
            private readonly float _radius;
            private readonly float _startZ;
            private readonly Vector3 _startEuler;

            public State(MTRotateMoveRoundTo action, GameObject target) : base(action, target)
            {
                _action = action;
                if (target != null)
                {
                    Vector3 offset = target.transform.localPosition - action._center;
                    _radius = new Vector2(offset.x, offset.y).magnitude;
                    _startZ = target.transform.localPosition.z;
                    _startEuler = target.transform.localEulerAngles;
                }
            }

            public override void Update(float time)
            {
                if (Target == null)
                {
                    return;
                }
                // The share of the swing done by time: the integral of a speed rising linearly from
                // startSpeed to endSpeed, over the whole integral.
                float a = _action._startSpeed;
                float b = _action._endSpeed;
                float total = (a + b) * 0.5f;
                float done = total != 0f ? (a * time + (b - a) * time * time * 0.5f) / total : time;
                float turned = _action._deltaAngle * done;
                float angle = (_action._startAngle + turned) * Mathf.Deg2Rad;
                Target.transform.localPosition = new Vector3(
                    _action._center.x + _radius * Mathf.Cos(angle),
                    _action._center.y + _radius * Mathf.Sin(angle),
                    _startZ);
                Target.transform.localEulerAngles = new Vector3(_startEuler.x, _startEuler.y, _startEuler.z + turned);
            }
        }
    }
}
