/*
 * Destroys the target once progress reaches 1. Once the target reads as null, the manager stops
 * every other action still running on it in a later update.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Destroys the target when its duration has passed.
    /// </summary>
    public class MTDestroy : MTFiniteTimeAction
    {
        public MTDestroy(float duration) : base(duration)
        {
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new State(this, target);
        }

        private class State : MTFiniteTimeActionState
        {
            private bool _destroyed;

            public State(MTDestroy action, GameObject target) : base(action, target)
            {
            }

            public override void Update(float time)
            {
                // _destroyed keeps Destroy to one call if Update is given 1 again. A target that
                // is already gone is skipped.
                if (!_destroyed && time >= 1f)
                {
                    _destroyed = true;
                    if (Target != null)
                    {
                        Object.Destroy(Target);
                    }
                }
            }
        }
    }
}
