// Stand-in for TextMeshPro's TMP_InputField: as UnityEngine.UI.InputField (character limit, line type, content type
// validation or onValidateInput, activation at the next LateUpdate), plus TMP's onSelect/onDeselect, which fire when
// the EventSystem selects and deselects the field.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IUpdateSelectedHandler, IPointerClickHandler, ISubmitHandler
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
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] InputType m_InputType = InputType.Standard;
        [SerializeField] char m_AsteriskChar = '*';
        [SerializeField] LineType m_LineType = LineType.SingleLine;
        [SerializeField] int m_LineLimit;
        [SerializeField] bool m_HideMobileInput, m_HideSoftKeyboard;
        [SerializeField] CharacterValidation m_CharacterValidation = CharacterValidation.None;
        [SerializeField] string m_RegexValue = "";
        [SerializeField] float m_GlobalPointSize = 14;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] SelectionEvent m_OnDeselect = new SelectionEvent();
        [SerializeField] TextSelectionEvent m_OnTextSelection = new TextSelectionEvent();
        [SerializeField] TextSelectionEvent m_OnEndTextSelection = new TextSelectionEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] OnValidateInput m_OnValidateInput;
        [SerializeField] Color m_CaretColor = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
        [SerializeField] bool m_CustomCaretColor;
        [SerializeField] Color m_SelectionColor = new Color(168f / 255f, 206f / 255f, 255f / 255f, 192f / 255f);
        [SerializeField] protected string m_Text = "";
        [SerializeField] float m_CaretBlinkRate = 0.85f;
        [SerializeField] int m_CaretWidth = 1;
        [SerializeField] bool m_ReadOnly, m_RichText = true, m_ShouldActivateOnSelect = true;
        [SerializeField] bool m_OnFocusSelectAll = true, m_ResetOnDeActivation = true, m_RestoreOriginalTextOnEscape = true, m_isRichTextEditingAllowed;
        [SerializeField] TMP_FontAsset m_GlobalFontAsset;
        protected int m_CaretPosition, m_CaretSelectPosition;
        bool m_AllowInput, m_ShouldActivateNextUpdate, m_WasCanceled;
        string m_OriginalText = "";

        protected TMP_InputField() { }

        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);
        public bool isFocused => m_AllowInput;
        public float caretBlinkRate { get => m_CaretBlinkRate; set => m_CaretBlinkRate = value; }
        public int caretWidth { get => m_CaretWidth; set => m_CaretWidth = value; }
        public RectTransform textViewport { get => m_TextViewport; set => m_TextViewport = value; }
        public TMP_Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public float pointSize { get => m_GlobalPointSize; set { m_GlobalPointSize = Math.Max(0, value); if (m_TextComponent != null) m_TextComponent.fontSize = m_GlobalPointSize; if (m_Placeholder is TMP_Text p) p.fontSize = m_GlobalPointSize; } }
        public TMP_FontAsset fontAsset { get => m_GlobalFontAsset; set { m_GlobalFontAsset = value; if (m_TextComponent != null) m_TextComponent.font = value; if (m_Placeholder is TMP_Text p) p.font = value; } }
        public Color caretColor { get => m_CustomCaretColor ? m_CaretColor : (m_TextComponent != null ? m_TextComponent.color : m_CaretColor); set => m_CaretColor = value; }
        public bool customCaretColor { get => m_CustomCaretColor; set => m_CustomCaretColor = value; }
        public Color selectionColor { get => m_SelectionColor; set => m_SelectionColor = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public SelectionEvent onSelect { get => m_OnSelect; set => m_OnSelect = value; }
        public SelectionEvent onDeselect { get => m_OnDeselect; set => m_OnDeselect = value; }
        public TextSelectionEvent onTextSelection { get => m_OnTextSelection; set => m_OnTextSelection = value; }
        public TextSelectionEvent onEndTextSelection { get => m_OnEndTextSelection; set => m_OnEndTextSelection = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public OnValidateInput onValidateInput { get => m_OnValidateInput; set => m_OnValidateInput = value; }
        public int characterLimit { get => m_CharacterLimit; set { m_CharacterLimit = Math.Max(0, value); UpdateLabel(); } }
        public ContentType contentType { get => m_ContentType; set { m_ContentType = value; EnforceContentType(); } }
        public LineType lineType
        {
            get => m_LineType;
            set
            {
                m_LineType = value;
                if (m_ContentType != ContentType.Standard && m_ContentType != ContentType.Autocorrected) m_ContentType = ContentType.Custom;
                if (m_TextComponent != null) m_TextComponent.enableWordWrapping = m_LineType != LineType.SingleLine;
            }
        }
        public int lineLimit { get => m_LineLimit; set => m_LineLimit = value; }
        public InputType inputType { get => m_InputType; set { m_InputType = value; m_ContentType = ContentType.Custom; UpdateLabel(); } }
        public CharacterValidation characterValidation { get => m_CharacterValidation; set { m_CharacterValidation = value; m_ContentType = ContentType.Custom; } }
        public string regexValue { get => m_RegexValue; set => m_RegexValue = value; }
        public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
        public bool richText { get => m_RichText; set { m_RichText = value; if (m_TextComponent != null) m_TextComponent.richText = value; } }
        public bool isRichTextEditingAllowed { get => m_isRichTextEditingAllowed; set => m_isRichTextEditingAllowed = value; }
        public bool multiLine => m_LineType != LineType.SingleLine;
        public char asteriskChar { get => m_AsteriskChar; set { m_AsteriskChar = value; UpdateLabel(); } }
        public bool wasCanceled => m_WasCanceled;
        public bool shouldHideMobileInput { get => m_HideMobileInput; set => m_HideMobileInput = value; }
        public bool shouldHideSoftKeyboard { get => m_HideSoftKeyboard; set => m_HideSoftKeyboard = value; }
        public bool shouldActivateOnSelect { get => m_ShouldActivateOnSelect; set => m_ShouldActivateOnSelect = value; }
        public bool onFocusSelectAll { get => m_OnFocusSelectAll; set => m_OnFocusSelectAll = value; }
        public bool resetOnDeActivation { get => m_ResetOnDeActivation; set => m_ResetOnDeActivation = value; }
        public bool restoreOriginalTextOnEscape { get => m_RestoreOriginalTextOnEscape; set => m_RestoreOriginalTextOnEscape = value; }
        public int caretPosition { get => m_CaretSelectPosition; set { selectionAnchorPosition = value; selectionFocusPosition = value; } }
        public int stringPosition { get => caretPosition; set => caretPosition = value; }
        public int selectionAnchorPosition { get => m_CaretPosition; set => m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length); }
        public int selectionFocusPosition { get => m_CaretSelectPosition; set => m_CaretSelectPosition = Mathf.Clamp(value, 0, m_Text.Length); }
        public int selectionStringAnchorPosition { get => selectionAnchorPosition; set => selectionAnchorPosition = value; }
        public int selectionStringFocusPosition { get => selectionFocusPosition; set => selectionFocusPosition = value; }

        void EnforceContentType()
        {
            switch (m_ContentType)
            {
                case ContentType.Standard: m_InputType = InputType.Standard; m_CharacterValidation = CharacterValidation.None; break;
                case ContentType.Autocorrected: m_InputType = InputType.AutoCorrect; m_CharacterValidation = CharacterValidation.None; break;
                case ContentType.IntegerNumber: Single(InputType.Standard, CharacterValidation.Integer); break;
                case ContentType.DecimalNumber: Single(InputType.Standard, CharacterValidation.Decimal); break;
                case ContentType.Alphanumeric: Single(InputType.Standard, CharacterValidation.Alphanumeric); break;
                case ContentType.Name: Single(InputType.Standard, CharacterValidation.Name); break;
                case ContentType.EmailAddress: Single(InputType.Standard, CharacterValidation.EmailAddress); break;
                case ContentType.Password: Single(InputType.Password, CharacterValidation.None); break;
                case ContentType.Pin: Single(InputType.Password, CharacterValidation.Digit); break;
            }
            UpdateLabel();
        }
        void Single(InputType it, CharacterValidation cv) { m_LineType = LineType.SingleLine; m_InputType = it; m_CharacterValidation = cv; }

        protected char Validate(string text, int pos, char ch) => InputRules.Validate((CharRule)Enum.Parse(typeof(CharRule), m_CharacterValidation.ToString()), text, pos, ch, m_RegexValue);
        char ValidateChar(string text, int pos, char ch)
        {
            if (m_CharacterValidation == CharacterValidation.CustomValidator && m_OnValidateInput == null) return ch;
            if (m_OnValidateInput != null) return m_OnValidateInput(text, pos, ch);
            return m_CharacterValidation != CharacterValidation.None ? Validate(text, pos, ch) : ch;
        }

        void SetText(string value, bool sendCallback)
        {
            value ??= "";
            if (m_Text == value) return;
            value = value.Replace("\0", "");
            if (m_LineType == LineType.SingleLine) value = value.Replace("\n", "").Replace("\t", "");
            if (m_OnValidateInput != null || m_CharacterValidation != CharacterValidation.None)
            {
                string built = "";
                int n = m_CharacterLimit > 0 ? Math.Min(m_CharacterLimit, value.Length) : value.Length;
                for (int i = 0; i < n; i++)
                {
                    char c = ValidateChar(built, built.Length, value[i]);
                    if (c != '\0') built += c;
                }
                m_Text = built;
            }
            else m_Text = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
            if (m_CaretPosition > m_Text.Length) m_CaretPosition = m_CaretSelectPosition = m_Text.Length;
            else if (m_CaretSelectPosition > m_Text.Length) m_CaretSelectPosition = m_Text.Length;
            if (sendCallback) SendOnValueChanged();
            UpdateLabel();
        }

        protected virtual void Append(char input)
        {
            if (m_ReadOnly || !m_AllowInput) return;
            if (m_LineType == LineType.SingleLine && (input == '\n' || input == '\r' || input == '\t')) return;
            int start = Math.Min(m_CaretPosition, m_CaretSelectPosition), end = Math.Max(m_CaretPosition, m_CaretSelectPosition);
            start = Mathf.Clamp(start, 0, m_Text.Length); end = Mathf.Clamp(end, start, m_Text.Length);
            string rest = m_Text.Remove(start, end - start);
            char c = ValidateChar(rest, start, input);
            if (c == '\0') return;
            if (m_CharacterLimit > 0 && rest.Length >= m_CharacterLimit)
            {
                if (end > start) { m_Text = rest; m_CaretPosition = m_CaretSelectPosition = start; SendOnValueChanged(); UpdateLabel(); }
                return;
            }
            m_Text = rest.Insert(start, c.ToString());
            m_CaretPosition = m_CaretSelectPosition = start + 1;
            SendOnValueChanged();
            UpdateLabel();
        }
        protected virtual void Append(string input) { foreach (var c in input ?? "") if (c >= ' ' || c == '\t' || c == '\r' || c == '\n') Append(c); }

        void DeleteSelection()
        {
            int start = Math.Min(m_CaretPosition, m_CaretSelectPosition), end = Math.Max(m_CaretPosition, m_CaretSelectPosition);
            if (end <= start || m_ReadOnly) return;
            m_Text = m_Text.Remove(start, Math.Min(end, m_Text.Length) - start);
            m_CaretPosition = m_CaretSelectPosition = start;
            SendOnValueChanged();
            UpdateLabel();
        }

        protected void SendOnValueChanged() => m_OnValueChanged?.Invoke(m_Text);
        protected void SendOnSubmit() => m_OnSubmit?.Invoke(m_Text);
        protected void SendOnEndEdit() => m_OnEndEdit?.Invoke(m_Text);
        protected void SendOnFocus() => m_OnSelect?.Invoke(m_Text);
        protected void SendOnFocusLost() => m_OnDeselect?.Invoke(m_Text);

        protected void UpdateLabel()
        {
            if (m_TextComponent != null)
                m_TextComponent.text = m_InputType == InputType.Password ? new string(m_AsteriskChar, m_Text.Length) : m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }
        public void ForceLabelUpdate() => UpdateLabel();

        public void MoveTextEnd(bool shift) { m_CaretSelectPosition = m_Text.Length; if (!shift) m_CaretPosition = m_CaretSelectPosition; }
        public void MoveTextStart(bool shift) { m_CaretSelectPosition = 0; if (!shift) m_CaretPosition = 0; }
        public void MoveToEndOfLine(bool shift, bool ctrl) => MoveTextEnd(shift);
        public void MoveToStartOfLine(bool shift, bool ctrl) => MoveTextStart(shift);

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_ShouldActivateNextUpdate = true;
        }
        internal void ActivateNow()
        {
            var es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject != gameObject && !es.alreadySelecting) es.SetSelectedGameObject(gameObject);
            m_ShouldActivateNextUpdate = false;
            if (m_AllowInput) return;
            m_AllowInput = true;
            m_OriginalText = m_Text;
            m_WasCanceled = false;
            if (m_OnFocusSelectAll) { m_CaretPosition = 0; m_CaretSelectPosition = m_Text.Length; }
            else m_CaretPosition = m_CaretSelectPosition = m_Text.Length;
            UpdateLabel();
        }
        public void DeactivateInputField(bool clearSelection = false)
        {
            m_ShouldActivateNextUpdate = false;
            if (!m_AllowInput) return;
            m_AllowInput = false;
            if (m_WasCanceled && m_RestoreOriginalTextOnEscape) SetText(m_OriginalText, true);
            SendOnEndEdit();
            if (m_ResetOnDeActivation) m_CaretPosition = m_CaretSelectPosition = 0;
            UpdateLabel();
        }

        protected virtual void LateUpdate()
        {
            if (!m_ShouldActivateNextUpdate) return;
            if (!isFocused && IsActive() && IsInteractable()) ActivateNow();
            m_ShouldActivateNextUpdate = false;
        }

        protected override void OnEnable() { base.OnEnable(); m_Text ??= ""; UpdateLabel(); }
        protected override void OnDisable() { DeactivateInputField(); base.OnDisable(); }
        internal override void ResetRuntimeState() { base.ResetRuntimeState(); m_AllowInput = m_ShouldActivateNextUpdate = m_WasCanceled = false; }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            SendOnFocus();
            if (m_ShouldActivateOnSelect) ActivateInputField();
        }
        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            SendOnFocusLost();
        }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField(); }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable() && !isFocused) m_ShouldActivateNextUpdate = true; }
        public virtual void OnUpdateSelected(BaseEventData eventData) { }

        // The player's hands: select the field, type over its text, press Enter (single line), then move on.
        internal string PlayerType(string input)
        {
            if (!IsActive()) return "not active";
            if (!IsInteractable()) return "not interactable";
            if (m_ReadOnly) return "read only";
            Select();
            ActivateNow();
            m_CaretPosition = 0; m_CaretSelectPosition = m_Text.Length;
            if (string.IsNullOrEmpty(input)) DeleteSelection();
            else foreach (var c in input) Append(c);
            if (m_LineType != LineType.MultiLineNewline && m_AllowInput) { SendOnSubmit(); DeactivateInputField(); }
            var es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject == gameObject && !es.alreadySelecting) es.SetSelectedGameObject(null);
            DeactivateInputField();
            return null;
        }
    }
}
