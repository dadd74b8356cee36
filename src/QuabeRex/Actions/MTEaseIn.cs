using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Runs an action slow at first and faster toward its end: progress is time to the power rate.
    /// </summary>
    public class MTEaseIn : MTFiniteTimeAction
    {
        private readonly MTFiniteTimeAction _action;
        private readonly float _rate;

        public MTEaseIn(MTFiniteTimeAction action, float rate) : base(action.Duration)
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

            public State(MTEaseIn action, GameObject target) : base(action, target)
            {
                _rate = action._rate;
                _inner = action._action.StartAction(target);
            }

            public override void Update(float time)
            {
                _inner.Update(Mathf.Pow(time, _rate));
            }

            public override void Stop()
            {
                _inner.Stop();
                base.Stop();
            }
        }
    }
}
