/*
 * Edits a typed-text action: SetData loads an SE_actionShowDDText into the widgets and builds one
 * row per text line, and OnSave writes the widget values back. SetData must run before any
 * handler, since each one works on m_data. Row edits and deletions rebuild m_data.m_texts from the
 * non-empty rows and refresh the preview through m_showPanel.ResetDDText. Only OnSave also
 * rewrites m_langIDs, the typing delay, the wait flag and the voice. Position, size and font
 * values come in through OnExtProSaved from the extra property panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Pro_ShowDDText : Pro_BaseAction
{
	public Text m_subTitle;
	public InputField m_time;
	public Text m_voice;
	public GameObject pfb_item;
	public RectTransform m_list;
	public Toggle m_endWait;
	public Text m_exampleText;

	private SE_actionShowDDText m_data;
	/// <summary>
	/// Rows shown under m_list, in display order. OnAddClick, OnDeleteItem and SetData keep this
	/// list in step with the row objects they create or destroy.
	/// </summary>
	private List<se_ddTextItem> m_items = new List<se_ddTextItem>();

	public void OnSave()
	{
		if(!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		// An empty or non-positive delay falls back to 0.1 before it is stored. For example, "-2"
		// parses to -2, so the field is reset to "0.1" and m_time becomes 0.1.
		if (string.IsNullOrEmpty(m_time.text))
		{
			m_time.text = "0.1";
		}
		float time = float.Parse(m_time.text);
		if (time <= 0)
		{
			m_time.text = "0.1";
		}
		m_data.m_time = float.Parse(m_time.text);
		m_data.waitEnd = m_endWait.isOn;
		m_data.m_voice = m_voice.text;
		// Both lists are rebuilt together, so index i of m_texts pairs with index i of m_langIDs.
		// Blank rows are dropped: three rows with an empty middle one save two entries.
		m_data.m_texts.Clear();
		m_data.m_langIDs.Clear();
		for (int i = 0; i < m_items.Count; ++i)
		{
			if(m_items[i] != null && !string.IsNullOrEmpty(m_items[i].m_text.text))
			{
				string t = m_items[i].m_text.text;
				m_data.m_texts.Add(t);
				m_data.m_langIDs.Add(CxLanguage.CxLanguage_Editor.Instance.PublicCheckAdd(t));
			}
		}
		if (m_showPanel != null)
		{
			m_showPanel.ResetDDText(m_data);
		}
		SaveFinished();
	}
	public void OnAddClick()
	{
		GameObject pobj = GameObject.Instantiate(pfb_item);
		pobj.SetActive(true);
		se_ddTextItem comp = pobj.GetComponent<se_ddTextItem>();
		comp.RT.SetParent(m_list);
		comp.RT.localScale = Vector2.one;
		comp.m_text.text = string.Empty;
		// The row keeps a reference back to this panel.
		comp.m_parent = this;
		m_items.Add(comp);
	}
	public void OnDeleteItem(se_ddTextItem item)
	{
		m_items.Remove(item);
		GameObject.DestroyObject(item.gameObject);
		// Only m_texts is rebuilt here; m_langIDs stays as it was until the next OnSave.
		m_data.m_texts.Clear();
		for (int i = 0; i < m_items.Count; ++i)
		{
			if (m_items[i] != null && !string.IsNullOrEmpty(m_items[i].m_text.text))
			{
				m_data.m_texts.Add(m_items[i].m_text.text);
			}
		}
		if (m_showPanel != null)
		{
			m_showPanel.ResetDDText(m_data);
		}
	}
	public void OnTextChanged()
	{
		m_data.m_texts.Clear();
		for (int i = 0; i < m_items.Count; ++i)
		{
			if (m_items[i] != null && !string.IsNullOrEmpty(m_items[i].m_text.text))
			{
				m_data.m_texts.Add(m_items[i].m_text.text);
			}
		}
		if (m_showPanel != null)
		{
			m_showPanel.ResetDDText(m_data);
		}
	}
	
	public override void SetData(SE_BaseAction actionData)
	{
		base.SetData(actionData);
		m_data = actionData as SE_actionShowDDText;
		// From the language version on, the display texts are regenerated from the stored language
		// IDs, replacing whatever m_texts held.
		if (StoryData.s_currentVersion >= StoryData.V_language)
		{
			m_data.m_texts.Clear();
			for (int i = 0; i < m_data.m_langIDs.Count; ++i)
			{
				m_data.m_texts.Add(CxLanguage.CxLanguage_Editor.Instance.GetText(m_data.m_langIDs[i]));
			}
		}
		m_subTitle.text = "模拟电脑打字对象:" + m_data.uuid;
		m_endWait.isOn = m_data.waitEnd;
		m_voice.text = m_data.m_voice;
		
		m_exampleText.font = FontInstance.Instance.GetFont(m_data.font);
		m_exampleText.alignment = (TextAnchor)m_data.m_fontAl;
		m_exampleText.color = m_data.m_fontColor.color();
		m_exampleText.fontSize = m_data.m_fontSize;
		
		if (m_data.m_time <= 0)
		{
			m_data.m_time = 0.1f;
		}
		m_time.text = m_data.m_time.ToString();
		// Old rows are destroyed before new ones are built from m_texts, so calling SetData again
		// does not duplicate rows.
		for (int i = 0; i < m_items.Count; ++i)
		{
			if (m_items[i] != null)
			{
				GameObject.DestroyObject(m_items[i].gameObject);
			}
		}
		m_items.Clear();
		for (int i = 0; i < m_data.m_texts.Count; ++i)
		{
			GameObject pobj = GameObject.Instantiate(pfb_item);
			pobj.SetActive(true);
			se_ddTextItem comp = pobj.GetComponent<se_ddTextItem>();
			comp.RT.SetParent(m_list);
			comp.RT.localScale = Vector2.one;
			comp.m_text.text = m_data.m_texts[i];
			comp.m_parent = this;
			m_items.Add(comp);
		}
		// Outside review mode, the preview object is added and then looked up by uuid. Its rect,
		// its z rotation and the sample text are then broadcast for the extra property panel.
		if (m_showPanel != null && !StoryEditor.Instance.Review)
		{
			//先显示
			m_showPanel.AddDDText(m_data);
			as_ddTextItem item = m_showPanel.SelectObject<as_ddTextItem>(m_data.uuid);
			if (item != null)
			{
				EventDispatcher.Broadcast<RectTransform,int, Text>(EventName.EV_SEShowExtPro, item.RT,(int)item.m_data.m_rotate.z, m_exampleText);
			}
		}
	}

	public override void OnExtProSaved(StoryExtralPanel panel)
	{
		base.OnExtProSaved(panel);
		if (panel != null)
		{
			m_data.m_pos = panel.GetPos();
			m_data.m_scale = panel.GetScale();
			m_data.m_rotate = panel.GetRotate();
			m_data.m_size = panel.GetSize();
			
			m_data.m_fontSize = panel.GetFontSize();
			m_data.m_fontColor = panel.GetFontColor();
			m_data.font = panel.GetFontName();
			m_data.m_fontAl = (int)panel.m_al;
			if (m_showPanel != null)
			{
				m_showPanel.ResetDDText(m_data);
			}
		}
	}
	#region Voice
	public void OnVoiceClicked()
	{
		// The chosen voice only updates the label; m_data.m_voice picks it up on OnSave.
		StoryEditor.Instance.GetVoice(m_voice.text, (v) => { m_voice.text = v; });
	}
	public void OnPlay()
	{
		if (!string.IsNullOrEmpty(m_voice.text))
		{
			SoundManager.Instance.LoadAndPlay(m_voice.text, 1, false);
		}
	}
	#endregion
}
