/*
 * One row in the voice list. SetNull turns it into the "none" row, with no play button and an
 * empty voice name. A click asks the parent to select the row, and play only runs for a row with a
 * voice name.
 */
using UnityEngine;
using UnityEngine.UI;

public class audio_select_item : MonoBehaviour
{
    public Text desc;
    public GameObject play_btn;
    public GameObject m_light;
    [HideInInspector]
    public SE_VoiceSelectPanel m_parent;
    [HideInInspector]
    public string m_voice = string.Empty;

    void Awake()
    {
        // Rows start unhighlighted until the parent selects one.
        SetLight(false);
    }

    public void SetNull(SE_VoiceSelectPanel parent)
    {
        m_parent = parent;
        desc.text = "none";
        play_btn.SetActive(false);
        m_voice = string.Empty;
    }

    public void SetData(string voice, SE_VoiceSelectPanel parent)
    {
        m_parent = parent;
        desc.text = voice;
        m_voice = voice;
    }

    public void OnPlayClicked()
    {
        if(m_parent != null)
        {
            // The "none" row has nothing to play.
            if(!string.IsNullOrEmpty(m_voice))
            {
                m_parent.play(m_voice);
            }
        }
    }

    public void OnClicked()
    {
        if (m_parent != null)
        {
            m_parent.OnItemSelected(this);
        }
    }

    public void SetLight(bool b)
    {
        m_light.SetActive(b);
    }
}
