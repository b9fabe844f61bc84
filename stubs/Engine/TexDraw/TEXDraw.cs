// Stand-in for TEXDraw (namespace TexDrawLib): the UI component that renders TeX-like text. Nothing is drawn;
// it keeps its text, alignment, size and colour, and reports a preferred size for layout (a ContentSizeFitter)
// measured from the text with its TeX commands taken out: half an em for Latin letters, a full em for CJK,
// 1.2 em per line, wrapped at the width of its rectangle.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TexDrawLib
{
    public enum Wrapping { NoWrap = 0, LetterWrap = 1, WordWrap = 2, WordWrapJustified = 3 }
    public enum Filling { None, Rectangle, WholeText, WholeTextSquared, PerLine, PerCharacter, PerWord, LocalContinous, WorldContinous }
    public enum Fitting { Off, DownScale, RectSize, HeightOnly, Scale, BestFit }

    public class TEXDraw : MaskableGraphic, ILayoutElement
    {
        static readonly Regex Commands = new Regex(@"\\[A-Za-z]+\*?|[{}$^_]");
        [SerializeField] string m_Text = "";
        [SerializeField] float m_Size = 50f;
        [SerializeField] Vector2 m_Alignment = new Vector2(0.5f, 0.5f);
        [SerializeField] int m_FontIndex = -1;
        [SerializeField] float m_SpaceSize = 0.2f;

        public virtual string text
        {
            get => m_Text;
            set { value ??= ""; if (m_Text == value) return; m_Text = value; }
        }
        public float size { get => m_Size; set { m_Size = Math.Max(0f, value); } }
        public Vector2 alignment { get => m_Alignment; set { m_Alignment = value; } }
        public int fontIndex { get => m_FontIndex; set => m_FontIndex = value; }
        public float spaceSize { get => m_SpaceSize; set => m_SpaceSize = value; }
        public Wrapping autoWrap { get; set; } = Wrapping.WordWrap;
        public Fitting autoFit { get; set; } = Fitting.Off;
        public Filling autoFill { get; set; } = Filling.None;
        public bool supportRichText { get; set; } = true;
        public string debugReport => "";

        // The plain characters the text shows once its TeX commands are taken out.
        public string PlainText => Commands.Replace(m_Text ?? "", "").Replace("\\\\", "\n");

        static float CharWidth(char c, float em) => c == ' ' ? em * 0.28f : (c >= 0x2E80 || (c >= 0x1100 && c <= 0x115F)) ? em : em * 0.55f;
        Vector2 Measure(float wrapWidth)
        {
            var s = PlainText;
            if (s.Length == 0) return Vector2.zero;
            float em = m_Size, widest = 0f; int lines = 0;
            foreach (var raw in s.Replace("\r", "").Split('\n'))
            {
                lines++;
                float w = 0f;
                foreach (var c in raw)
                {
                    float cw = CharWidth(c, em);
                    if (wrapWidth > 0f && w + cw > wrapWidth && w > 0f) { widest = Math.Max(widest, w); lines++; w = 0f; }
                    w += cw;
                }
                widest = Math.Max(widest, w);
            }
            return new Vector2(widest, lines * em * 1.2f);
        }

        public virtual float preferredWidth => Measure(0f).x;
        public virtual float preferredHeight => Measure(autoWrap != Wrapping.NoWrap && rectTransform != null ? rectTransform.rect.width : 0f).y;
        public override string ToString() => name + " (TexDrawLib.TEXDraw)";
    }
}
