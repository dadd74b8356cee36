/*
 * Animates a target's localScale from whatever it is when the action starts toward a fixed end
 * scale. StartAction builds a fresh State per run, which captures the start scale and, on each
 * Update, places the scale by the normalized time it is given.
 */
using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Scales the target (localScale) to a scale.
    /// </summary>
    public class MTScaleTo : MTFiniteTimeAction
    {
        private readonly Vector3 _scale;

        public MTScaleTo(float duration, Vector3 scale) : base(duration)
        {
            _scale = scale;
        }

        /// <summary>
        /// A single number scales uniformly, so 2 becomes (2, 2, 2).
        /// </summary>
        public MTScaleTo(float duration, float scale) : this(duration, new Vector3(scale, scale, scale))
        {
        }

        public MTScaleTo(float duration, float scaleX, float scaleY, float scaleZ) : this(duration, new Vector3(scaleX, scaleY, scaleZ))
        {
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new State(this, target);
        }

        private class State : MTFiniteTimeActionState
        {
            private readonly Vector3 _end;
            private readonly Vector3 _start;

            public State(MTScaleTo action, GameObject target) : base(action, target)
            {
                _end = action._scale;
                if (target != null)
                {
                    // The start is read when the action starts, not when it is built, so one
                    // MTScaleTo can run on several targets, each from its own scale; with a null
                    // target _start stays Vector3.zero.
                    _start = target.transform.localScale;
                }
            }

            public override void Update(float time)
            {
                if (Target != null)
                {
                    // Unclamped, so a time outside 0..1 overshoots: from (1,1,1) to (3,3,3), time
                    // 0.5 gives (2,2,2) and time 1.2 gives (3.4,3.4,3.4).
                    Target.transform.localScale = Vector3.LerpUnclamped(_start, _end, time);
                }
            }
        }
    }
}
