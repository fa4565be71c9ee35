// Stand-in for the Unity engine: the UI components (namespace UnityEngine.UI). Nothing is drawn;
// each keeps the values the scripts set and read, and Graphic's fades run over frame time.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        Color m_color = Color.white;
        float m_alpha = 1;
        // A running fade: from, to, time taken so far and its length.
        Color m_fadeFrom, m_fadeTo;
        float m_fadeTime, m_fadeLength = -1;

        public virtual Color color { get { return m_color; } set { m_color = value; } }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        // The alpha that fades set on top of the colour (Unity keeps it on the canvas renderer).
        internal float crossFadeAlpha { get { return m_alpha; } }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            StartFade(new Color(m_color.r, m_color.g, m_color.b, alpha), duration, true);
        }
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            StartFade(targetColor, duration, useAlpha);
        }
        void StartFade(Color to, float duration, bool useAlpha)
        {
            m_fadeFrom = new Color(m_color.r, m_color.g, m_color.b, m_alpha);
            m_fadeTo = useAlpha ? to : new Color(to.r, to.g, to.b, m_alpha);
            m_fadeTime = 0;
            m_fadeLength = duration;
            if (duration <= 0) Apply(1);
            else Debug.Log(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: fade to alpha {1:0.##} over {2:0.##} s", name, m_fadeTo.a, duration));
        }
        void Apply(float t)
        {
            Color c = Color.Lerp(m_fadeFrom, m_fadeTo, t);
            m_alpha = c.a;
            m_color = new Color(c.r, c.g, c.b, m_color.a);
            if (t >= 1) m_fadeLength = -1;
        }
        internal override void Tick(float dt)
        {
            if (m_fadeLength <= 0) return;
            m_fadeTime += dt;
            Apply(Mathf.Clamp01(m_fadeTime / m_fadeLength));
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        // No glyphs: every character is as wide as the font size.
        public float preferredWidth { get { return text.Length * fontSize; } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Image : MaskableGraphic { }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
    }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        bool m_isOn;
        // What the prefab wires, set by the host through Engine.WireToggle: the toggle's group, and
        // the script method that onValueChanged calls.
        [SerializeField, HideInInspector] internal ToggleGroup m_group;
        [SerializeField, HideInInspector] internal MonoBehaviour m_onValueChanged;
        [SerializeField, HideInInspector] internal string m_onValueChangedMethod;

        // In a group, a toggle turned on turns the others off, and the one that is on stays on.
        public bool isOn
        {
            get { return m_isOn; }
            set
            {
                if (m_isOn == value || (!value && m_group != null && !m_group.m_toggles.Exists(t => t != this && t.m_isOn))) return;
                m_isOn = value;
                if (value && m_group != null) foreach (Toggle t in m_group.m_toggles) if (t != this) t.isOn = false;
                if (m_onValueChanged != null) Engine.Call(m_onValueChanged, m_onValueChangedMethod);
            }
        }
    }

    public class ToggleGroup : Behaviour
    {
        [SerializeField] internal List<Toggle> m_toggles = new List<Toggle>();
    }

    public class Slider : Selectable
    {
        float m_value;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public bool wholeNumbers { get; set; }
        public float value
        {
            get { return m_value; }
            set { float v = Mathf.Clamp(value, minValue, maxValue); m_value = wholeNumbers ? (float)System.Math.Round(v) : v; }
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, IntegerNumber, DecimalNumber, Alphanumeric }
        public string text { get; set; } = "";
        public ContentType contentType { get; set; }
        public bool isFocused { get { return EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject; } }
    }

    public class Dropdown : Selectable
    {
        [System.Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        [SerializeField] List<OptionData> m_options = new List<OptionData>();
        int m_value;
        public Text captionText;
        public List<OptionData> options { get { return m_options; } }
        public int value
        {
            get { return m_value; }
            set { m_value = m_options.Count == 0 ? 0 : Mathf.Clamp(value, 0, m_options.Count - 1); RefreshShownValue(); }
        }
        public void ClearOptions() { m_options.Clear(); m_value = 0; RefreshShownValue(); }
        public void AddOptions(List<string> options)
        {
            foreach (string o in options) m_options.Add(new OptionData(o));
            RefreshShownValue();
        }
        public void AddOptions(List<OptionData> options) { m_options.AddRange(options); RefreshShownValue(); }
        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = m_options.Count > m_value ? m_options[m_value].text : "";
        }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        // Nothing scrolls by itself here, so there is no movement to stop.
        public void StopMovement() { }
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    // Fits the width of its object to the preferred width of the text on it, after LateUpdate, as
    // Unity's layout does before the frame is drawn.
    public class ContentSizeFitter : Behaviour
    {
        internal override void Tick(float dt)
        {
            Text text = GetComponent<Text>();
            if (enabled && text != null && transform is RectTransform rt) rt.sizeDelta = new Vector2(text.preferredWidth, rt.sizeDelta.y);
        }
    }

    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
