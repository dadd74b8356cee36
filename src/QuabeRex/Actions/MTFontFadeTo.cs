/*
 * Fades every Text under the target, inactive ones included, from the alpha of the first Text
 * found at the start to the given alpha. The start value stays 1 when there is no target or no
 * Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Fades the texts (Text) of the target and its children from their alpha at the start to an
    /// alpha between 0 and 1.
    /// </summary>
    public class MTFontFadeTo : MTFiniteTimeAction
    {
        private readonly float _alpha;

        public MTFontFadeTo(float duration, float alpha) : base(duration)
        {
            _alpha = alpha;
        }

        protected internal override MTActionState StartAction(GameObject target)
        {
            return new State(this, target);
        }

        private class State : MTFiniteTimeActionState
        {
            private readonly float _start = 1f;
            private readonly float _end;

            public State(MTFontFadeTo action, GameObject target) : base(action, target)
            {
                _end = action._alpha;
                if (target != null)
                {
                    // Only the first Text sets the start value, so Texts with a different alpha
                    // jump to the shared value on the first step.
                    Text text = target.GetComponentInChildren<Text>(true);
                    if (text != null)
                    {
                        _start = text.color.a;
                    }
                }
            }

            public override void Update(float time)
            {
                if (Target == null)
                {
                    return;
                }
                // For example, start 1, end 0 and time 0.25 give 0.75. The Texts are looked up
                // again on each call, so Texts added partway through the fade are faded too.
                float alpha = Mathf.LerpUnclamped(_start, _end, time);
                foreach (Text text in Target.GetComponentsInChildren<Text>(true))
                {
                    Color color = text.color;
                    color.a = alpha;
                    text.color = color;
                }
            }
        }
    }
}
