/*
 * Runs finite-time actions side by side on one target, lasting as long as the longest. Unlike the
 * sequence, the State starts every child as it is built, so all of them read the target at the
 * same moment. Each Update maps the shared elapsed seconds onto each child's own normalized time.
 * A child that reaches its end gets Update(1f) and its slot is set to null, so it is never updated
 * or stopped again.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Runs its actions side by side; it lasts as long as the longest.
    /// </summary>
    public class MTSpawn : MTFiniteTimeAction
    {
        private readonly MTFiniteTimeAction[] _actions;

        public MTSpawn(params MTFiniteTimeAction[] actions) : base(LongestDuration(actions))
        {
            _actions = actions;
        }

        private static float LongestDuration(MTFiniteTimeAction[] actions)
        {
            // An empty array gives duration 0.
            float duration = 0f;
            foreach (MTFiniteTimeAction action in actions)
            {
                duration = Mathf.Max(duration, action.Duration);
            }
            return duration;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new State(this, target);
        }

        private class State : MTFiniteTimeActionState
        {
            private readonly MTFiniteTimeAction[] _actions;
            private readonly MTActionState[] _states;

            public State(MTSpawn action, GameObject target) : base(action, target)
            {
                _actions = action._actions;
                _states = new MTActionState[_actions.Length];
                for (int index = 0; index < _actions.Length; index++)
                {
                    _states[index] = _actions[index].StartAction(target);
                }
            }

            public override void Update(float time)
            {
                // Elapsed seconds shared by all children; with children of 1s and 4s (Duration 4),
                // time 0.5 gives now 2.
                float now = time * Duration;
                for (int index = 0; index < _states.Length; index++)
                {
                    MTActionState state = _states[index];
                    if (state == null)
                    {
                        continue;
                    }
                    float duration = _actions[index].Duration;
                    // Continuing the example, the 1s child fails this test, gets Update(1f) and is
                    // dropped, while the 4s child gets 2 / 4 = 0.5. At time 1 every remaining
                    // child is finished even if now rounds below its duration, and a zero-duration
                    // child never reaches the division.
                    if (time < 1f && now < duration)
                    {
                        state.Update(now / duration);
                    }
                    else
                    {
                        state.Update(1f);
                        _states[index] = null;
                    }
                }
            }

            public override void Stop()
            {
                // Slots of finished children are null, so only children still running are stopped.
                foreach (MTActionState state in _states)
                {
                    if (state != null)
                    {
                        state.Stop();
                    }
                }
                base.Stop();
            }
        }
    }
}
