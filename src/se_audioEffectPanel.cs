/*
 * Edits a storyAudioEffect. SetData copies its loop count and name into the fields, and
 * OnOkClicked writes them back. The voice button lets the user pick a sound through StoryEditor,
 * and the play button plays the chosen name through SoundManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class se_audioEffectPanel : se_baseEffectPanel {
    public Text m_nameText;
    public InputField m_loopText;
    public storyAudioEffect m_data;

    public override void SetData(storyBaseEffect data)
    {
        m_data = data as storyAudioEffect;
        m_loopText.text = m_data.loop.ToString();
        m_nameText.text = m_data.name;
    }
    public void OnOkClicked()
    {
        // Text that does not parse sets loop to 0.
        int.TryParse(m_loopText.text, out m_data.loop);
        m_data.name = m_nameText.text;
    }
    public void OnVoiceClicked()
    {
        StoryEditor.Instance.GetVoice(m_nameText.text, (string _n) => 
        {
            m_nameText.text = _n;
        });
    }
    public void OnPlayClicked()
    {
        if (!string.IsNullOrEmpty(m_nameText.text))
        {
            SoundManager.Instance.LoadAndPlay(m_nameText.text);
        }
    }
}
