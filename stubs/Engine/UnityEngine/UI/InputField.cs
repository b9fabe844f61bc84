// Stand-in for Unity's InputField (and InputFieldBase, the editing it shares with TMP_InputField). Text set from code and
// text typed by the player go through characterLimit, the line type and the content type's character
// validation (or onValidateInput); typing replaces the selection one character at a time, firing onValueChanged
// for each, and Enter on a single-line field sends onSubmit then onEndEdit. The label shows the text (masked for
// passwords) and the placeholder shows while the text is empty. Activation happens at the next LateUpdate, as in Unity.
using System;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    internal enum CharRule { None, Digit, Integer, Decimal, Alphanumeric, Name, Regex, EmailAddress, CustomValidator }

    internal static class InputRules
    {
        const string EmailSpecial = "!#$%&'*+-/=?^_`{|}~";
        static bool IsAsciiLetterOrDigit(char c) => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9');

        // The character accepted at position pos of text (the selection already removed), or '\0' when refused.
        public static char Validate(CharRule rule, string text, int pos, char ch, string regex = null)
        {
            text ??= "";
            switch (rule)
            {
                case CharRule.None: case CharRule.CustomValidator: return ch;
                case CharRule.Digit: return ch >= '0' && ch <= '9' ? ch : '\0';
                case CharRule.Integer:
                case CharRule.Decimal:
                {
                    bool signed = text.Length > 0 && text[0] == '-';
                    if (pos == 0 && signed) return '\0';
                    if (ch >= '0' && ch <= '9') return ch;
                    if (ch == '-' && pos == 0 && !signed) return ch;
                    if (rule == CharRule.Decimal && (ch == '.' || ch == ',') && text.IndexOf('.') < 0 && text.IndexOf(',') < 0) return '.';
                    return '\0';
                }
                case CharRule.Alphanumeric: return IsAsciiLetterOrDigit(ch) ? ch : '\0';
                case CharRule.Name:
                {
                    char prev = pos > 0 && pos <= text.Length ? text[pos - 1] : ' ';
                    char next = pos < text.Length ? text[pos] : '\n';
                    if (char.IsLetter(ch))
                    {
                        if (pos == 0 || prev == ' ') return char.ToUpperInvariant(ch);
                        if (prev != '\'') return char.ToLowerInvariant(ch);
                        return ch;
                    }
                    if (ch == '\'') return pos > 0 && prev != ' ' && prev != '\'' && next != '\'' && text.IndexOf('\'') < 0 ? ch : '\0';
                    if (ch == ' ') return pos > 0 && prev != ' ' && prev != '\'' && next != ' ' && next != '\'' ? ch : '\0';
                    return '\0';
                }
                case CharRule.EmailAddress:
                {
                    if (IsAsciiLetterOrDigit(ch)) return ch;
                    if (ch == '@') return text.IndexOf('@') < 0 ? ch : '\0';
                    if (EmailSpecial.IndexOf(ch) >= 0) return ch;
                    if (ch == '.')
                    {
                        char prev = pos > 0 && pos <= text.Length ? text[pos - 1] : ' ';
                        char next = pos < text.Length ? text[pos] : '\n';
                        return prev != '.' && next != '.' ? ch : '\0';
                    }
                    return '\0';
                }
                case CharRule.Regex: return string.IsNullOrEmpty(regex) || Regex.IsMatch(ch.ToString(), regex) ? ch : '\0';
            }
            return ch;
        }
    }

    // What InputField and TMP_InputField share: the text with its caret and selection, the content type's line type,
    // input type and character rule, typed and set text going through them, the label, activation, submit and the
    // player's typing. Each class keeps its own enums, delegate, events and text component; the content, input and
    // line type are held here in InputField's enums (TMP_InputField's have the same members in the same order) and
    // the character validation as the CharRule of the same name.
    public abstract class InputFieldBase : Selectable, IUpdateSelectedHandler, IPointerClickHandler, ISubmitHandler
    {
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] private protected InputField.ContentType m_ContentType = InputField.ContentType.Standard;
        [SerializeField] private protected InputField.InputType m_InputType = InputField.InputType.Standard;
        [SerializeField] char m_AsteriskChar = '*';
        [SerializeField] private protected InputField.LineType m_LineType = InputField.LineType.SingleLine;
        [SerializeField] bool m_HideMobileInput;
        [SerializeField] private protected CharRule m_CharacterValidation = CharRule.None;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] Color m_CaretColor = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
        [SerializeField] bool m_CustomCaretColor;
        [SerializeField] Color m_SelectionColor = new Color(168f / 255f, 206f / 255f, 255f / 255f, 192f / 255f);
        [SerializeField] protected string m_Text = "";
        [SerializeField] float m_CaretBlinkRate = 0.85f;
        [SerializeField] int m_CaretWidth = 1;
        [SerializeField] bool m_ReadOnly;
        [SerializeField] bool m_ShouldActivateOnSelect = true;
        [SerializeField] private protected bool m_OnFocusSelectAll = true, m_ResetOnDeActivation = true, m_RestoreOriginalTextOnEscape = true;
        protected int m_CaretPosition, m_CaretSelectPosition;
        bool m_AllowInput, m_ShouldActivateNextUpdate, m_WasCanceled;
        string m_OriginalText = "";

        private protected InputFieldBase() { }

        // The class's own parts: its text component, its onValidateInput (null when unset), its onValueChanged, onSubmit
        // and onEndEdit, its regexValue, the rule of ContentType.Pin, and what it does as it is selected and deselected.
        private protected abstract Graphic TextGraphic { get; }
        private protected abstract void ShowText(string text);
        private protected abstract Func<string, int, char, char> Validator { get; }
        private protected abstract (UnityEvent<string> changed, UnityEvent<string> submit, UnityEvent<string> endEdit) Events { get; }
        private protected virtual string RegexValue => null;
        private protected virtual CharRule PinRule => CharRule.Integer;
        private protected virtual void SelectionChanged(bool selected) { }

        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);
        public bool isFocused => m_AllowInput;
        public float caretBlinkRate { get => m_CaretBlinkRate; set => m_CaretBlinkRate = value; }
        public int caretWidth { get => m_CaretWidth; set => m_CaretWidth = value; }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public Color caretColor { get => m_CustomCaretColor ? m_CaretColor : (TextGraphic != null ? TextGraphic.color : m_CaretColor); set => m_CaretColor = value; }
        public bool customCaretColor { get => m_CustomCaretColor; set => m_CustomCaretColor = value; }
        public Color selectionColor { get => m_SelectionColor; set => m_SelectionColor = value; }
        public int characterLimit { get => m_CharacterLimit; set { m_CharacterLimit = Math.Max(0, value); UpdateLabel(); } }
        public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
        public bool multiLine => m_LineType != InputField.LineType.SingleLine;
        public char asteriskChar { get => m_AsteriskChar; set { m_AsteriskChar = value; UpdateLabel(); } }
        public bool wasCanceled => m_WasCanceled;
        public bool shouldHideMobileInput { get => m_HideMobileInput; set => m_HideMobileInput = value; }
        public bool shouldActivateOnSelect { get => m_ShouldActivateOnSelect; set => m_ShouldActivateOnSelect = value; }
        public int caretPosition { get => m_CaretSelectPosition; set { selectionAnchorPosition = value; selectionFocusPosition = value; } }
        public int selectionAnchorPosition { get => m_CaretPosition; set => m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length); }
        public int selectionFocusPosition { get => m_CaretSelectPosition; set => m_CaretSelectPosition = Mathf.Clamp(value, 0, m_Text.Length); }

        // The setters of contentType, lineType, inputType and characterValidation.
        private protected void SetContentType(InputField.ContentType value)
        {
            m_ContentType = value;
            switch (m_ContentType)
            {
                case InputField.ContentType.Standard: m_InputType = InputField.InputType.Standard; m_CharacterValidation = CharRule.None; break;
                case InputField.ContentType.Autocorrected: m_InputType = InputField.InputType.AutoCorrect; m_CharacterValidation = CharRule.None; break;
                case InputField.ContentType.IntegerNumber: Single(InputField.InputType.Standard, CharRule.Integer); break;
                case InputField.ContentType.DecimalNumber: Single(InputField.InputType.Standard, CharRule.Decimal); break;
                case InputField.ContentType.Alphanumeric: Single(InputField.InputType.Standard, CharRule.Alphanumeric); break;
                case InputField.ContentType.Name: Single(InputField.InputType.Standard, CharRule.Name); break;
                case InputField.ContentType.EmailAddress: Single(InputField.InputType.Standard, CharRule.EmailAddress); break;
                case InputField.ContentType.Password: Single(InputField.InputType.Password, CharRule.None); break;
                case InputField.ContentType.Pin: Single(InputField.InputType.Password, PinRule); break;
            }
            UpdateLabel();
        }
        void Single(InputField.InputType it, CharRule cv) { m_LineType = InputField.LineType.SingleLine; m_InputType = it; m_CharacterValidation = cv; }
        private protected void SetLineType(InputField.LineType value)
        {
            m_LineType = value;
            if (m_ContentType != InputField.ContentType.Standard && m_ContentType != InputField.ContentType.Autocorrected) m_ContentType = InputField.ContentType.Custom;
        }
        private protected void SetInputType(InputField.InputType value) { m_InputType = value; m_ContentType = InputField.ContentType.Custom; UpdateLabel(); }
        private protected void SetCharacterValidation(CharRule value) { m_CharacterValidation = value; m_ContentType = InputField.ContentType.Custom; }

        protected char Validate(string text, int pos, char ch) => InputRules.Validate(m_CharacterValidation, text, pos, ch, RegexValue);
        char ValidateChar(string text, int pos, char ch)
        {
            var validator = Validator;
            if (validator != null) return validator(text, pos, ch);
            return m_CharacterValidation != CharRule.None ? Validate(text, pos, ch) : ch;
        }

        void SetText(string value, bool sendCallback)
        {
            value ??= "";
            if (m_Text == value) return;
            value = value.Replace("\0", "");
            if (m_LineType == InputField.LineType.SingleLine) value = value.Replace("\n", "").Replace("\t", "");
            if (Validator != null || m_CharacterValidation != CharRule.None)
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

        // One character typed: replaces the selection, through the validation rules and the character limit.
        protected virtual void Append(char input)
        {
            if (m_ReadOnly || !m_AllowInput) return;
            if (m_LineType == InputField.LineType.SingleLine && (input == '\n' || input == '\r' || input == '\t')) return;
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

        protected void SendOnValueChanged() => Events.changed?.Invoke(m_Text);
        protected void SendOnSubmit() => Events.submit?.Invoke(m_Text);
        protected void SendOnEndEdit() => Events.endEdit?.Invoke(m_Text);

        protected void UpdateLabel()
        {
            ShowText(m_InputType == InputField.InputType.Password ? new string(m_AsteriskChar, m_Text.Length) : m_Text);
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
        }
        public void ForceLabelUpdate() => UpdateLabel();

        public void MoveTextEnd(bool shift) { m_CaretSelectPosition = m_Text.Length; if (!shift) m_CaretPosition = m_CaretSelectPosition; }
        public void MoveTextStart(bool shift) { m_CaretSelectPosition = 0; if (!shift) m_CaretPosition = 0; }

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
        public void DeactivateInputField()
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
            SelectionChanged(true);
            if (m_ShouldActivateOnSelect) ActivateInputField();
        }
        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
            SelectionChanged(false);
        }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField(); }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable() && !isFocused) m_ShouldActivateNextUpdate = true; }
        public virtual void OnUpdateSelected(BaseEventData eventData) { }

        // The player's hands: select the field, type over its text, press Enter (single line), then move on.
        internal string PlayerType(string input)
        {
            if (Unusable() is string why) return why;
            if (m_ReadOnly) return "read only";
            Select();
            ActivateNow();
            m_CaretPosition = 0; m_CaretSelectPosition = m_Text.Length;
            if (string.IsNullOrEmpty(input)) DeleteSelection();
            else foreach (var c in input) Append(c);
            if (m_LineType != InputField.LineType.MultiLineNewline && m_AllowInput) { SendOnSubmit(); DeactivateInputField(); }
            var es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject == gameObject && !es.alreadySelecting) es.SetSelectedGameObject(null);
            DeactivateInputField();
            return null;
        }
    }

    public class InputField : InputFieldBase
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class EndEditEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] protected Text m_TextComponent;
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] EndEditEvent m_OnDidEndEdit = new EndEditEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] OnValidateInput m_OnValidateInput;

        protected InputField() { }

        public Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public EndEditEvent onEndEdit { get => m_OnDidEndEdit; set => m_OnDidEndEdit = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public OnValidateInput onValidateInput { get => m_OnValidateInput; set => m_OnValidateInput = value; }
        public ContentType contentType { get => m_ContentType; set => SetContentType(value); }
        public LineType lineType { get => m_LineType; set => SetLineType(value); }
        public InputType inputType { get => m_InputType; set => SetInputType(value); }
        public CharacterValidation characterValidation { get => Enum.Parse<CharacterValidation>(m_CharacterValidation.ToString()); set => SetCharacterValidation(Enum.Parse<CharRule>(value.ToString())); }

        private protected override Graphic TextGraphic => m_TextComponent;
        private protected override void ShowText(string text) { if (m_TextComponent != null) m_TextComponent.text = text; }
        private protected override Func<string, int, char, char> Validator => m_OnValidateInput == null ? null : m_OnValidateInput.Invoke;
        private protected override (UnityEvent<string>, UnityEvent<string>, UnityEvent<string>) Events => (m_OnValueChanged, m_OnSubmit, m_OnDidEndEdit);
    }
}
