/*
 * Edits the duration of a storyDelayEffect: SetData shows it, and OnOkClicked parses it back,
 * storing 0 when the text is not a number.
 */
using UnityEngine;
using UnityEngine.UI;

public class se_delayEffectPanel : se_baseEffectPanel {
    public InputField timeText;
    public storyDelayEffect m_data;

    public override void SetData(storyBaseEffect data)
    {
        m_data = data as storyDelayEffect;
        timeText.text = m_data.time.ToString();
    }

    public void OnOkClicked()
    {
        double.TryParse(timeText.text, out m_data.time);
    }
}
