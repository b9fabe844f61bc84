// Stand-in for TextMeshPro's TMP_InputField: as UnityEngine.UI.InputField (character limit, line type, content type
// validation or onValidateInput, activation at the next LateUpdate; the editing is InputFieldBase's), plus TMP's
// onSelect/onDeselect, which fire when the EventSystem selects and deselects the field.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : InputFieldBase
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }
        [Serializable] public class TextSelectionEvent : UnityEvent<string, int, int> { }

        [SerializeField] protected RectTransform m_TextViewport;
        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] int m_LineLimit;
        [SerializeField] bool m_HideSoftKeyboard;
        [SerializeField] string m_RegexValue = "";
        [SerializeField] float m_GlobalPointSize = 14;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] SelectionEvent m_OnDeselect = new SelectionEvent();
        [SerializeField] TextSelectionEvent m_OnTextSelection = new TextSelectionEvent();
        [SerializeField] TextSelectionEvent m_OnEndTextSelection = new TextSelectionEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] OnValidateInput m_OnValidateInput;
        [SerializeField] bool m_RichText = true, m_isRichTextEditingAllowed;
        [SerializeField] TMP_FontAsset m_GlobalFontAsset;

        protected TMP_InputField() { }

        public RectTransform textViewport { get => m_TextViewport; set => m_TextViewport = value; }
        public TMP_Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public float pointSize { get => m_GlobalPointSize; set { m_GlobalPointSize = Math.Max(0, value); if (m_TextComponent != null) m_TextComponent.fontSize = m_GlobalPointSize; if (m_Placeholder is TMP_Text p) p.fontSize = m_GlobalPointSize; } }
        public TMP_FontAsset fontAsset { get => m_GlobalFontAsset; set { m_GlobalFontAsset = value; if (m_TextComponent != null) m_TextComponent.font = value; if (m_Placeholder is TMP_Text p) p.font = value; } }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public SelectionEvent onSelect { get => m_OnSelect; set => m_OnSelect = value; }
        public SelectionEvent onDeselect { get => m_OnDeselect; set => m_OnDeselect = value; }
        public TextSelectionEvent onTextSelection { get => m_OnTextSelection; set => m_OnTextSelection = value; }
        public TextSelectionEvent onEndTextSelection { get => m_OnEndTextSelection; set => m_OnEndTextSelection = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public OnValidateInput onValidateInput { get => m_OnValidateInput; set => m_OnValidateInput = value; }
        // The content, input and line type are InputField's enums of the same members, the validation the CharRule.
        public ContentType contentType { get => (ContentType)m_ContentType; set => SetContentType((InputField.ContentType)value); }
        public LineType lineType
        {
            get => (LineType)m_LineType;
            set { SetLineType((InputField.LineType)value); if (m_TextComponent != null) m_TextComponent.enableWordWrapping = value != LineType.SingleLine; }
        }
        public int lineLimit { get => m_LineLimit; set => m_LineLimit = value; }
        public InputType inputType { get => (InputType)m_InputType; set => SetInputType((InputField.InputType)value); }
        public CharacterValidation characterValidation { get => (CharacterValidation)m_CharacterValidation; set => SetCharacterValidation((CharRule)value); }
        public string regexValue { get => m_RegexValue; set => m_RegexValue = value; }
        public bool richText { get => m_RichText; set { m_RichText = value; if (m_TextComponent != null) m_TextComponent.richText = value; } }
        public bool isRichTextEditingAllowed { get => m_isRichTextEditingAllowed; set => m_isRichTextEditingAllowed = value; }
        public bool shouldHideSoftKeyboard { get => m_HideSoftKeyboard; set => m_HideSoftKeyboard = value; }
        public bool onFocusSelectAll { get => m_OnFocusSelectAll; set => m_OnFocusSelectAll = value; }
        public bool resetOnDeActivation { get => m_ResetOnDeActivation; set => m_ResetOnDeActivation = value; }
        public bool restoreOriginalTextOnEscape { get => m_RestoreOriginalTextOnEscape; set => m_RestoreOriginalTextOnEscape = value; }
        public int stringPosition { get => caretPosition; set => caretPosition = value; }
        public int selectionStringAnchorPosition { get => selectionAnchorPosition; set => selectionAnchorPosition = value; }
        public int selectionStringFocusPosition { get => selectionFocusPosition; set => selectionFocusPosition = value; }

        public void MoveToEndOfLine(bool shift, bool ctrl) => MoveTextEnd(shift);
        public void MoveToStartOfLine(bool shift, bool ctrl) => MoveTextStart(shift);
        public void DeactivateInputField(bool clearSelection = false) => base.DeactivateInputField();
        protected void SendOnFocus() => m_OnSelect?.Invoke(m_Text);
        protected void SendOnFocusLost() => m_OnDeselect?.Invoke(m_Text);

        private protected override Graphic TextGraphic => m_TextComponent;
        private protected override void ShowText(string text) { if (m_TextComponent != null) m_TextComponent.text = text; }
        private protected override Func<string, int, char, char> Validator => m_OnValidateInput == null ? null : m_OnValidateInput.Invoke;
        private protected override (UnityEvent<string>, UnityEvent<string>, UnityEvent<string>) Events => (m_OnValueChanged, m_OnSubmit, m_OnEndEdit);
        private protected override string RegexValue => m_RegexValue;
        private protected override CharRule PinRule => CharRule.Digit;
        private protected override void SelectionChanged(bool selected) { if (selected) SendOnFocus(); else SendOnFocusLost(); }
    }
}
