// Stand-in for TextMeshPro's text components (TMP_Text, TextMeshProUGUI, TextMeshPro), TMP_FontAsset, TMP_TextInfo
// and the TMP enums. Nothing is drawn: the components keep their text and settings, measure their text with the
// same plain metrics as UnityEngine.UI.Text, and fill a minimal textInfo (characters, words, lines).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags] public enum FontStyles { Normal = 0x0, Bold = 0x1, Italic = 0x2, Underline = 0x4, LowerCase = 0x8, UpperCase = 0x10, SmallCaps = 0x20, Strikethrough = 0x40, Superscript = 0x80, Subscript = 0x100, Highlight = 0x200 }
    public enum FontWeight { Thin = 100, ExtraLight = 200, Light = 300, Regular = 400, Medium = 500, SemiBold = 600, Bold = 700, Heavy = 800, Black = 900 }
    public enum HorizontalAlignmentOptions { Left = 0x1, Center = 0x2, Right = 0x4, Justified = 0x8, Flush = 0x10, Geometry = 0x20 }
    public enum VerticalAlignmentOptions { Top = 0x100, Middle = 0x200, Bottom = 0x400, Baseline = 0x800, Geometry = 0x1000, Capline = 0x2000 }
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
    public enum TextWrappingModes { NoWrap = 0, Normal = 1, PreserveWhitespace = 2, PreserveWhitespaceNoWrap = 3 }

    public class TMP_FontAsset : UnityEngine.Object
    {
        public Font sourceFontFile { get; set; }
        public Material material { get; set; }
        public List<TMP_FontAsset> fallbackFontAssetTable { get; set; } = new List<TMP_FontAsset>();
        public static TMP_FontAsset CreateFontAsset(Font font) => new TMP_FontAsset { sourceFontFile = font, name = font != null ? font.name : "Font Asset" };
        public bool HasCharacter(char character, bool searchFallbacks = false, bool tryAddCharacter = false) => true;
        public bool HasCharacters(string text) => true;
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int stringLength;
        public int lineNumber;
        public int pageNumber;
        public bool isVisible;
    }
    public struct TMP_LineInfo
    {
        public int characterCount;
        public int visibleCharacterCount;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float width;
    }
    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;
        public int linkIdFirstCharacterIndex, linkIdLength, linkTextfirstCharacterIndex, linkTextLength;
        public string GetLinkID() => "";
        public string GetLinkText() => "";
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount, spriteCount, spaceCount, wordCount, linkCount, lineCount, pageCount = 1, materialCount = 1;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public TMP_TextInfo() { }
        public TMP_TextInfo(TMP_Text textComponent) { this.textComponent = textComponent; }
        public void Clear() { characterCount = spaceCount = wordCount = lineCount = 0; characterInfo = new TMP_CharacterInfo[0]; lineInfo = new TMP_LineInfo[0]; }
    }

    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected float m_fontSize = 36, m_fontSizeMin = 18, m_fontSizeMax = 72;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;
        [SerializeField] protected Vector4 m_margin;
        [SerializeField] protected float m_characterSpacing, m_wordSpacing, m_lineSpacing, m_paragraphSpacing;
        [SerializeField] protected bool m_isRightToLeft;
        [SerializeField] protected int m_maxVisibleCharacters = 99999, m_maxVisibleWords = 99999, m_maxVisibleLines = 99999;
        [SerializeField] protected bool m_enableKerning = true, m_parseCtrlCharacters = true, m_isOrthographic = true;
        [SerializeField] protected Color32 m_faceColor = new Color32(255, 255, 255, 255);
        [SerializeField] protected Color32 m_outlineColor = new Color32(0, 0, 0, 255);
        [SerializeField] protected float m_outlineWidth;
        protected bool m_havePropertiesChanged;

        public virtual string text
        {
            get => m_text;
            set
            {
                value ??= "";
                if (m_text == value) return;
                m_text = value;
                m_havePropertiesChanged = true;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }
        public TMP_FontAsset font { get => m_fontAsset; set { if (m_fontAsset == value) return; m_fontAsset = value; SetAllDirty(); } }
        public virtual Material fontSharedMaterial { get => m_sharedMaterial ?? m_fontAsset?.material; set => m_sharedMaterial = value; }
        public virtual Material fontMaterial { get => fontSharedMaterial; set => m_sharedMaterial = value; }
        public float fontSize { get => m_fontSize; set { if (m_fontSize == value) return; m_fontSize = value; Changed(); } }
        public float fontSizeMin { get => m_fontSizeMin; set => m_fontSizeMin = value; }
        public float fontSizeMax { get => m_fontSizeMax; set => m_fontSizeMax = value; }
        public FontStyles fontStyle { get => m_fontStyle; set { m_fontStyle = value; Changed(); } }
        public FontWeight fontWeight { get; set; } = FontWeight.Regular;
        public bool isUsingBold => (m_fontStyle & FontStyles.Bold) != 0;
        public TextAlignmentOptions alignment { get => m_textAlignment; set { m_textAlignment = value; Changed(); } }
        public HorizontalAlignmentOptions horizontalAlignment { get => (HorizontalAlignmentOptions)((int)m_textAlignment & 0xFF); set => m_textAlignment = (TextAlignmentOptions)(((int)m_textAlignment & 0xFF00) | (int)value); }
        public VerticalAlignmentOptions verticalAlignment { get => (VerticalAlignmentOptions)((int)m_textAlignment & 0xFF00); set => m_textAlignment = (TextAlignmentOptions)(((int)m_textAlignment & 0xFF) | (int)value); }
        public bool enableAutoSizing { get => m_enableAutoSizing; set { m_enableAutoSizing = value; Changed(); } }
        public bool richText { get => m_isRichText; set { m_isRichText = value; Changed(); } }
        public bool enableWordWrapping { get => m_enableWordWrapping; set { m_enableWordWrapping = value; Changed(); } }
        public TextWrappingModes textWrappingMode { get => m_enableWordWrapping ? TextWrappingModes.Normal : TextWrappingModes.NoWrap; set => enableWordWrapping = value == TextWrappingModes.Normal || value == TextWrappingModes.PreserveWhitespace; }
        public TextOverflowModes overflowMode { get => m_overflowMode; set { m_overflowMode = value; Changed(); } }
        public Vector4 margin { get => m_margin; set { m_margin = value; Changed(); } }
        public float characterSpacing { get => m_characterSpacing; set { m_characterSpacing = value; Changed(); } }
        public float wordSpacing { get => m_wordSpacing; set { m_wordSpacing = value; Changed(); } }
        public float lineSpacing { get => m_lineSpacing; set { m_lineSpacing = value; Changed(); } }
        public float paragraphSpacing { get => m_paragraphSpacing; set { m_paragraphSpacing = value; Changed(); } }
        public bool isRightToLeftText { get => m_isRightToLeft; set { m_isRightToLeft = value; Changed(); } }
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set => m_maxVisibleCharacters = value; }
        public int maxVisibleWords { get => m_maxVisibleWords; set => m_maxVisibleWords = value; }
        public int maxVisibleLines { get => m_maxVisibleLines; set => m_maxVisibleLines = value; }
        public bool enableKerning { get => m_enableKerning; set => m_enableKerning = value; }
        public bool parseCtrlCharacters { get => m_parseCtrlCharacters; set => m_parseCtrlCharacters = value; }
        public bool isOrthographic { get => m_isOrthographic; set => m_isOrthographic = value; }
        public Color32 faceColor { get => m_faceColor; set => m_faceColor = value; }
        public Color32 outlineColor { get => m_outlineColor; set => m_outlineColor = value; }
        public float outlineWidth { get => m_outlineWidth; set => m_outlineWidth = value; }
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
        public bool havePropertiesChanged { get => m_havePropertiesChanged; set { m_havePropertiesChanged = value; if (value) SetAllDirty(); } }
        public bool isTextOverflowing => rectTransform != null && m_overflowMode != TextOverflowModes.Overflow && preferredHeight > rectTransform.rect.height + 0.01f;
        public float pixelsPerUnit => 1f;
        public TMP_TextInfo textInfo => BuildTextInfo(GetParsedText());
        void Changed() { m_havePropertiesChanged = true; SetVerticesDirty(); SetLayoutDirty(); }

        float WrapWidth(float width) => m_enableWordWrapping && width > 0 ? width - m_margin.x - m_margin.z : 0;
        float FontSizeUsed => m_enableAutoSizing ? m_fontSizeMax : m_fontSize;
        Vector2 Measure(string s, float wrapWidth)
        {
            var size = TextLayout.Measure(s, FontSizeUsed, 1f + m_lineSpacing / 100f, m_isRichText, wrapWidth);
            return size == Vector2.zero ? size : size + new Vector2(m_margin.x + m_margin.z, m_margin.y + m_margin.w);
        }
        public virtual float preferredWidth => Measure(m_text, 0).x;
        public virtual float preferredHeight => Measure(m_text, WrapWidth(rectTransform != null ? rectTransform.rect.width : 0)).y;
        public virtual float renderedWidth => Math.Min(preferredWidth, rectTransform != null ? rectTransform.rect.width : preferredWidth);
        public virtual float renderedHeight => preferredHeight;
        public virtual float minWidth => 0;
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;
        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public Vector2 GetPreferredValues() => new Vector2(preferredWidth, preferredHeight);
        public Vector2 GetPreferredValues(float width, float height) => Measure(m_text, WrapWidth(width));
        public Vector2 GetPreferredValues(string text) => Measure(text, 0);
        public Vector2 GetPreferredValues(string text, float width, float height) => Measure(text, WrapWidth(width));
        public Vector2 GetRenderedValues() => new Vector2(renderedWidth, renderedHeight);
        public Vector2 GetRenderedValues(bool onlyVisibleCharacters) => GetRenderedValues();

        public string GetParsedText() => m_isRichText ? TextLayout.Strip(m_text) : m_text;
        public TMP_TextInfo GetTextInfo(string text) => BuildTextInfo(m_isRichText ? TextLayout.Strip(text) : text);
        TMP_TextInfo BuildTextInfo(string parsed)
        {
            var info = new TMP_TextInfo(this);
            parsed ??= "";
            var chars = new TMP_CharacterInfo[parsed.Length];
            var lines = new List<TMP_LineInfo>();
            int line = 0, lineStart = 0;
            bool inWord = false;
            for (int i = 0; i < parsed.Length; i++)
            {
                char c = parsed[i];
                chars[i] = new TMP_CharacterInfo { character = c, index = i, stringLength = 1, lineNumber = line, isVisible = !char.IsWhiteSpace(c) };
                if (c == ' ') info.spaceCount++;
                bool letter = char.IsLetterOrDigit(c);
                if (letter && !inWord) info.wordCount++;
                inWord = letter;
                if (c == '\n' || i == parsed.Length - 1)
                {
                    lines.Add(new TMP_LineInfo { firstCharacterIndex = lineStart, lastCharacterIndex = i, characterCount = i - lineStart + 1 });
                    line++; lineStart = i + 1;
                }
            }
            info.characterCount = parsed.Length;
            info.characterInfo = chars;
            info.lineInfo = lines.ToArray();
            info.lineCount = lines.Count;
            return info;
        }

        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { m_havePropertiesChanged = false; }
        public virtual void UpdateMeshPadding() { }
        public virtual void ClearMesh() { }
        public virtual void ClearMesh(bool uploadGeometry) { }
        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
        public void SetText(string sourceText, float arg0) => text = Format(sourceText, arg0);
        public void SetText(string sourceText, float arg0, float arg1) => text = Format(sourceText, arg0, arg1);
        public void SetText(string sourceText, float arg0, float arg1, float arg2) => text = Format(sourceText, arg0, arg1, arg2);
        public void SetText(StringBuilder sourceText) => text = sourceText?.ToString();
        public void SetText(char[] sourceText) => text = sourceText == null ? "" : new string(sourceText);
        public void SetText(char[] sourceText, int start, int length) => text = sourceText == null ? "" : new string(sourceText, start, length);
        public void SetCharArray(char[] sourceText) => SetText(sourceText);
        public void SetCharArray(char[] sourceText, int start, int length) => SetText(sourceText, start, length);

        // TMP's format: {i} is argument i, {i:d} argument i with d decimals.
        static string Format(string format, params float[] args)
        {
            if (format == null) return "";
            return Regex.Replace(format, @"\{(\d)(?::(\d+))?\}", m =>
            {
                int i = m.Groups[1].Value[0] - '0';
                if (i >= args.Length) return m.Value;
                return m.Groups[2].Success ? args[i].ToString("F" + m.Groups[2].Value, CultureInfo.InvariantCulture) : args[i].ToString(CultureInfo.InvariantCulture);
            });
        }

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
