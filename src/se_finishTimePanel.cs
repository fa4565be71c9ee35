/*
 * Edits an SE_FinishTime: a set of toggles picks its finish type by index, and a text field holds
 * its time.
 */
using UnityEngine;
using UnityEngine.UI;

public class se_finishTimePanel : RTBase {
    public Toggle[] m_toggle;
    public InputField input_time;
    SE_FinishTime m_data;

    public void SetData(SE_FinishTime data)
    {
        m_data = data;
        // Toggle i stands for FinishType value i, so the array has to be ordered like the enum.
        m_toggle[(int)m_data.m_type].isOn = true;
        input_time.text = m_data.m_time.ToString();
    }

    public void OnToggleChanged()
    {
        if(m_data != null)
        {
            for (int i = 0; i < m_toggle.Length; i++)
            {
                if (m_toggle[i].isOn)
                {
                    m_data.m_type = (SE_Config.FinishType)i;
                    // The first toggle found on decides the type.
                    break;
                }
            }
        }
    }

    public void OnTimeChange()
    {
        if(string.IsNullOrEmpty(input_time.text))
        {
            // Emptying the field resets both the text and the stored time to 0.
            input_time.text = "0";
            m_data.m_time = 0;
        }
        else
        {
            m_data.m_time = int.Parse(input_time.text);
        }
    }
}
