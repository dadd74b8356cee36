/*
 * Wraps a callback as an action that takes no time. With Duration 0, the first step passes
 * progress 1, the callback runs, and the action is done in that same step.
 */
using System;
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Calls a function, at once.
    /// </summary>
    public class MTCallFunc : MTFiniteTimeAction
    {
        private readonly Action _func;

        public MTCallFunc(Action func) : base(0f)
        {
            _func = func;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new State(this, target);
        }

        private class State : MTFiniteTimeActionState
        {
            private readonly Action _func;
            private bool _called;

            public State(MTCallFunc action, GameObject target) : base(action, target)
            {
                _func = action._func;
            }

            public override void Update(float time)
            {
                // _called keeps the callback to a single run even if Update is given 1 again. A
                // null function is skipped, and the action still finishes.
                if (!_called && time >= 1f)
                {
                    _called = true;
                    if (_func != null)
                    {
                        _func();
                    }
                }
            }
        }
    }
}
