// Stand-in for Unity's engine: UnityEngine.UI graphics (Graphic, Image, RawImage, Text, Shadow) and
// the text measuring that layout asks for. Nothing is drawn: they are plain state; Text measures
// its lines with a fixed-advance font (half the size per narrow character, the full size per wide one).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        int layoutPriority { get; }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultUI == null) s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                return s_DefaultUI;
            }
        }

        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // The mesh builders a graphic overrides; nothing is drawn, so nothing calls them.
        [Obsolete("Use OnPopulateMesh(VertexHelper vh) instead.", false)]
        protected virtual void OnFillVBO(List<UIVertex> vbo) { }

        [Obsolete("Use OnPopulateMesh(VertexHelper vh) instead.", false)]
        protected virtual void OnPopulateMesh(Mesh m) { }

        /// <summary>
        /// Only clears the helper here, unlike Unity's Graphic, which fills it with one quad over
        /// the rect in the graphic's color.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        private Sprite m_OverrideSprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

        // Sized as the sprite.
        public void SetNativeSize()
        {
            Sprite s = overrideSprite;
            if (s == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            // The sprite's pixel size is used as is, unlike Unity, which divides it by the image's
            // pixels per unit.
            rectTransform.sizeDelta = s.rect.size;
        }

        public float minWidth { get { return 0f; } }
        /// <summary>
        /// The raw sprite width, and below the raw height, where Unity divides each by the image's
        /// pixels per unit.
        /// </summary>
        public float preferredWidth { get { return overrideSprite != null ? overrideSprite.rect.width : 0f; } }
        public float minHeight { get { return 0f; } }
        public float preferredHeight { get { return overrideSprite != null ? overrideSprite.rect.height : 0f; } }
        public int layoutPriority { get { return 0; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private TextAnchor m_Alignment;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                fontSize = m_FontSize,
                lineSpacing = m_LineSpacing,
                richText = m_RichText,
                generationExtents = extents,
                horizontalOverflow = m_HorizontalOverflow,
            };
        }

        // Laid out in the text's current rect.
        public TextGenerator cachedTextGeneratorForLayout
        {
            get
            {
                var g = new TextGenerator();
                g.Populate(m_Text, GetGenerationSettings(rectTransform != null ? rectTransform.rect.size : Vector2.zero));
                return g;
            }
        }

        public float minWidth { get { return 0f; } }
        public float preferredWidth { get { return new TextGenerator().GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)); } }
        public float minHeight { get { return 0f; } }

        public float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                return new TextGenerator().GetPreferredHeight(m_Text, GetGenerationSettings(new Vector2(width, 0f)));
            }
        }

        public int layoutPriority { get { return 0; } }
    }

    public class Shadow : UIBehaviour
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
    }

    public class VertexHelper
    {
        // Nothing is drawn: the mesh being built holds nothing.
        public void Clear() { }
    }
}

namespace UnityEngine
{
    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1,
    }

    public struct UILineInfo
    {
        public int startCharIdx;
        public int height;
        public float topY;
        public float leading;
    }

    public struct TextGenerationSettings
    {
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
    }

    // Lays text out in lines with a fixed-advance font; rich-text tags take no room.
    public class TextGenerator
    {
        private readonly List<UILineInfo> m_Lines = new List<UILineInfo>();
        private float m_Width;

        public UILineInfo[] GetLinesArray() { return m_Lines.ToArray(); }

        private static float Advance(char c, int fontSize)
        {
            if (c == '\n') return 0f;
            return c >= 0x1100 ? fontSize : fontSize * 0.5f;
        }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            m_Lines.Clear();
            m_Width = 0f;
            str = str ?? string.Empty;
            int size = settings.fontSize > 0 ? settings.fontSize : 14;
            float lineHeight = size * (settings.lineSpacing > 0f ? settings.lineSpacing : 1f);
            bool wrap = settings.horizontalOverflow == HorizontalWrapMode.Wrap && settings.generationExtents.x > 0f;
            float maxWidth = settings.generationExtents.x;
            int start = 0;
            float x = 0f;
            int lastSpace = -1;
            bool inTag = false;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (settings.richText && c == '<' && str.IndexOf('>', i) > i) inTag = true;
                if (inTag)
                {
                    if (c == '>') inTag = false;
                    continue;
                }
                if (c == '\n')
                {
                    AddLine(start, x, lineHeight);
                    start = i + 1;
                    x = 0f;
                    lastSpace = -1;
                    continue;
                }
                float a = Advance(c, size);
                if (wrap && x + a > maxWidth && i > start)
                {
                    // Break after the last space on the line, else before this character.
                    int breakAt = lastSpace > start ? lastSpace + 1 : i;
                    float lineWidth = 0f;
                    for (int k = start; k < breakAt; k++) lineWidth += Advance(str[k], size);
                    AddLine(start, lineWidth, lineHeight);
                    start = breakAt;
                    x = 0f;
                    for (int k = start; k < i; k++) x += Advance(str[k], size);
                    lastSpace = -1;
                }
                if (c == ' ') lastSpace = i;
                x += a;
            }
            AddLine(start, x, lineHeight);
            return true;
        }

        private void AddLine(int start, float width, float lineHeight)
        {
            m_Lines.Add(new UILineInfo { startCharIdx = start, height = (int)lineHeight, topY = -m_Lines.Count * lineHeight, leading = 0f });
            if (width > m_Width) m_Width = width;
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            settings.horizontalOverflow = HorizontalWrapMode.Overflow;
            Populate(str, settings);
            return m_Width;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            Populate(str, settings);
            float h = 0f;
            foreach (UILineInfo l in m_Lines) h += l.height;
            return h;
        }
    }

    public struct UIVertex
    {
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerRight = 8,
    }
}
