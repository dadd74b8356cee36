// Stand-in for Unity's engine: UnityEngine.UI layout (layout groups, LayoutUtility,
// LayoutRebuilder, CanvasScaler, GraphicRaycaster). Sizes are worked out as Unity's layout does
// for what the scripts ask (preferred and minimum sizes); a rebuild runs the layout controllers.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController { }

    public interface ILayoutSelfController : ILayoutController { }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }

        // The active children that take part in the layout.
        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                foreach (Transform t in transform)
                {
                    RectTransform rt = t as RectTransform;
                    if (rt != null && rt.gameObject.activeInHierarchy) list.Add(rt);
                }
                return list;
            }
        }

        public virtual float minWidth { get { return Size(0, false); } }
        public virtual float preferredWidth { get { return Size(0, true); } }
        public virtual float minHeight { get { return Size(1, false); } }
        public virtual float preferredHeight { get { return Size(1, true); } }
        public virtual int layoutPriority { get { return 0; } }

        protected abstract float Size(int axis, bool preferred);

        /// <summary>
        /// Empty in this stub, so a rebuild moves and sizes no child. Unity's groups place and size
        /// their children here.
        /// </summary>
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        protected abstract bool IsVertical { get; }

        // Along the group's axis the children's sizes add up with spacing; across it the largest counts.
        protected override float Size(int axis, bool preferred)
        {
            bool along = (axis == 1) == IsVertical;
            bool controls = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            float total = 0f;
            List<RectTransform> children = rectChildren;
            foreach (RectTransform child in children)
            {
                float size = controls ? (preferred ? LayoutUtility.GetPreferredSize(child, axis) : LayoutUtility.GetMinSize(child, axis)) : child.rect.size[axis];
                total = along ? total + size : Math.Max(total, size);
            }
            if (along && children.Count > 1) total += m_Spacing * (children.Count - 1);
            return total + (axis == 0 ? m_Padding.horizontal : m_Padding.vertical);
        }
    }

    // The concrete groups a prefab holds (the scripts ask for a LayoutGroup).
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override bool IsVertical { get { return false; } }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override bool IsVertical { get { return true; } }
    }

    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetLayoutProperty(rect, e => e.minWidth, 0f) : GetLayoutProperty(rect, e => e.minHeight, 0f);
        }

        // The larger of the minimum and the preferred size, as Unity gives it.
        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            float min = GetMinSize(rect, axis);
            float preferred = axis == 0 ? GetLayoutProperty(rect, e => e.preferredWidth, 0f) : GetLayoutProperty(rect, e => e.preferredHeight, 0f);
            return Math.Max(min, preferred);
        }

        // Among the enabled layout elements on the object, the highest priority's largest value that is not negative.
        public static float GetLayoutProperty(RectTransform rect, Func<ILayoutElement, float> property, float defaultValue)
        {
            if (rect == null) return 0f;
            float result = defaultValue;
            int priority = int.MinValue;
            foreach (ILayoutElement e in rect.GetComponents<ILayoutElement>())
            {
                Behaviour b = e as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                float v = property(e);
                if (v < 0f) continue;
                if (e.layoutPriority > priority)
                {
                    priority = e.layoutPriority;
                    result = v;
                }
                else if (e.layoutPriority == priority && v > result)
                {
                    result = v;
                }
            }
            return result;
        }
    }

    public static class LayoutRebuilder
    {
        // Unity rebuilds a marked layout before the frame is drawn; nothing is drawn here, so it is
        // rebuilt at once: the layout controllers under the rect, horizontal pass then vertical pass.
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null) return;
            var controllers = new List<ILayoutController>();
            rect.GetComponentsInChildren(false, controllers);
            foreach (ILayoutController c in controllers) c.SetLayoutHorizontal();
            foreach (ILayoutController c in controllers) c.SetLayoutVertical();
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode
        {
            ScaleWithScreenSize = 1,
        }

        public enum ScreenMatchMode
        {
            Expand = 1,
            Shrink = 2,
        }

        /// <summary>
        /// Left unset, this holds 0, which this stub's enum does not name. It then returns
        /// m_ScaleFactor, as Unity's ConstantPixelSize mode would.
        /// </summary>
        [SerializeField] private ScaleMode m_UiScaleMode;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] private ScreenMatchMode m_ScreenMatchMode;
        [SerializeField] private float m_MatchWidthOrHeight;
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }

        internal float ComputeScaleFactor()
        {
            if (m_UiScaleMode != ScaleMode.ScaleWithScreenSize || m_ReferenceResolution.x <= 0f || m_ReferenceResolution.y <= 0f) return m_ScaleFactor;
            float w = Screen.width / m_ReferenceResolution.x, h = Screen.height / m_ReferenceResolution.y;
            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.Expand:
                    return Math.Min(w, h);
                case ScreenMatchMode.Shrink:
                    return Math.Max(w, h);
                default:
                    float log = Mathf.Lerp(Mathf.Log(w, 2f), Mathf.Log(h, 2f), m_MatchWidthOrHeight);
                    return Mathf.Pow(2f, log);
            }
        }
    }

    /// <summary>
    /// An empty class in this stub that casts no rays. Unity's raycaster hit-tests the canvas's
    /// graphics for pointer events.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
    }
}

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        [SerializeField] private int m_Left;
        [SerializeField] private int m_Right;
        [SerializeField] private int m_Top;
        [SerializeField] private int m_Bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom; }

        public int left { get { return m_Left; } set { m_Left = value; } }
        public int right { get { return m_Right; } set { m_Right = value; } }
        public int top { get { return m_Top; } set { m_Top = value; } }
        public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
        public int horizontal { get { return m_Left + m_Right; } }
        public int vertical { get { return m_Top + m_Bottom; } }
    }

    public static class RectTransformUtility
    {
        // Nothing is drawn, so a screen point maps straight into the canvas's world space (an
        // overlay canvas's world units are screen pixels), or through the camera when one is given.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = cam == null ? new Vector3(screenPoint.x, screenPoint.y, 0f) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.WorldToScreenPoint(rect.position).z));
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            // This stub always returns true. Unity returns false when the screen ray does not meet
            // the rectangle's plane.
            return true;
        }
    }
}
