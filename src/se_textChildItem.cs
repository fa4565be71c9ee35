/*
 * A text child row that loads its text from the language table, updates its own language id as the
 * user types, and copies the font settings from the matching scene text object before the base
 * property handling runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class se_textChildItem : se_baseChildItem
{
	text_child_data _data;
	public InputField m_text;

	public override void SetData (base_child_data data)
	{
		base.SetData (data);
		_data = data as text_child_data;
		if (StoryData.s_currentVersion >= StoryData.V_language) {			
			_data.m_text = CxLanguage.CxLanguage_Editor.Instance.GetText (_data.m_lanID);
		}
		m_text.text = _data.m_text;
	}

	public void OnTextChange ()
	{
		_data.m_text = m_text.text;
		// PrivateChange is given the current id, and its result becomes the row's new language id.
		_data.m_lanID = CxLanguage.CxLanguage_Editor.Instance.PrivateChange (_data.m_lanID,_data.m_text);
		OnDataChanged ();
	}

	public override void UseProterty (StoryExtralPanel panel)
	{
		// The scene object is found by the name "child_" plus the row's uuid.
		as_textItem text = GameObject.Find ("child_" + m_data.uuid).GetComponent<as_textItem> ();
		_data.fontSize = text.m_text.fontSize;
		_data.fontColor.set (text.m_text.color);
		_data.font = FontInstance.Instance.GetFontIndex (text.m_text.font.name);
		_data.m_fontAl = (int)text.m_text.alignment;
		base.UseProterty (panel);
	}
}
