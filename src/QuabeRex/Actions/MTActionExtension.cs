using UnityEngine;
using UnityEngine.UI;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Running actions on GameObjects and components (on their GameObject), and the alpha that the
    /// fade actions change: the color alpha of every UI graphic and sprite in the object and its
    /// children.
    /// </summary>
    public static class MTActionExtension
    {
        public static MTActionState RunAction(this GameObject target, MTAction action)
        {
            return MTActionManager.Instance.AddAction(action, target);
        }

        /// <summary>
        /// Runs the actions one after another.
        /// </summary>
        public static MTActionState RunActions(this GameObject target, params MTFiniteTimeAction[] actions)
        {
            return MTActionManager.Instance.AddAction(MTSequence.Of(actions), target);
        }

        public static MTActionState RunAction(this Component target, MTAction action)
        {
            return target.gameObject.RunAction(action);
        }

        public static MTActionState RunActions(this Component target, params MTFiniteTimeAction[] actions)
        {
            return target.gameObject.RunActions(actions);
        }

        /// <summary>
        /// Runs the actions one after another, over and over.
        /// </summary>
        public static MTActionState RepeatForever(this GameObject target, params MTFiniteTimeAction[] actions)
        {
            return MTActionManager.Instance.AddAction(new MTRepeatForever(MTSequence.Of(actions)), target);
        }

        public static void StopAllActions(this GameObject target)
        {
            MTActionManager.Instance.StopActionsOfTarget(target);
        }

        public static void StopAllActions(this Component target)
        {
            target.gameObject.StopAllActions();
        }

        /// <summary>
        /// Whether an action is running on the object.
        /// </summary>
        public static bool IsRunning(this GameObject target)
        {
            return MTActionManager.Instance.IsRunning(target);
        }

        /// <summary>
        /// Sets the alpha (0 to 1) of the object's and its children's UI graphics and sprites.
        /// </summary>
        public static void SetAlpha(this GameObject target, float alpha)
        {
            foreach (Graphic graphic in target.GetComponentsInChildren<Graphic>(true))
            {
                Color color = graphic.color;
                color.a = alpha;
                graphic.color = color;
            }
            foreach (SpriteRenderer sprite in target.GetComponentsInChildren<SpriteRenderer>(true))
            {
                Color color = sprite.color;
                color.a = alpha;
                sprite.color = color;
            }
        }

        public static void setOpacity(this GameObject target, float opacity)
        {
            target.SetAlpha(opacity);
        }

        /// <summary>
        /// Sets the alpha (0 to 1) of a text.
        /// </summary>
        public static void setTextOpacity(this Text text, float opacity)
        {
            Color color = text.color;
            color.a = opacity;
            text.color = color;
        }

        /// <summary>
        /// The alpha of the first UI graphic or sprite in the object or its children; 1 if it has none.
        /// </summary>
        internal static float GetAlpha(GameObject target)
        {
            Graphic graphic = target.GetComponentInChildren<Graphic>(true);
            if (graphic != null)
            {
                return graphic.color.a;
            }
            SpriteRenderer sprite = target.GetComponentInChildren<SpriteRenderer>(true);
            if (sprite != null)
            {
                return sprite.color.a;
            }
            return 1f;
        }
    }
}
