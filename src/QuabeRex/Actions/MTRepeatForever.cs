using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Runs an action again and again until it is stopped; each round starts the action anew on the
    /// target as the round before left it.
    /// </summary>
    public class MTRepeatForever : MTAction
    {
        private readonly MTFiniteTimeAction _action;

        public MTRepeatForever(MTFiniteTimeAction action)
        {
            _action = action;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new State(this, target);
        }

        private class State : MTActionState
        {
            private readonly MTFiniteTimeAction _action;
            private MTActionState _current;
            private float _elapsed;

            public State(MTRepeatForever action, GameObject target) : base(action, target)
            {
                _action = action._action;
                _current = _action.StartAction(target);
            }

            protected internal override void Step(float dt)
            {
                float duration = _action.Duration;
                _elapsed += dt;
                // A round that takes no time is run once a frame.
                if (duration <= 0f)
                {
                    _current.Update(1f);
                    _current = _action.StartAction(Target);
                    _elapsed = 0f;
                    return;
                }
                while (_elapsed >= duration)
                {
                    _current.Update(1f);
                    _elapsed -= duration;
                    _current = _action.StartAction(Target);
                }
                _current.Update(_elapsed / duration);
            }

            public override void Stop()
            {
                _current.Stop();
                base.Stop();
            }
        }
    }
}
