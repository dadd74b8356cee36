using UnityEngine;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Fades the target and its children (UI graphics and sprites) from their alpha at the start to
    /// an alpha between 0 and 1.
    /// </summary>
    public class MTFadeTo : MTFiniteTimeAction
    {
        private readonly float _alpha;

        public MTFadeTo(float duration, float alpha) : base(duration)
        {
            _alpha = alpha;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new State(this, target);
        }

        private class State : MTFiniteTimeActionState
        {
            private readonly float _start;
            private readonly float _end;

            public State(MTFadeTo action, GameObject target) : base(action, target)
            {
                _end = action._alpha;
                if (target != null)
                {
                    _start = MTActionExtension.GetAlpha(target);
                }
            }

            public override void Update(float time)
            {
                if (Target != null)
                {
                    Target.SetAlpha(Mathf.LerpUnclamped(_start, _end, time));
                }
            }
        }
    }
}
