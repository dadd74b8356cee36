using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Runs an action slow at its start and end and fast in the middle: each half follows time to the
    /// power rate, mirrored in the second half.
    /// </summary>
    public class MTEaseInOut : MTFiniteTimeAction
    {
        private readonly MTFiniteTimeAction _action;
        private readonly float _rate;

        public MTEaseInOut(MTFiniteTimeAction action, float rate) : base(action.Duration)
        {
            _action = action;
            _rate = rate;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new State(this, target);
        }

        private class State : MTFiniteTimeActionState
        {
            private readonly float _rate;
            private readonly MTActionState _inner;

            public State(MTEaseInOut action, GameObject target) : base(action, target)
            {
                _rate = action._rate;
                _inner = action._action.StartAction(target);
            }

            public override void Update(float time)
            {
                float doubled = time * 2f;
                if (doubled < 1f)
                {
                    _inner.Update(0.5f * Mathf.Pow(doubled, _rate));
                }
                else
                {
                    _inner.Update(1f - 0.5f * Mathf.Pow(2f - doubled, _rate));
                }
            }

            public override void Stop()
            {
                _inner.Stop();
                base.Stop();
            }
        }
    }
}
