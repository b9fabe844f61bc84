// Stand-in for Unity's Dropdown (and DropdownBase, what it shares with TMP_Dropdown): a list of options (text,
// image), the chosen value shown in the caption, and onValueChanged when the value changes. Show/Hide only open and
// close the list (no item objects are built; the text player chooses with UIPlayer.Choose). A dropdown without a
// caption gets a "Label" child with a Text, as the default dropdown of a scene has.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // What Dropdown and TMP_Dropdown share: the option list (of the class's own OptionData), the value clamped to it
    // (-1 only with a placeholder), the caption showing the chosen option, Show/Hide and the player's choice.
    public abstract class DropdownBase<TOption> : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler where TOption : class
    {
        [SerializeField] RectTransform m_Template;
        [SerializeField] Image m_CaptionImage;
        [SerializeField] Graphic m_Placeholder;
        [SerializeField] Image m_ItemImage;
        [SerializeField] int m_Value;
        [SerializeField] float m_AlphaFadeSpeed = 0.15f;
        bool m_Expanded;

        private protected DropdownBase() { }

        // The class's own parts: its option list, making and reading an option, its onValueChanged and its caption text.
        private protected abstract List<TOption> OptionList { get; set; }
        private protected abstract TOption NewOption(string text, Sprite image);
        private protected abstract (string text, Sprite image) Read(TOption option);
        private protected abstract UnityEvent<int> ValueChanged { get; }
        private protected abstract void ShowCaption(string text);

        public RectTransform template { get => m_Template; set { m_Template = value; RefreshShownValue(); } }
        public Image captionImage { get => m_CaptionImage; set { m_CaptionImage = value; RefreshShownValue(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; RefreshShownValue(); } }
        public Image itemImage { get => m_ItemImage; set { m_ItemImage = value; RefreshShownValue(); } }
        public List<TOption> options { get => OptionList; set { OptionList = value; RefreshShownValue(); } }
        public float alphaFadeSpeed { get => m_AlphaFadeSpeed; set => m_AlphaFadeSpeed = value; }
        public int value { get => m_Value; set => Set(value, true); }
        public bool IsExpanded => m_Expanded;
        public void SetValueWithoutNotify(int input) => Set(input, false);

        void Set(int input, bool sendCallback)
        {
            if (input == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(input, m_Placeholder != null ? -1 : 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback) ValueChanged.Invoke(m_Value);
        }

        // The "Label" child a dropdown without a caption gets.
        private protected GameObject NewLabel()
        {
            var label = new GameObject("Label", typeof(RectTransform));
            label.transform.SetParent(transform, false);
            return label;
        }
        protected override void OnDisable() { m_Expanded = false; base.OnDisable(); }
        internal override void ResetRuntimeState() { base.ResetRuntimeState(); m_Expanded = false; }

        public void RefreshShownValue()
        {
            var data = options.Count > 0 && m_Value >= 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : null;
            var (text, image) = data != null ? Read(data) : (null, null);
            ShowCaption(text ?? "");
            if (m_CaptionImage != null) { m_CaptionImage.sprite = image; m_CaptionImage.enabled = m_CaptionImage.sprite != null; }
            if (m_Placeholder != null) m_Placeholder.enabled = options.Count == 0 || m_Value == -1;
        }

        public void AddOptions(List<TOption> options) { this.options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { foreach (var s in options) this.options.Add(NewOption(s, null)); RefreshShownValue(); }
        public void AddOptions(List<Sprite> options) { foreach (var s in options) this.options.Add(NewOption(null, s)); RefreshShownValue(); }
        public void ClearOptions()
        {
            options.Clear();
            m_Value = m_Placeholder != null ? -1 : 0;
            RefreshShownValue();
        }

        public void Show() { if (IsActive() && IsInteractable()) m_Expanded = true; }
        public void Hide() { m_Expanded = false; }
        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
        public virtual void OnCancel(BaseEventData eventData) => Hide();

        // The player opens the list and picks item n.
        internal string PlayerChoose(int n)
        {
            if (Unusable() is string why) return why;
            if (n < 0 || n >= options.Count) return options.Count == 0 ? "no options" : "no option " + n + " (0.." + (options.Count - 1) + ")";
            Show();
            value = n;
            Hide();
            return null;
        }
    }

    public class Dropdown : DropdownBase<Dropdown.OptionData>
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }
            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] List<OptionData> m_Options = new List<OptionData>();
            public List<OptionData> options { get => m_Options; set => m_Options = value; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] Text m_CaptionText;
        [SerializeField] Text m_ItemText;
        [SerializeField] OptionDataList m_Options = new OptionDataList();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        protected Dropdown() { }

        public Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public Text itemText { get => m_ItemText; set { m_ItemText = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        protected override void Awake() { base.Awake(); if (m_CaptionText == null) m_CaptionText = NewLabel().AddComponent<Text>(); RefreshShownValue(); }
        internal override void ResetRuntimeState() { base.ResetRuntimeState(); m_Options = new OptionDataList { options = m_Options.options.ConvertAll(o => new OptionData(o.text, o.image)) }; }
        private protected override List<OptionData> OptionList { get => m_Options.options; set => m_Options.options = value; }
        private protected override OptionData NewOption(string text, Sprite image) => new OptionData(text, image);
        private protected override (string, Sprite) Read(OptionData option) => (option.text, option.image);
        private protected override UnityEvent<int> ValueChanged => m_OnValueChanged;
        private protected override void ShowCaption(string text) { if (m_CaptionText != null) m_CaptionText.text = text; }
    }
}
