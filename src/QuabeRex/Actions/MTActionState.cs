using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// One run of an action on a target. MTActionManager steps it every frame until it is done or
    /// stopped.
    /// </summary>
    public class MTActionState
    {
        public MTActionState(MTAction action, GameObject target)
        {
            Action = action;
            Target = target;
            HasTarget = !ReferenceEquals(target, null);
        }

        public MTAction Action { get; private set; }

        public GameObject Target { get; private set; }

        // Whether the action was started on an object: once that object is destroyed the action
        // ends.
        internal bool HasTarget { get; private set; }

        public bool IsStopped { get; private set; }

        public virtual bool IsDone
        {
            get { return false; }
        }

        public virtual void Stop()
        {
            IsStopped = true;
        }

        /// <summary>
        /// Advances the action by dt seconds.
        /// </summary>
        protected internal virtual void Step(float dt)
        {
        }

        /// <summary>
        /// Sets the action to time, its progress from 0 (start) to 1 (end).
        /// </summary>
        public virtual void Update(float time)
        {
        }
    }
}
