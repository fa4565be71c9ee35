/*
 * Edits a screen-shake action with a duration and X and Y shake amounts. Saving stops with a popup
 * if any field is empty. Otherwise each value is parsed and stored as its absolute value, so -3
 * becomes 3.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pro_shakeScreen : Pro_BaseAction {
    public InputField input_time;
    public InputField input_shakeX;
    public InputField input_shakeY;

    SE_actionShakeScreen m_data;

    public override void SetData(SE_BaseAction actionData)
    {
        base.SetData(actionData);
        m_data = actionData as SE_actionShakeScreen;
        input_time.text = m_data.m_shakeTime.ToString();
        input_shakeX.text = m_data.m_shakeX.ToString();
        input_shakeY.text = m_data.m_shakeY.ToString();
    }

    public void OnSave()
    {
        if ( string.IsNullOrEmpty(input_time.text) || string.IsNullOrEmpty(input_shakeX.text) || string.IsNullOrEmpty(input_shakeY.text) )
        {
            StoryEditor.Instance.ShowPopMsg("参数不能为空");
            return;
        }
        // The duration is parsed as a float, while the X and Y amounts are parsed as whole
        // numbers.
        m_data.m_shakeTime = Mathf.Abs(float.Parse(input_time.text));
        m_data.m_shakeX = Mathf.Abs(int.Parse(input_shakeX.text));
        m_data.m_shakeY = Mathf.Abs(int.Parse(input_shakeY.text));
        SaveFinished();
    }
}
