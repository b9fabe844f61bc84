// Stand-in for Unity's InputField (and the character rules shared with TMP_InputField). Text set from code and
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

    public class InputField : Selectable, IUpdateSelectedHandler, IPointerClickHandler, ISubmitHandler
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
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] InputType m_InputType = InputType.Standard;
        [SerializeField] char m_AsteriskChar = '*';
        [SerializeField] LineType m_LineType = LineType.SingleLine;
        [SerializeField] bool m_HideMobileInput;
        [SerializeField] CharacterValidation m_CharacterValidation = CharacterValidation.None;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();
        [SerializeField] EndEditEvent m_OnDidEndEdit = new EndEditEvent();
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] OnValidateInput m_OnValidateInput;
        [SerializeField] Color m_CaretColor = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
        [SerializeField] bool m_CustomCaretColor;
        [SerializeField] Color m_SelectionColor = new Color(168f / 255f, 206f / 255f, 255f / 255f, 192f / 255f);
        [SerializeField] protected string m_Text = "";
        [SerializeField] float m_CaretBlinkRate = 0.85f;
        [SerializeField] int m_CaretWidth = 1;
        [SerializeField] bool m_ReadOnly;
        [SerializeField] bool m_ShouldActivateOnSelect = true;
        protected int m_CaretPosition, m_CaretSelectPosition;
        bool m_AllowInput, m_ShouldActivateNextUpdate, m_WasCanceled;
        string m_OriginalText = "";

        protected InputField() { }

        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);
        public bool isFocused => m_AllowInput;
        public float caretBlinkRate { get => m_CaretBlinkRate; set => m_CaretBlinkRate = value; }
        public int caretWidth { get => m_CaretWidth; set => m_CaretWidth = value; }
        public Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
        public Color caretColor { get => m_CustomCaretColor ? m_CaretColor : (m_TextComponent != null ? m_TextComponent.color : m_CaretColor); set => m_CaretColor = value; }
        public bool customCaretColor { get => m_CustomCaretColor; set => m_CustomCaretColor = value; }
        public Color selectionColor { get => m_SelectionColor; set => m_SelectionColor = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public EndEditEvent onEndEdit { get => m_OnDidEndEdit; set => m_OnDidEndEdit = value; }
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
            }
        }
        public InputType inputType { get => m_InputType; set { m_InputType = value; m_ContentType = ContentType.Custom; UpdateLabel(); } }
        public CharacterValidation characterValidation { get => m_CharacterValidation; set { m_CharacterValidation = value; m_ContentType = ContentType.Custom; } }
        public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
        public bool multiLine => m_LineType != LineType.SingleLine;
        public char asteriskChar { get => m_AsteriskChar; set { m_AsteriskChar = value; UpdateLabel(); } }
        public bool wasCanceled => m_WasCanceled;
        public bool shouldHideMobileInput { get => m_HideMobileInput; set => m_HideMobileInput = value; }
        public bool shouldActivateOnSelect { get => m_ShouldActivateOnSelect; set => m_ShouldActivateOnSelect = value; }
        public int caretPosition { get => m_CaretSelectPosition; set { selectionAnchorPosition = value; selectionFocusPosition = value; } }
        public int selectionAnchorPosition { get => m_CaretPosition; set => m_CaretPosition = Mathf.Clamp(value, 0, m_Text.Length); }
        public int selectionFocusPosition { get => m_CaretSelectPosition; set => m_CaretSelectPosition = Mathf.Clamp(value, 0, m_Text.Length); }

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
                case ContentType.Pin: Single(InputType.Password, CharacterValidation.Integer); break;
            }
            UpdateLabel();
        }
        void Single(InputType it, CharacterValidation cv) { m_LineType = LineType.SingleLine; m_InputType = it; m_CharacterValidation = cv; }

        CharRule Rule => m_CharacterValidation switch
        {
            CharacterValidation.Integer => CharRule.Integer, CharacterValidation.Decimal => CharRule.Decimal,
            CharacterValidation.Alphanumeric => CharRule.Alphanumeric, CharacterValidation.Name => CharRule.Name,
            CharacterValidation.EmailAddress => CharRule.EmailAddress, _ => CharRule.None
        };
        protected char Validate(string text, int pos, char ch) => InputRules.Validate(Rule, text, pos, ch);
        char ValidateChar(string text, int pos, char ch)
        {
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

        // One character typed: replaces the selection, through the validation rules and the character limit.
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
        protected void SendOnEndEdit() => m_OnDidEndEdit?.Invoke(m_Text);

        protected void UpdateLabel()
        {
            if (m_TextComponent != null)
                m_TextComponent.text = m_InputType == InputType.Password ? new string(m_AsteriskChar, m_Text.Length) : m_Text;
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
            m_CaretPosition = 0; m_CaretSelectPosition = m_Text.Length;
            UpdateLabel();
        }
        public void DeactivateInputField()
        {
            m_ShouldActivateNextUpdate = false;
            if (!m_AllowInput) return;
            m_AllowInput = false;
            if (m_WasCanceled) SetText(m_OriginalText, true);
            SendOnEndEdit();
            m_CaretPosition = m_CaretSelectPosition = 0;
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

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); if (m_ShouldActivateOnSelect) ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField(); }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable() && !isFocused) m_ShouldActivateNextUpdate = true; }
        public virtual void OnUpdateSelected(BaseEventData eventData) { }

        // The player's hands: select the field, type over its text, then press Enter (single line) and move on.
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
