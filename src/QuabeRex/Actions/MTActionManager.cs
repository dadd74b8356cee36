using System.Collections.Generic;
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Runs the actions: every frame each running action advances by Time.deltaTime, in the order the
    /// actions were started. An action ends when it is done, stopped, or its target is destroyed;
    /// the actions of a paused target wait.
    /// </summary>
    public class MTActionManager : Singleton<MTActionManager>
    {
        private readonly List<MTActionState> _states = new List<MTActionState>();
        private readonly HashSet<GameObject> _pausedTargets = new HashSet<GameObject>();

        /// <summary>
        /// Runs the actions one after another without a target (delays and calls).
        /// </summary>
        public static MTActionState RunActions(params MTFiniteTimeAction[] actions)
        {
            return Instance.AddAction(MTSequence.Of(actions), null);
        }

        public static void StopAction(MTActionState state)
        {
            if (state != null)
            {
                state.Stop();
            }
        }

        internal MTActionState AddAction(MTAction action, GameObject target)
        {
            MTActionState state = action.StartAction(target);
            _states.Add(state);
            return state;
        }

        internal void StopActionsOfTarget(GameObject target)
        {
            foreach (MTActionState state in _states)
            {
                if (state.Target == target)
                {
                    state.Stop();
                }
            }
        }

        internal bool IsRunning(GameObject target)
        {
            foreach (MTActionState state in _states)
            {
                if (!state.IsStopped && state.Target == target)
                {
                    return true;
                }
            }
            return false;
        }

        public void PauseTarget(GameObject target)
        {
            _pausedTargets.Add(target);
        }

        public void ResumeTarget(GameObject target)
        {
            _pausedTargets.Remove(target);
        }

        public void RemoveAllActions()
        {
            foreach (MTActionState state in _states)
            {
                state.Stop();
            }
            _states.Clear();
            _pausedTargets.Clear();
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            // Actions started while stepping begin with the next frame.
            MTActionState[] states = _states.ToArray();
            foreach (MTActionState state in states)
            {
                if (state.IsStopped)
                {
                    continue;
                }
                if (state.HasTarget && state.Target == null)
                {
                    state.Stop();
                    continue;
                }
                if (state.HasTarget && _pausedTargets.Contains(state.Target))
                {
                    continue;
                }
                state.Step(dt);
                if (state.IsDone)
                {
                    state.Stop();
                }
            }
            _states.RemoveAll(state => state.IsStopped);
            _pausedTargets.RemoveWhere(target => target == null);
        }
    }
}
