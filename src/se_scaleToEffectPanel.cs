/*
 * Edits a storyScaleToEffect's duration, its x, y and z values and its ease type. SetData loads
 * them into the controls, and OnOkClicked parses them back.
 */
using UnityEngine;
using UnityEngine.UI;

public class se_scaleToEffectPanel : se_baseEffectPanel
{
    public InputField timeText;
    public InputField xText;
    public InputField yText;
    public InputField zText;
    public Dropdown easeType;
    public storyScaleToEffect m_data;

    public void OnOkClicked()
    {
        // Any field that is not a number writes 0 into its value.
        double.TryParse(timeText.text, out m_data.time);
        double.TryParse(xText.text, out m_data.x);
        double.TryParse(yText.text, out m_data.y);
        double.TryParse(zText.text, out m_data.z);

        // The dropdown index is cast directly to the ease enum, matching the cast in SetData.
        this.m_data.m_easeType = (storyBaseEffect.easeType)easeType.value;
    }

    public override void SetData(storyBaseEffect data)
    {
        m_data = data as storyScaleToEffect;
        timeText.text = m_data.time.ToString();
        xText.text = m_data.x.ToString();
        yText.text = m_data.y.ToString();
        zText.text = m_data.z.ToString();

        this.easeType.value = (int)m_data.m_easeType;
    }
}
