/*
 * Edits a story-jump action: a target id typed as text and a toggle stored as finishReturn. The
 * toggle writes through at once, and the id is written only on save.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Pro_ActionJumpStory : Pro_BaseAction
{
	public InputField m_targetId;
	public Toggle m_return;
	[HideInInspector]
	public SE_actionJumpStory m_data;

	List<SE_BaseAction> m_allItems;
	int m_lastIndex;

	public override void SetData (SE_BaseAction actionData)
	{
		base.SetData (actionData);
		m_data = actionData as SE_actionJumpStory;
		// The UUID is shown as plain decimal text so OnSaveClicked can parse it back.
		m_targetId.text = "" + m_data.targetUUID;
		m_return.isOn = m_data.finishReturn;
	}

	public void OnSaveClicked ()
	{
		// Text that is no whole number keeps the stored target, shown again in the field.
		int targetId;
		if (!int.TryParse (m_targetId.text, out targetId)) {
			targetId = m_data.targetUUID;
			m_targetId.text = "" + targetId;
		}
		m_data.targetUUID = targetId;
		m_data.finishReturn = m_return.isOn;
		SaveFinished ();
	}

	public void OnReturn ()
	{
		// The toggle is written straight into the data when clicked, and SaveFinished is not
		// called here.
		m_data.finishReturn = m_return.isOn;
	}
}
