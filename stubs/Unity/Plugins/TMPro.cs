// Stand-in for TextMesh Pro (namespace TMPro); not Unity's code, written from the app's calls.
// Text, input field and dropdown keep their state in serialized fields and fire their events on a change; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected FontStyles m_fontStyle;
        [SerializeField] protected bool m_isRichText = true;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        /// <summary>The text without rich-text tags.</summary>
        public string GetParsedText() => m_isRichText ? System.Text.RegularExpressions.Regex.Replace(m_text, "<[^>]+>", "") : m_text;
    }

    [RequireComponent(typeof(RectTransform))]
    public class TextMeshProUGUI : TMP_Text { }

    public static class TMP_TextUtilities
    {
        /// <summary>Nothing is laid out, so a tap on the text lands after its last character (-1 when it has none).</summary>
        public static int GetCursorIndexFromPosition(TMP_Text textComponent, Vector3 position, Camera camera)
        {
            var t = textComponent != null ? textComponent.text : null;
            return string.IsNullOrEmpty(t) ? -1 : t.Length;
        }
    }

    /// <summary>
    /// An input field. Setting text fires onValueChanged when it changes. It is focused by ActivateInputField (or
    /// Select with an EventSystem); one field is focused at a time; losing focus fires onEndEdit.
    /// A person's typing: TypeText.
    /// </summary>
    public class TMP_InputField : Selectable, ISubmitHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        static TMP_InputField focused;
        [SerializeField] string m_Text = "";
        [SerializeField] TMP_Text m_TextComponent;
        [SerializeField] Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType;
        [SerializeField] InputType m_InputType;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] bool m_ReadOnly;
        [SerializeField] OnChangeEvent m_OnValueChanged = new();
        [SerializeField] SubmitEvent m_OnEndEdit = new();
        bool m_Focused;
        int m_Caret, m_Anchor;

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public TMP_Text textComponent { get => m_TextComponent; set { m_TextComponent = value; ForceLabelUpdate(); } }
        public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; ForceLabelUpdate(); } }
        public ContentType contentType
        {
            get => m_ContentType;
            set
            {
                m_ContentType = value;
                m_InputType = value is ContentType.Password or ContentType.Pin ? InputType.Password : value == ContentType.Autocorrected ? InputType.AutoCorrect : InputType.Standard;
                ForceLabelUpdate();
            }
        }
        public InputType inputType { get => m_InputType; set { m_InputType = value; m_ContentType = ContentType.Custom; ForceLabelUpdate(); } }
        public int characterLimit { get => m_CharacterLimit; set { m_CharacterLimit = Math.Max(0, value); SetText(m_Text, true); } }
        public bool readOnly { get => m_ReadOnly; set => m_ReadOnly = value; }
        public bool isFocused => m_Focused;

        /// <summary>Setting it fires onValueChanged when the value changes (cut to characterLimit when one is set).</summary>
        public string text { get => m_Text; set => SetText(value, true); }
        void SetText(string value, bool sendCallback)
        {
            value ??= "";
            if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
            if (value == m_Text) return;
            m_Text = value;
            m_Caret = Math.Min(m_Caret, value.Length); m_Anchor = Math.Min(m_Anchor, value.Length);
            ForceLabelUpdate();
            if (sendCallback) m_OnValueChanged.Invoke(value);
        }

        public int caretPosition { get => m_Caret; set { m_Caret = Math.Clamp(value, 0, m_Text.Length); m_Anchor = m_Caret; } }
        public int selectionAnchorPosition { get => m_Anchor; set => m_Anchor = Math.Clamp(value, 0, m_Text.Length); }
        public int selectionFocusPosition { get => m_Caret; set => m_Caret = Math.Clamp(value, 0, m_Text.Length); }

        /// <summary>Shows the text in textComponent (masked for passwords) and the placeholder while it is empty.</summary>
        public void ForceLabelUpdate()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_InputType == InputType.Password ? new string('*', m_Text.Length) : m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = m_Text.Length == 0;
        }

        public void ActivateInputField()
        {
            if (m_Focused || !IsActive() || !IsInteractable()) return;
            if (focused != null && focused != this) focused.DeactivateInputField();
            focused = this;
            m_Focused = true;
            m_Caret = m_Anchor = m_Text.Length;
        }
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!m_Focused) return;
            m_Focused = false;
            if (ReferenceEquals(focused, this)) focused = null;
            m_OnEndEdit.Invoke(m_Text);
        }
        public override void OnSelect(BaseEventData eventData) => ActivateInputField();
        public override void OnDeselect(BaseEventData eventData) => DeactivateInputField();
        public virtual void OnSubmit(BaseEventData eventData) => DeactivateInputField();
        protected override void OnDisable() => DeactivateInputField();

        /// <summary>
        /// A person typing: focuses the field, puts in the whole value at once (as a paste; onValueChanged fires if it
        /// differs) and closes the keyboard (onEndEdit fires). Returns false, changing nothing, when the field is
        /// inactive, not interactable or read-only.
        /// </summary>
        public bool TypeText(string value)
        {
            if (!IsActive() || !IsInteractable() || m_ReadOnly) return false;
            ActivateInputField();
            text = value;
            DeactivateInputField();
            return true;
        }
    }

    /// <summary>
    /// A dropdown. value is clamped to the options and fires onValueChanged when it changes; the caption shows the
    /// chosen option's text (a caption label is made on first need when the scene gave none).
    /// </summary>
    public class TMP_Dropdown : Selectable, ISubmitHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;
            [SerializeField] Color m_Color = Color.white;
            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
            public Color color { get => m_Color; set => m_Color = value; }
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public OptionData(Sprite image) { m_Image = image; }
            public OptionData(string text, Sprite image) { m_Text = text; m_Image = image; }
            public OptionData(string text, Sprite image, Color color) { m_Text = text; m_Image = image; m_Color = color; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] TMP_Text m_CaptionText;
        [SerializeField] int m_Value;
        [SerializeField] List<OptionData> m_Options = new();
        [SerializeField] DropdownEvent m_OnValueChanged = new();

        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public TMP_Text captionText
        {
            get
            {
                if (m_CaptionText == null && gameObject != null)
                {
                    var label = new GameObject("Label", typeof(RectTransform));
                    label.transform.SetParent(transform, false);
                    m_CaptionText = label.AddComponent<TextMeshProUGUI>();
                    m_CaptionText.text = m_Options.Count > 0 ? m_Options[Math.Clamp(m_Value, 0, m_Options.Count - 1)].text : "";
                }
                return m_CaptionText;
            }
            set { m_CaptionText = value; RefreshShownValue(); }
        }
        public List<OptionData> options { get => m_Options; set { m_Options = value ?? new List<OptionData>(); RefreshShownValue(); } }

        public int value { get => m_Value; set => Set(value, true); }
        public void SetValueWithoutNotify(int input) => Set(input, false);
        void Set(int input, bool sendCallback)
        {
            int v = m_Options.Count == 0 ? 0 : Math.Clamp(input, 0, m_Options.Count - 1);
            if (v == m_Value) return;
            m_Value = v;
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        public void RefreshShownValue()
        {
            var data = m_Options.Count > 0 ? m_Options[Math.Clamp(m_Value, 0, m_Options.Count - 1)] : null;
            captionText.text = data?.text ?? "";
        }
        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { foreach (var s in options) m_Options.Add(new OptionData(s)); RefreshShownValue(); }
        public void AddOptions(List<Sprite> options) { foreach (var s in options) m_Options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
        public virtual void OnSubmit(BaseEventData eventData) { }
    }
}
