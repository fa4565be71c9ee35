/*
 * Shows a delay action's delay time in an input field; OnSave parses the field back into the data,
 * leaving it unchanged when the field is empty.
 */
using UnityEngine.UI;

public class Pro_DelayAction : Pro_BaseAction
{
	private SE_actionDelay m_data;

	public InputField m_delay;

	public override void SetData(SE_BaseAction actionData)
	{
		base.SetData(actionData);
		m_data = (actionData as SE_actionDelay);
		m_delay.text = m_data.delayTime.ToString();
	}

	public void OnSave()
	{
		if (!string.IsNullOrEmpty(m_delay.text))
		{
			m_data.delayTime = float.Parse(m_delay.text);
		}
		SaveFinished();
	}
}
