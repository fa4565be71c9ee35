/*
 * Edits a storyMoveToEffect's duration, target x and y, and ease type. SetData fills the fields
 * from the data, and OnOkClicked writes them back.
 */
using UnityEngine;
using UnityEngine.UI;

public class se_moveToEffectPanel : se_baseEffectPanel
{
    public InputField timeText;
    public InputField xText;
    public InputField yText;
    public Dropdown easeType;
    public storyMoveToEffect m_data;

    public override void SetData(storyBaseEffect data)
    {
        m_data = data as storyMoveToEffect;
        timeText.text = m_data.time.ToString();
        xText.text = m_data.x.ToString();
        yText.text = m_data.y.ToString();

        this.easeType.value = (int)m_data.m_easeType;
    }

    public void OnOkClicked()
    {
        // Each field that fails to parse stores 0 in its value.
        double.TryParse(timeText.text, out m_data.time);
        double.TryParse(xText.text, out m_data.x);
        double.TryParse(yText.text, out m_data.y);

        // The dropdown index is cast directly to the ease enum.
        this.m_data.m_easeType = (storyBaseEffect.easeType)easeType.value;
    }
}
