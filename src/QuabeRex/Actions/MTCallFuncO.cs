/*
 * Works like a plain callback action but passes one stored object to the function, and that object
 * may be null. Because the action takes no time, it fires on its first step, when progress is 1.
 */
using System;
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Calls a function with the object given with it, at once.
    /// </summary>
    public class MTCallFuncO : MTFiniteTimeAction
    {
        private readonly Action<object> _func;
        private readonly object _object;

        public MTCallFuncO(Action<object> func, object obj) : base(0f)
        {
            _func = func;
            _object = obj;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new State(this, target);
        }

        private class State : MTFiniteTimeActionState
        {
            /// <summary>
            /// The state reads the function and the object through the action when it makes the
            /// call. Both are readonly, so they are the values given to the constructor.
            /// </summary>
            private readonly MTCallFuncO _action;
            private bool _called;

            public State(MTCallFuncO action, GameObject target) : base(action, target)
            {
                _action = action;
            }

            public override void Update(float time)
            {
                if (!_called && time >= 1f)
                {
                    _called = true;
                    if (_action._func != null)
                    {
                        _action._func(_action._object);
                    }
                }
            }
        }
    }
}
