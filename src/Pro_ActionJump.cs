/*
 * Edits a jump action by choosing its target from a dropdown of the current main actions. SetData
 * builds the options and selects the option for the stored target UUID. OnTargetIndexChanged
 * remembers the user's pick. OnSaveClicked maps the picked option back to an action UUID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Pro_ActionJump : Pro_BaseAction
{
	public Dropdown m_target;

	[HideInInspector]
	public SE_actionJump m_data;

	List<SE_BaseAction> m_allItems;
	int m_lastIndex;

	public override void SetData (SE_BaseAction actionData)
	{
		base.SetData (actionData);
		m_data = actionData as SE_actionJump;

		// A null is put at slot 0 so list indices line up with dropdown options, where option 0 is
		// the prompt. For example, actions with UUIDs 5 and 9 become [null, 5, 9], so a stored
		// target of 9 gives m_lastIndex 2.
		m_allItems = StoryEditor.Instance.GetCurrentMainItems ();
		m_allItems.Insert (0, null);
		var strs = new List<string> ();
		strs.Add ("请选择要跳转到的动作");
		m_lastIndex = 0;
		for (int i=1; i<m_allItems.Count; ++i) {
			SE_BaseAction m = m_allItems [i]; 
			if (m_data.targetUUID > 0) {
				if (m.actionUUID == m_data.targetUUID) {
					m_lastIndex = i;
				}
			}
			strs.Add ("跳转到动作id:" + m.actionUUID + " " + m.ActionTypeName);
		}
		m_target.ClearOptions ();
		m_target.AddOptions (strs);
		// A stored target that no current action matches is reported and cleared, so the dropdown
		// falls back to the prompt.
		if (m_data.targetUUID > 0 && m_lastIndex == 0) {
			StoryEditor.Instance.ShowMessage("当前选择的动作已经不存在:"+m_data.targetUUID);
			m_data.targetUUID = 0;
			m_lastIndex = 0;
		}
		m_target.value = m_lastIndex;
	}

	public void OnTargetIndexChanged ()
	{
		// When editing is locked, the dropdown is put back to the last accepted index.
		if(!StoryEditor.Instance.checkEditAble)
		{
			m_target.value = m_lastIndex;
			return;
		}
		Debug.Log ("object selected");
		m_lastIndex = m_target.value;
	}

	public void OnSaveClicked ()
	{
		if(!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		// Option 0 is the prompt and holds no action, so saving it is refused.
		if (m_target.value == 0) {
			StoryEditor.Instance.ShowPopMsg("请选择有效的跳转动作");
			return;
		}
		m_data.targetUUID = 0;
		if (m_target.value != 0) {
			m_data.targetUUID = m_allItems [m_target.value].actionUUID;
		}
		SaveFinished ();
	}
}
