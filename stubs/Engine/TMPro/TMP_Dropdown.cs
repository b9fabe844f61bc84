// Stand-in for TextMeshPro's TMP_Dropdown: as UnityEngine.UI.Dropdown (the logic is DropdownBase's), with a TMP_Text
// caption (a "Label" child with a TextMeshProUGUI is made when none is set) and a colour per option.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : DropdownBase<TMP_Dropdown.OptionData>
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;
            [SerializeField] Color m_Color = Color.white;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }
            public OptionData(string text, Sprite image, Color color) { m_Text = text; m_Image = image; m_Color = color; }
            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
            public Color color { get => m_Color; set => m_Color = value; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] List<OptionData> m_Options = new List<OptionData>();
            public List<OptionData> options { get => m_Options; set => m_Options = value; }
        }

        [SerializeField] TMP_Text m_CaptionText;
        [SerializeField] TMP_Text m_ItemText;
        [SerializeField] OptionDataList m_Options = new OptionDataList();
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        protected TMP_Dropdown() { }

        public TMP_Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public TMP_Text itemText { get => m_ItemText; set { m_ItemText = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        protected override void Awake() { base.Awake(); if (m_CaptionText == null) m_CaptionText = NewLabel().AddComponent<TextMeshProUGUI>(); RefreshShownValue(); }
        internal override void ResetRuntimeState() { base.ResetRuntimeState(); m_Options = new OptionDataList { options = m_Options.options.ConvertAll(o => new OptionData(o.text, o.image, o.color)) }; }
        private protected override List<OptionData> OptionList { get => m_Options.options; set => m_Options.options = value; }
        private protected override OptionData NewOption(string text, Sprite image) => new OptionData(text, image);
        private protected override (string, Sprite) Read(OptionData option) => (option.text, option.image);
        private protected override UnityEvent<int> ValueChanged => m_OnValueChanged;
        private protected override void ShowCaption(string text) { if (m_CaptionText != null) m_CaptionText.text = text; }
    }
}
