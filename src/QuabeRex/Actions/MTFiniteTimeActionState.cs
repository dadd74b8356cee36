using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// The state of an MTFiniteTimeAction: each step adds the frame's time to Elapsed and calls
    /// Update with Elapsed / Duration (1 for an instant action), until Duration has passed.
    /// </summary>
    public class MTFiniteTimeActionState : MTActionState
    {
        public MTFiniteTimeActionState(MTFiniteTimeAction action, GameObject target) : base(action, target)
        {
            Duration = action.Duration;
        }

        public float Duration { get; private set; }

        public float Elapsed { get; private set; }

        public override bool IsDone
        {
            get { return Elapsed >= Duration; }
        }

        protected internal override void Step(float dt)
        {
            Elapsed += dt;
            Update(Duration > 0f ? Mathf.Clamp01(Elapsed / Duration) : 1f);
        }
    }
}
