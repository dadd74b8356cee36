using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Runs an action slow at its start and end and fast in the middle: each half follows time to the
    /// power rate, mirrored in the second half.
    /// </summary>
    public class MTEaseInOut : MTEaseIn
    {
        public MTEaseInOut(MTFiniteTimeAction action, float rate) : base(action, rate)
        {
        }

        protected override float Ease(float time)
        {
            float doubled = time * 2f;
            if (doubled < 1f)
            {
                return 0.5f * Mathf.Pow(doubled, _rate);
            }
            return 1f - 0.5f * Mathf.Pow(2f - doubled, _rate);
        }
    }
}
