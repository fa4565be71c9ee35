/*
 * Edits a title-change action: the text is loaded from the language table by id and saved back as
 * text plus a language id from PublicCheckAdd.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pro_ChangeTitle : Pro_BaseAction
{
	public InputField m_title;
	SE_actionChangeTitle m_data;

	public override void SetData (SE_BaseAction actionData)
	{
		base.SetData (actionData);
		m_data = actionData as SE_actionChangeTitle;
		if (StoryData.s_currentVersion >= StoryData.V_language) {			
			m_data.m_text = CxLanguage.CxLanguage_Editor.Instance.GetText (m_data.m_lanID);
		}
		m_title.text = m_data.m_text;
	}

	public void OnSave ()
	{
		m_data.m_text = m_title.text;
		// The id is derived from the text on every save.
		m_data.m_lanID = CxLanguage.CxLanguage_Editor.Instance.PublicCheckAdd (m_data.m_text);
		SaveFinished ();
	}
}
