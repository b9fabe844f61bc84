// Stand-in for Unity's UI graphics: Graphic, MaskableGraphic, Text, Image and RawImage. Nothing is drawn; the
// components keep their state (colour, text, sprite, fill...) and report sizes: a Text measures its string with
// plain font metrics (half an em for Latin letters, a full em for CJK characters, 1.15 em per line).
using System;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    internal static class TextLayout
    {
        static readonly Regex Tags = new Regex(@"</?(b|i|u|s|size|color|material|quad|font|sup|sub|mark|align|alpha|cspace|indent|line-height|line-indent|link|lowercase|uppercase|smallcaps|margin|mspace|nobr|noparse|page|pos|rotate|space|sprite|style|voffset|width|br)(=[^>]*)?( [^>]*)?>", RegexOptions.IgnoreCase);
        public static string Strip(string s) => string.IsNullOrEmpty(s) ? "" : Tags.Replace(s, "");
        static bool Wide(char c) => c >= 0x2E80 || (c >= 0x1100 && c <= 0x115F);
        public static float CharWidth(char c, float size) => c == ' ' ? size * 0.28f : Wide(c) ? size : size * 0.55f;

        // Size of the text; wrapWidth <= 0 means no wrapping.
        public static Vector2 Measure(string text, float size, float lineSpacing, bool rich, float wrapWidth)
        {
            if (rich) text = Strip(text);
            if (string.IsNullOrEmpty(text)) return Vector2.zero;
            float widest = 0; int lines = 0;
            foreach (var raw in text.Replace("\r", "").Split('\n'))
            {
                lines++;
                float w = 0;
                foreach (var c in raw)
                {
                    float cw = CharWidth(c, size);
                    if (wrapWidth > 0 && w + cw > wrapWidth && w > 0) { widest = Math.Max(widest, w); lines++; w = 0; }
                    w += cw;
                }
                widest = Math.Max(widest, w);
            }
            float lineHeight = size * 1.15f;
            return new Vector2(widest, lineHeight + (lines - 1) * lineHeight * (lineSpacing <= 0 ? 1 : lineSpacing));
        }
    }

    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;
        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public static Material defaultGraphicMaterial => s_DefaultUI ??= new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
        public virtual Color color { get => m_Color; set { if (m_Color == value) return; m_Color = value; } }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material defaultMaterial => defaultGraphicMaterial;
        public virtual Material material { get => m_Material != null ? m_Material : defaultMaterial; set { if (m_Material == value) return; m_Material = value; } }
        public virtual Texture mainTexture => Texture2D.whiteTexture;
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] bool m_Maskable = true;
        public bool maskable { get => m_Maskable; set => m_Maskable = value; }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] bool m_RichText = true;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;
        [SerializeField] float m_LineSpacing = 1f;

        protected Text() { }

        public virtual string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
            }
        }
        public Font font { get => m_Font; set { if (m_Font == value) return; m_Font = value; } }
        public int fontSize { get => m_FontSize; set { if (m_FontSize == value) return; m_FontSize = value; } }
        public FontStyle fontStyle { get => m_FontStyle; set { m_FontStyle = value; } }
        public TextAnchor alignment { get => m_Alignment; set { m_Alignment = value; } }
        public bool supportRichText { get => m_RichText; set { m_RichText = value; } }
        public HorizontalWrapMode horizontalOverflow { get => m_HorizontalOverflow; set { m_HorizontalOverflow = value; } }
        public VerticalWrapMode verticalOverflow { get => m_VerticalOverflow; set { m_VerticalOverflow = value; } }
        public override Texture mainTexture => base.mainTexture;

        public virtual float preferredWidth => TextLayout.Measure(m_Text, m_FontSize, m_LineSpacing, m_RichText, 0).x;
        public virtual float preferredHeight
        {
            get
            {
                float wrap = m_HorizontalOverflow == HorizontalWrapMode.Wrap && rectTransform != null ? rectTransform.rect.width : 0;
                return TextLayout.Measure(m_Text, m_FontSize, m_LineSpacing, m_RichText, wrap).y;
            }
        }
        public override string ToString() => name + " (UnityEngine.UI.Text)";
    }

    public class Image : MaskableGraphic, ILayoutElement
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type = Type.Simple;
        [SerializeField] bool m_PreserveAspect;
        [SerializeField] float m_FillAmount = 1f;

        protected Image() { }

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; } }
        public Type type { get => m_Type; set { m_Type = value; } }
        public bool preserveAspect { get => m_PreserveAspect; set { m_PreserveAspect = value; } }
        public float fillAmount { get => m_FillAmount; set { m_FillAmount = Mathf.Clamp01(value); } }
        public float pixelsPerUnit
        {
            get
            {
                float spritePpu = m_Sprite != null ? m_Sprite.pixelsPerUnit : 100f;
                var c = canvas;
                return spritePpu / (c != null ? c.referencePixelsPerUnit : 100f);
            }
        }
        public override Texture mainTexture => m_Sprite != null ? m_Sprite.texture : base.mainTexture;

        public override void SetNativeSize()
        {
            var s = m_Sprite;
            if (s == null || rectTransform == null) return;
            float ppu = pixelsPerUnit <= 0 ? 1f : pixelsPerUnit;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(s.rect.width / ppu, s.rect.height / ppu);
        }

        public virtual float preferredWidth => m_Sprite == null ? 0 : m_Sprite.rect.width / (pixelsPerUnit <= 0 ? 1f : pixelsPerUnit);
        public virtual float preferredHeight => m_Sprite == null ? 0 : m_Sprite.rect.height / (pixelsPerUnit <= 0 ? 1f : pixelsPerUnit);
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        protected RawImage() { }
        public override Texture mainTexture => m_Texture != null ? m_Texture : base.mainTexture;
        public Texture texture { get => m_Texture; set { if (m_Texture == value) return; m_Texture = value; } }
        public override void SetNativeSize()
        {
            var tex = m_Texture;
            if (tex == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(tex.width, tex.height);
        }
    }
}
