// Stand-in for Unity's engine: UnityEngine.UI graphics (Graphic, Image, RawImage, Text, Shadow,
// Outline, masks) and the text measuring that layout asks for. Nothing is drawn: they are plain
// state; Text measures its lines with a fixed-advance font (half the size per narrow character,
// the full size per wide one).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper verts);
    }

    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        private static Material s_DefaultUI;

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
        public virtual Texture mainTexture { get { return null; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }

        public Canvas canvas
        {
            get
            {
                Canvas found = null;
                for (Transform t = transform; t != null && found == null; t = t.parent) found = t.GetComponent<Canvas>();
                return found;
            }
        }

        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }
        public virtual void Rebuild(CanvasUpdate update) { }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CanvasRenderer r = canvasRenderer;
            if (r != null) r.SetAlpha(alpha);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { }

        [Obsolete("Use OnPopulateMesh(VertexHelper vh) instead.", false)]
        protected virtual void OnFillVBO(List<UIVertex> vbo) { }

        [Obsolete("Use OnPopulateMesh(VertexHelper vh) instead.", false)]
        protected virtual void OnPopulateMesh(Mesh m) { }

        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    public enum CanvasUpdate
    {
        Prelayout = 0,
        Layout = 1,
        PostLayout = 2,
        PreRender = 3,
        LatePreRender = 4,
        MaxUpdateValue = 5,
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;

        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3,
        }

        public enum FillMethod
        {
            Horizontal = 0,
            Vertical = 1,
            Radial90 = 2,
            Radial180 = 3,
            Radial360 = 4,
        }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private bool m_FillCenter = true;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private bool m_FillClockwise = true;
        [SerializeField] private int m_FillOrigin;
        private Sprite m_OverrideSprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
        public bool fillCenter { get { return m_FillCenter; } set { m_FillCenter = value; } }
        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; } }
        public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }
        public float pixelsPerUnit { get { return 1f; } }
        public override Texture mainTexture { get { return overrideSprite != null ? overrideSprite.texture : null; } }

        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            if (s == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = s.rect.size;
        }

        public void CalculateLayoutInputHorizontal() { }
        public void CalculateLayoutInputVertical() { }
        public float minWidth { get { return 0f; } }
        public float preferredWidth { get { return overrideSprite != null ? overrideSprite.rect.width : 0f; } }
        public float flexibleWidth { get { return -1f; } }
        public float minHeight { get { return 0f; } }
        public float preferredHeight { get { return overrideSprite != null ? overrideSprite.rect.height : 0f; } }
        public float flexibleHeight { get { return -1f; } }
        public int layoutPriority { get { return 0; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
        public override Texture mainTexture { get { return m_Texture; } }

        public override void SetNativeSize()
        {
            if (m_Texture == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
        }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle;
        [SerializeField] private TextAnchor m_Alignment;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow;
        [SerializeField] private VerticalWrapMode m_VerticalOverflow;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
        public int resizeTextMinSize { get { return m_MinSize; } set { m_MinSize = value; } }
        public int resizeTextMaxSize { get { return m_MaxSize; } set { m_MaxSize = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
        public HorizontalWrapMode horizontalOverflow { get { return m_HorizontalOverflow; } set { m_HorizontalOverflow = value; } }
        public VerticalWrapMode verticalOverflow { get { return m_VerticalOverflow; } set { m_VerticalOverflow = value; } }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                font = m_Font,
                fontSize = m_FontSize,
                lineSpacing = m_LineSpacing,
                richText = m_RichText,
                textAnchor = m_Alignment,
                generationExtents = extents,
                horizontalOverflow = m_HorizontalOverflow,
                verticalOverflow = m_VerticalOverflow,
                resizeTextForBestFit = m_BestFit,
                scaleFactor = 1f,
            };
        }

        // Laid out in the text's current rect.
        public TextGenerator cachedTextGenerator { get { return Generate(rectTransform != null ? rectTransform.rect.size : Vector2.zero); } }
        public TextGenerator cachedTextGeneratorForLayout { get { return Generate(rectTransform != null ? rectTransform.rect.size : Vector2.zero); } }

        private TextGenerator Generate(Vector2 extents)
        {
            var g = new TextGenerator();
            g.Populate(m_Text, GetGenerationSettings(extents));
            return g;
        }

        public void CalculateLayoutInputHorizontal() { }
        public void CalculateLayoutInputVertical() { }
        public float minWidth { get { return 0f; } }
        public float preferredWidth { get { return new TextGenerator().GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)); } }
        public float flexibleWidth { get { return -1f; } }
        public float minHeight { get { return 0f; } }

        public float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                return new TextGenerator().GetPreferredHeight(m_Text, GetGenerationSettings(new Vector2(width, 0f)));
            }
        }

        public float flexibleHeight { get { return -1f; } }
        public int layoutPriority { get { return 0; } }
    }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField] private bool m_UseGraphicAlpha = true;

        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
        public Vector2 effectDistance { get { return m_EffectDistance; } set { m_EffectDistance = value; } }
        public bool useGraphicAlpha { get { return m_UseGraphicAlpha; } set { m_UseGraphicAlpha = value; } }

        public override void ModifyMesh(VertexHelper vh) { }
    }

    public class Outline : Shadow
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        [SerializeField] private bool m_ShowMaskGraphic = true;

        public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
    }

    public class VertexHelper : IDisposable
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public int currentVertCount { get { return m_Vertices.Count; } }
        public int currentIndexCount { get { return m_Indices.Count; } }

        public void Clear()
        {
            m_Vertices.Clear();
            m_Indices.Clear();
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Vertices[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { m_Vertices[i] = vertex; }
        public void AddVert(UIVertex v) { m_Vertices.Add(v); }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { m_Vertices.Add(new UIVertex { position = position, color = color, uv0 = uv0, normal = Vector3.back }); }
        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in m_Indices) stream.Add(m_Vertices[i]);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            foreach (UIVertex v in verts)
            {
                m_Indices.Add(m_Vertices.Count);
                m_Vertices.Add(v);
            }
        }

        public void Dispose() { Clear(); }
    }
}

namespace UnityEngine
{
    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1,
    }

    public enum VerticalWrapMode
    {
        Truncate = 0,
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
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public FontStyle fontStyle;
        public TextAnchor textAnchor;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
        public bool updateBounds;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
        public bool generateOutOfBounds;
    }

    // Lays text out in lines with a fixed-advance font; rich-text tags take no room.
    public class TextGenerator
    {
        private readonly List<UILineInfo> m_Lines = new List<UILineInfo>();
        private float m_Width;

        public int lineCount { get { return m_Lines.Count; } }
        public IList<UILineInfo> lines { get { return m_Lines; } }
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
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
        public Vector4 tangent;

        public static UIVertex simpleVert { get { return new UIVertex { normal = Vector3.back, color = Color.white, tangent = new Vector4(1f, 0f, 0f, -1f) }; } }
    }

    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3,
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }
}
