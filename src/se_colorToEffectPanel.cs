/*
 * Edits a storyColorToEffect's duration, target color and ease type. SetData fills the controls
 * and OnOkClicked writes them back. Clicking the color swatch opens StoryEditor's color picker.
 */
using UnityEngine;
using UnityEngine.UI;

public class se_colorToEffectPanel : se_baseEffectPanel
{
    public InputField timeText;
    public Image m_colorImage;
    public Dropdown easeType;

    public storyColorToEffect m_data;

    public override void SetData(storyBaseEffect data)
    {
        m_data = data as storyColorToEffect;
        timeText.text = m_data.time.ToString();
        m_colorImage.color = m_data.color.color();

        // The dropdown index and the ease enum value map one to one in both directions.
        this.easeType.value = (int)m_data.m_easeType;
    }

    public void OnOkClicked()
    {
        // A duration that does not parse is stored as 0.
        double.TryParse(timeText.text, out m_data.time);
        m_data.color.set(m_colorImage.color);

        this.m_data.m_easeType = (storyBaseEffect.easeType)easeType.value;
    }

    public void OnColorImageClicked()
    {
        StoryEditor.Instance.GetColor(m_colorImage.color, delegate (Color c)
        {
            m_colorImage.color = c;
        });
    }
}
