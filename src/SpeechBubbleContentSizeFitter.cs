/*
 * A layout self-controller that sizes this RectTransform to its min or preferred layout size on
 * each axis. In preferred mode it narrows the width to the measured width of the child text plus
 * the layout group's horizontal padding. Unity's layout system calls SetLayoutHorizontal before
 * SetLayoutVertical. The tracker is cleared only in the horizontal call, so the driven properties
 * of both axes accumulate in one pass.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(UnityEngine.UI.Text))]
[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
public class SpeechBubbleContentSizeFitter : UIBehaviour, UnityEngine.UI.ILayoutSelfController
{
    public enum FitMode
    {
        Unconstrained,
        MinSize,
        PreferredSize
    }

    [SerializeField]
    protected FitMode m_HorizontalFit;

    [SerializeField]
    protected FitMode m_VerticalFit;

    [System.NonSerialized]
    private RectTransform m_Rect;
    private DrivenRectTransformTracker m_Tracker;

    private UnityEngine.UI.LayoutGroup m_LayoutGroup;
    private UnityEngine.UI.Text m_Text;

    public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; SetDirty(); } }
    public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; SetDirty(); } }

    private RectTransform rectTransform
    {
        get
        {
            if (m_Rect == null)
                m_Rect = GetComponent<RectTransform>();
            return m_Rect;
        }
    }
    protected SpeechBubbleContentSizeFitter()
    {
    }

    protected override void OnEnable()
    {
        m_LayoutGroup = GetComponent<UnityEngine.UI.LayoutGroup>();
        // Both are cached here and read by GetPreferredWidth. A PreferredSize axis therefore
        // expects a LayoutGroup on this object and a Text in its children.
        m_Text = GetComponentInChildren<UnityEngine.UI.Text>();
        SetDirty();
    }

    protected override void OnDisable()
    {
        m_Tracker.Clear();
    }

    private void HandleSelfFittingAlongAxis(int axis)
    {
        FitMode fitting = (axis == 0 ? horizontalFit : verticalFit);
        if (fitting == FitMode.Unconstrained)
        {
            // Keep a reference to the tracked transform, but don't control its properties:
            m_Tracker.Add(this, rectTransform, DrivenTransformProperties.None);
            return;
        }

        m_Tracker.Add(this, rectTransform, (axis == 0 ? DrivenTransformProperties.SizeDeltaX : DrivenTransformProperties.SizeDeltaY) | (axis == 0 ? DrivenTransformProperties.AnchorMaxX : DrivenTransformProperties.AnchorMaxY));

        // Set size to min or preferred size
        var max = rectTransform.anchorMax;
        // Collapsing anchorMax onto anchorMin on this axis makes sizeDelta equal the actual size.
        max[axis] = rectTransform.anchorMin[axis];
        rectTransform.anchorMax = max;
        Vector2 sizeDelta = rectTransform.sizeDelta;
        if (fitting == FitMode.MinSize)
            sizeDelta[axis] = UnityEngine.UI.LayoutUtility.GetMinSize(m_Rect, axis);
        else
        {
            sizeDelta[axis] = UnityEngine.UI.LayoutUtility.GetPreferredSize(m_Rect, axis);
            // This check also runs in the vertical pass, so it can set the width there too.
            // Example: with padding 20 + 20 and text measuring 120, the measured width is 160;
            // against a layout preferred width of 300, the width becomes 160.
            if(GetPreferredWidth() < UnityEngine.UI.LayoutUtility.GetPreferredSize(m_Rect, 0))
            {
                sizeDelta[0] = GetPreferredWidth();
            }
        }
        rectTransform.sizeDelta = sizeDelta;
    }

    /// <summary>
    /// Calculate and apply the horizontal component of the size to the RectTransform
    /// </summary>
    public void SetLayoutHorizontal()
    {
        m_Tracker.Clear();
        HandleSelfFittingAlongAxis(0);
    }

    /// <summary>
    /// Calculate and apply the vertical component of the size to the RectTransform
    /// </summary>
    public void SetLayoutVertical()
    {
        HandleSelfFittingAlongAxis(1);
    }


    protected void SetDirty()
    {
        // Inactive components skip the rebuild; OnEnable marks the layout again when they return.
        if (!IsActive())
            return;

        UnityEngine.UI.LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
    }

    private float GetPreferredWidth()
    {
        TextGenerator tg = new TextGenerator();
        TextGenerationSettings prefs = m_Text.GetGenerationSettings(m_Text.rectTransform.rect.size);
        return m_LayoutGroup.padding.left + m_LayoutGroup.padding.right + tg.GetPreferredWidth(m_Text.text, prefs);
    }
}
