// Stand-in for TextMeshPro's text components (TMP_Text, TextMeshProUGUI, TextMeshPro), TMP_FontAsset and the TMP
// enums. Nothing is drawn: the components keep their text and settings and measure their text with the same plain
// metrics as UnityEngine.UI.Text.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags] public enum FontStyles { Normal = 0x0, Bold = 0x1, Italic = 0x2, Underline = 0x4, LowerCase = 0x8, UpperCase = 0x10, SmallCaps = 0x20, Strikethrough = 0x40, Superscript = 0x80, Subscript = 0x100, Highlight = 0x200 }
    public enum TextAlignmentOptions
    {
        TopLeft = 0x101, Top = 0x102, TopRight = 0x104, TopJustified = 0x108, TopFlush = 0x110, TopGeoAligned = 0x120,
        Left = 0x201, Center = 0x202, Right = 0x204, Justified = 0x208, Flush = 0x210, CenterGeoAligned = 0x220,
        BottomLeft = 0x401, Bottom = 0x402, BottomRight = 0x404, BottomJustified = 0x408, BottomFlush = 0x410, BottomGeoAligned = 0x420,
        BaselineLeft = 0x801, Baseline = 0x802, BaselineRight = 0x804, BaselineJustified = 0x808, BaselineFlush = 0x810, BaselineGeoAligned = 0x820,
        MidlineLeft = 0x1001, Midline = 0x1002, MidlineRight = 0x1004, MidlineJustified = 0x1008, MidlineFlush = 0x1010, MidlineGeoAligned = 0x1020,
        CaplineLeft = 0x2001, Capline = 0x2002, CaplineRight = 0x2004, CaplineJustified = 0x2008, CaplineFlush = 0x2010, CaplineGeoAligned = 0x2020,
        Converted = 0xFFFF
    }
    public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Masking = 2, Truncate = 3, ScrollRect = 4, Page = 5, Linked = 6 }
    public class TMP_FontAsset : UnityEngine.Object
    {
    }

    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;

        public virtual string text
        {
            get => m_text;
            set
            {
                value ??= "";
                if (m_text == value) return;
                m_text = value;
            }
        }
        public TMP_FontAsset font { get => m_fontAsset; set { if (m_fontAsset == value) return; m_fontAsset = value; } }
        public float fontSize { get => m_fontSize; set { if (m_fontSize == value) return; m_fontSize = value; } }
        public FontStyles fontStyle { get => m_fontStyle; set { m_fontStyle = value; } }
        public TextAlignmentOptions alignment { get => m_textAlignment; set { m_textAlignment = value; } }
        public bool richText { get => m_isRichText; set { m_isRichText = value; } }
        public bool enableWordWrapping { get => m_enableWordWrapping; set { m_enableWordWrapping = value; } }
        public TextOverflowModes overflowMode { get => m_overflowMode; set { m_overflowMode = value; } }
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }

        float WrapWidth(float width) => m_enableWordWrapping && width > 0 ? width : 0;
        Vector2 Measure(string s, float wrapWidth) => TextLayout.Measure(s, m_fontSize, 1f, m_isRichText, wrapWidth);
        public virtual float preferredWidth => Measure(m_text, 0).x;
        public virtual float preferredHeight => Measure(m_text, WrapWidth(rectTransform != null ? rectTransform.rect.width : 0)).y;

        public override string ToString() => name + " (" + GetType().FullName + ")";
    }

    public class TextMeshProUGUI : TMP_Text
    {
        protected TextMeshProUGUI() { }
    }

    public class TextMeshPro : TMP_Text
    {
        protected TextMeshPro() { }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
    }
}
