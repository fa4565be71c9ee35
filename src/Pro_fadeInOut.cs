/*
 * Edits a fade action with a dropdown of fade types, whose index equals the EFadeType value, and a
 * duration field. An empty time blocks saving with a popup. A negative time is saved as its
 * absolute value, so -1.5 becomes 1.5.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pro_fadeInOut : Pro_BaseAction
{
    public Dropdown drop_type;
    public InputField input_time;
    SE_actionFadeInOut m_data;

    public override void SetData(SE_BaseAction actionData)
    {
        base.SetData(actionData);
        m_data = actionData as SE_actionFadeInOut;
        drop_type.ClearOptions();
        drop_type.AddOptions(SE_Config.FadeNames());
        drop_type.value = (int)m_data.m_fadeType;
        input_time.text = m_data.m_fadeTime.ToString();
    }

    public void OnSave()
    {
        if (string.IsNullOrEmpty(input_time.text))
        {
            StoryEditor.Instance.ShowPopMsg("请输入执行时间");
            return;
        }
        m_data.m_fadeTime = Mathf.Abs(float.Parse(input_time.text));
        m_data.m_fadeType = (SE_Config.EFadeType)drop_type.value;
        SaveFinished();
    }
}
