/*
 * Edits a storyFadeToEffect's duration, target alpha and ease type. Alpha is shown as a 0–255
 * integer, while the data stores it as 0–1.
 */
using UnityEngine;
using UnityEngine.UI;

public class se_fadeToEffectPanel : se_baseEffectPanel {
    public InputField timeText;
    public InputField aText;
    public Dropdown easeType;
    public storyFadeToEffect m_data;

    public override void SetData(storyBaseEffect data)
    {
        m_data = data as storyFadeToEffect;
        timeText.text = m_data.time.ToString();
        // For example, a = 0.5 gives 127.5, which truncates to 127.
        aText.text = ((int)(m_data.a * 255)).ToString();

        this.easeType.value = (int)m_data.m_easeType;
    }

    public void OnOkClicked()
    {
        double.TryParse(timeText.text, out m_data.time);
        int val = 0;
        int.TryParse(aText.text, out val);
        // The entry is wrapped before scaling, so 300 becomes 44 and is stored as 44/255, about
        // 0.17.
        val %= 256;
        m_data.a = val / 255.0f;

        this.m_data.m_easeType = (storyBaseEffect.easeType)easeType.value;
    }
}
