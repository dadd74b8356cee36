using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Runs an action slow at first and faster toward its end: progress is time to the power rate.
    /// </summary>
    public class MTEaseIn : MTFiniteTimeAction
    {
        private readonly MTFiniteTimeAction _action;
        protected readonly float _rate;

        public MTEaseIn(MTFiniteTimeAction action, float rate) : base(action.Duration)
        {
            _action = action;
            _rate = rate;
        }

        /// <summary>
        /// The inner action's progress at the given share of the time.
        /// </summary>
        protected virtual float Ease(float time)
        {
            return Mathf.Pow(time, _rate);
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new State(this, target);
        }

        private class State : MTFiniteTimeActionState
        {
            private readonly MTEaseIn _ease;
            private readonly MTActionState _inner;

            public State(MTEaseIn action, GameObject target) : base(action, target)
            {
                _ease = action;
                _inner = action._action.StartAction(target);
            }

            public override void Update(float time)
            {
                _inner.Update(_ease.Ease(time));
            }

            public override void Stop()
            {
                _inner.Stop();
                base.Stop();
            }
        }
    }
}
