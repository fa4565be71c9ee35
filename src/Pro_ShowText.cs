/*
 * Edits a text action: its text, the one-by-one reveal delay, the wait flag and its effects.
 * SetData loads an SE_actionShowText, creates the effect editor the first time it runs, and adds
 * and selects the preview object. OnTextChanged and OnSave push values back into m_data and
 * refresh the preview through ResetText. OnExtProSaved copies layout and font values from the
 * extra property panel. The review button replays the effects on the preview item and, when every
 * effect reports its length, resets it afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pro_ShowText : Pro_BaseAction
{
	public Text m_objectTitle;
	public InputField m_text;
	public Toggle m_onebyone;
	public Toggle m_waitEnd;
	public InputField m_perFontTime;
	[HideInInspector]
	public SE_StoryEffectEdit m_effectPanel;
	
	private SE_actionShowText m_data;

	private void _initEffectEdit()
	{
		if (m_effectPanel == null)
		{
			GameObject pobj = GameObject.Instantiate(StoryEditor.Instance.pfb_effectEditor);
			pobj.SetActive(true);
			m_effectPanel = pobj.GetComponent<SE_StoryEffectEdit>();
			m_effectPanel.RT.SetParent(gameObject.GetComponent<RectTransform>());
			m_effectPanel.RT.localScale = Vector2.one;
			m_effectPanel.RT.pivot = new Vector2(0.5f, 1);
			m_effectPanel.RT.anchorMin = new Vector2(0.5f, 1);
			m_effectPanel.RT.anchorMax = new Vector2(0.5f, 1);
			m_effectPanel.RT.anchoredPosition = new Vector2(0, -570);
			m_effectPanel.m_ReViewClicked = () =>
			{
				if (!StoryEditor.Instance.checkEditAble)
				{
					return;
				}
				_OnEffectReview();
			};
		}
	}

	private void _OnEffectReview()
	{
		// Without a show panel there is nothing to preview.
		as_textItem item = m_showPanel != null ? m_showPanel.SelectObject<as_textItem>(m_data.uuid) : null;
		if(item != null && m_showPanel != null)
		{
			// When runningAction(null) returns true, the item is only reset and the effects are
			// not started again.
			if (item.UB.runningAction(null))
			{
				m_showPanel.ResetText(m_data);
			}
			else
			{
				m_showPanel.ResetText(m_data);
				float maxTime = 0;
				bool haveWaitEnd = true;
				for (int i = 0; i < m_data.m_effects.Count; ++i)
				{
					AcAction act = m_data.m_effects[i].createUIEffect();
					if (act != null)
					{
						item.UB.runAction(act);
						float time = 0;
						// Once any effect cannot report its duration, no automatic reset is
						// queued.
						haveWaitEnd = haveWaitEnd && m_data.m_effects[i].actionTime(out time);
						if(haveWaitEnd)
						{
							if (time > maxTime)
							{
								maxTime = time;
							}
						}
					}
				}
				if (haveWaitEnd)
				{
					AcQueue acs = new AcQueue(); 
					// For example, effects of 0.8 s and 1.5 s give a reset 2.0 s after they start.
					acs.addAction(new AcDelayTime(maxTime + 0.5f));
					acs.addAction(new AcCallFuncOAction((_obj) =>
					{
						if (m_showPanel != null)
						{
							m_showPanel.ResetText(m_data);
						}
					}));
					
					item.UB.runAction(acs);
				}

			}
		}
	}
	public override void SetData(SE_BaseAction actionData)
	{
		base.SetData(actionData);
		_initEffectEdit();
		m_data = actionData as SE_actionShowText;
		// From the language version on, the shown text comes from the stored language ID,
		// replacing m_text.
		if (StoryData.s_currentVersion >= StoryData.V_language)
		{
			m_data.m_text = CxLanguage.CxLanguage_Editor.Instance.GetText(m_data.m_lanID);
		}
		m_objectTitle.text = "文本对象:" + m_data.uuid;
		m_text.text = m_data.m_text;
		m_onebyone.isOn = m_data.m_onebyone;
		m_waitEnd.isOn = m_data.waitEnd;
		// With one-by-one reveal on, a zero delay becomes 0.1; with it off, the delay is forced to
		// 0.
		if (m_data.m_onebyone)
		{
			if (m_data.m_time == 0)
			{
				m_data.m_time = 0.1f;
			}
		}
		else
		{
			m_data.m_time = 0;
		}
		m_perFontTime.text = m_data.m_time.ToString();

		m_effectPanel.SetData(null);
		m_effectPanel.SetData(m_data.m_effects);
		// Outside review mode, the preview object is added, looked up by uuid, and its rect, z
		// rotation and text are broadcast to the extra property panel.
		if (m_showPanel != null && !StoryEditor.Instance.Review)
		{
			//先显示
			m_showPanel.AddText(m_data);
			as_textItem item = m_showPanel.SelectObject<as_textItem>(m_data.uuid);
			if (item != null)
			{
				EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, item.RT,(int)m_data.m_rotate.z, item.m_text);
			}
		}
	}
	public void OnTextChanged()
	{
		if (!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		// Empty input is ignored here; OnSave still stores empty text.
		if (!string.IsNullOrEmpty(m_text.text))
		{
			m_data.m_text = m_text.text;
			if (m_showPanel != null)
			{
				m_showPanel.ResetText(m_data);
			}
		}
	}

	public void OnSave()
	{
		if(!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		//保存文本
		m_data.m_text = m_text.text;
		// The language ID is recomputed from the text on each save.
		m_data.m_lanID = CxLanguage.CxLanguage_Editor.Instance.PublicCheckAdd(m_data.m_text);
		if (m_onebyone.isOn)
		{
			m_data.m_onebyone = true;
			if (string.IsNullOrEmpty(m_perFontTime.text))
			{
				m_perFontTime.text = "0.1";
			}
			// Empty, non-positive or unreadable delay becomes 0.1.
			float time;
			if (!float.TryParse(m_perFontTime.text, out time) || time <= 0)
			{
				m_perFontTime.text = "0.1";
			}
			m_data.m_time = float.Parse(m_perFontTime.text);
		}
		else
		{
			m_data.m_onebyone = false;
			// With reveal off, both the stored delay and the field are set to 0.
			m_data.m_time = 0;
			m_perFontTime.text = "0";
		}
		m_data.waitEnd = m_waitEnd.isOn;
		if (m_showPanel != null)
		{
			m_showPanel.ResetText(m_data);
		}
		SaveFinished();
	}

	public override void OnExtProSaved(StoryExtralPanel panel)
	{
		base.OnExtProSaved(panel);
		if (panel != null)
		{
			// Values are written into m_data only; the preview changes when it is next reset.
			m_data.m_pos = panel.GetPos();
			m_data.m_scale = panel.GetScale();
			m_data.m_rotate = panel.GetRotate();
			m_data.m_size = panel.GetSize();
			m_data.m_fontSize = panel.GetFontSize();
			m_data.m_fontColor = panel.GetFontColor();
			m_data.font = panel.GetFontName();
			m_data.m_fontAl = (int)panel.m_al;
		}
	}
}
