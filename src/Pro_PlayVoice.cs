/*
 * Edits a sound-play action: a background toggle, a wait-for-end toggle, a loop count and the
 * chosen sound name. Background mode forces a loop of -1 and no waiting, and a negative loop count
 * also turns waiting off. OnBgChanged hides the wait and loop controls while background is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pro_PlayVoice : Pro_BaseAction
{
    public Toggle m_bg;
    public Toggle m_wait;
    public InputField m_loops;
    public Text m_voice;

    SE_actionVoicePlay m_data;

    public override void SetData(SE_BaseAction actionData)
    {
        base.SetData(actionData);
        m_data = actionData as SE_actionVoicePlay;
        m_bg.isOn = m_data.m_bg;
        m_wait.isOn = m_data.waitEnd;
        m_loops.text = string.Empty+m_data.loop;
        // An empty stored name shows a prompt in place of a sound name.
        m_voice.text = m_data.voice.Length == 0 ? "选择音效" : m_data.voice;
        OnBgChanged();
    }

    public void OnSave()
    {
        m_data.m_bg = m_bg.isOn;
        if(m_bg.isOn)
        {
            m_data.waitEnd = false;
            // Background sounds always store a loop of -1 and never wait.
            m_data.loop = -1;
        }
        else
        {
            // Text that is no whole number keeps the stored loop count, shown again in the field.
            int loops;
            if(!int.TryParse(m_loops.text, out loops))
            {
                loops = m_data.loop;
                m_loops.text = string.Empty + loops;
            }
            // A negative count, such as a typed -1, saves no waiting and also unticks the wait
            // toggle.
            m_data.waitEnd = (loops<0)? false : m_wait.isOn;
            if(loops <0 && m_wait.isOn)
            {
                m_wait.isOn = false;
            }
            m_data.loop = loops;
        }
        // The label's prompt, shown while no sound is chosen, is no sound name.
        m_data.voice = m_voice.text == "选择音效" || m_voice.text == "请选择音效" ? string.Empty : m_voice.text;
        SaveFinished();
    }


    public void OnBgChanged()
    {
        m_wait.gameObject.SetActive(!m_bg.isOn);
        m_loops.gameObject.SetActive(!m_bg.isOn);
        if(m_bg.isOn)
        {
            m_wait.isOn = false;
            // Writes -1 into the hidden loop field, so switching background off again parses -1
            // and keeps waiting off until a count is typed.
            m_loops.text = string.Empty + -1;
        }
        else
        {
            int loops = int.Parse(m_loops.text);
            if(loops <0)
            {
                m_wait.isOn = false;
            }
        }
    }

    public void OnWaitEndChanged()
    {
        // Turning waiting on clears background, because a background save always stores no
        // waiting.
        if(m_wait.isOn && m_bg.isOn)
        {
            m_bg.isOn = false;
        }
    }

    public void OnSelectVoice()
    {
        if(!StoryEditor.Instance.checkEditAble)
        {
            return;
        }
        // Passes the current label to GetVoice; the callback writes the chosen name back into the
        // label.
        StoryEditor.Instance.GetVoice(m_voice.text, (v) =>
          {
              // An empty result shows a prompt.
              m_voice.text = v.Length > 0 ? v : "请选择音效";
          });
    }

    public void OnPlay()
    {
        if(!string.IsNullOrEmpty(m_voice.text))
        {
            SoundManager.Instance.LoadAndPlay(m_voice.text, 1, false);
        }
    }
}
