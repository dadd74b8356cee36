using System;

namespace QuabeRex.Actions
{
    /// <summary>
    /// An action that lasts Duration seconds.
    /// </summary>
    public abstract class MTFiniteTimeAction : MTAction
    {
        protected MTFiniteTimeAction(float duration)
        {
            Duration = Math.Max(0f, duration);
        }

        public float Duration { get; protected set; }

        /// <summary>
        /// The action that undoes this one; actions that have one override this.
        /// </summary>
        public virtual MTFiniteTimeAction Reverse()
        {
            throw new NotSupportedException(GetType().Name + " has no reverse action");
        }
    }
}
