/*
 * Chains finite-time actions into one action whose duration is the sum of theirs. The State turns
 * the overall normalized time into elapsed seconds and walks an index through the children. It
 * starts each child's state only when it is reached, drives it with its own normalized time, and
 * on passing its end gives it Update(1f) and moves on, so one large time step can finish several
 * children in a single Update. Stop is passed on to the child that is running, if any.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Runs its actions one after another; each starts when the one before it ends.
    /// </summary>
    public class MTSequence : MTFiniteTimeAction
    {
        private readonly MTFiniteTimeAction[] _actions;

        public MTSequence(params MTFiniteTimeAction[] actions) : base(TotalDuration(actions))
        {
            _actions = actions;
        }

        // One action runs as it is, more as a sequence.
        internal static MTFiniteTimeAction Of(MTFiniteTimeAction[] actions)
        {
            // An empty array is not unwrapped; it becomes a sequence of duration 0.
            return actions.Length == 1 ? actions[0] : new MTSequence(actions);
        }

        private static float TotalDuration(MTFiniteTimeAction[] actions)
        {
            float duration = 0f;
            foreach (MTFiniteTimeAction action in actions)
            {
                duration += action.Duration;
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
            private int _index;
            private float _currentStart;
            private MTActionState _current;

            public State(MTSequence action, GameObject target) : base(action, target)
            {
                _actions = action._actions;
            }

            public override void Update(float time)
            {
                // Elapsed seconds; with children of 1s and 2s (Duration 3), time 0.5 gives now
                // 1.5.
                float now = time * Duration;
                while (_index < _actions.Length)
                {
                    MTFiniteTimeAction action = _actions[_index];
                    if (_current == null)
                    {
                        // Started only now, so it takes up the target as the actions before left it.
                        _current = action.StartAction(Target);
                    }
                    float end = _currentStart + action.Duration;
                    // With now 1.5 the first child (end 1) fails this test, gets Update(1f) and
                    // sets _currentStart to 1; the second (end 3) passes and gets (1.5 - 1) / 2 =
                    // 0.25. The time < 1f test makes time 1 finish every remaining child even if
                    // now rounds just below the last end; a zero-duration child has end equal to
                    // _currentStart, so once now has reached that point it skips the division and
                    // goes straight to Update(1f).
                    if (time < 1f && now < end)
                    {
                        _current.Update((now - _currentStart) / action.Duration);
                        return;
                    }
                    _current.Update(1f);
                    // Progress lives in _index and _currentStart and only moves forward, so a
                    // later Update with a smaller time never restarts finished children.
                    _current = null;
                    _currentStart = end;
                    _index++;
                }
            }

            public override void Stop()
            {
                // Finished children were already completed with Update(1f) and later ones were
                // never started, so only the running one needs stopping.
                if (_current != null)
                {
                    _current.Stop();
                }
                base.Stop();
            }
        }
    }
}
