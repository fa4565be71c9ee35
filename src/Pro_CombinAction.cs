/*
 * Shows how many actions a combined action holds and, when editing is allowed, opens that action
 * list through a broadcast event.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pro_CombinAction : Pro_BaseAction
{
	public Text actionCount;
	public SE_actionCombin m_data;

	public override void SetData (SE_BaseAction actionData)
	{
		base.SetData (actionData);
		m_data = actionData as SE_actionCombin;
		// Zero actions shows an empty-list label instead of "0个动作".
		if (m_data.ActionCount == 0) {
			actionCount.text = "动作列表为空";
		}else{
			actionCount.text =  m_data.ActionCount.ToString()+ "个动作";
		}
	}

	public void OnEditorAction ()
	{
		if(!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		EventDispatcher.Broadcast (EventName.EV_ShowActionList, m_data.pActions);
	}
}
