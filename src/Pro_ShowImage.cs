/*
 * Edits an image action, including its text, the one-by-one reveal, the wait flag, effects and
 * child objects. SetData fills the widgets, lists the story's other image actions in a dropdown
 * and loads a preview texture. A path starting with "ani_" loads a numbered frame sequence that
 * OnUpdate cycles through; any other path loads a single texture. The effect editor is created the
 * first time SetData runs, and its review button plays the effects on the preview item.
 * OnDropChanged can copy another image action's content into this one by writing it to bytes and
 * reading them back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Pro_ShowImage : Pro_BaseAction
{
	public Text m_objectTitle;
	public Text m_childCount;
	public InputField m_text;
	public Toggle m_onebyone;
	public Toggle m_waitEnd;
	public InputField m_perFontTime;
	public RawImage m_image;
	public Dropdown m_imageList;
	[HideInInspector]
	public SE_StoryEffectEdit m_effectPanel;

	/// <summary>
	/// Dropdown index currently applied, used to ignore reselecting the same option.
	/// </summary>
	private int m_lastIndex;
	private SE_actionShowImage m_data;
	private float _imageDelay;
	private int _imageIndex;
	/// <summary>
	/// Parallel to the dropdown options. Index 0 holds null for the first option, which stands for
	/// a new image.
	/// </summary>
	private List<SE_actionShowImage> m_imageDataList = new List<SE_actionShowImage>();
	/// <summary>
	/// Frames of an "ani_" sequence. The list is empty for a single image, and an empty list stops
	/// the animation in OnUpdate.
	/// </summary>
	private List<Texture2D> _imageList = new List<Texture2D>();

	private void _initEffectEdit()
	{
		// Only the first call creates the editor; later calls reuse it.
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
			// Pinned to the top centre of this panel, 570 units down.
			m_effectPanel.RT.anchoredPosition = new Vector2(0, -570);
			m_effectPanel.m_ReViewClicked = () => 
			{
				if(!StoryEditor.Instance.checkEditAble)
				{
					return;
				}
				_OnEffectReview(); 
			};
		}
	}
	public void OnImageClicked()
	{
		if(!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		StoryEditor.Instance.GetImage((str, w, h) => {
			m_data.m_path = str;
			_imageList.Clear();
			// A path starting with "ani_" loads a frame sequence. An empty path goes through
			// InitWithImage, which then loads the bare image folder path.
			if (!string.IsNullOrEmpty(str))
			{
				if (!m_data.m_path.StartsWith("ani_"))
				{
					InitWithImage();
				}
				else
				{
					InitWithImages();
				}
			}
			else
			{
				InitWithImage();
			}
			if (m_showPanel != null)
			{
				m_showPanel.ResetImage(m_data);
			}
		});
	}
	private void _OnEffectReview()
	{
		// Without a show panel there is nothing to preview.
		as_imageItem item = m_showPanel != null ? m_showPanel.SelectObject<as_imageItem>(m_data.uuid) : null;
		if (item != null && m_showPanel != null)
		{
			// When runningAction(null) returns true, the item is only reset and the effects are
			// not started again.
			if (item.UB.runningAction(null))
			{
				m_showPanel.ResetImage(m_data);
			}
			else
			{
				m_showPanel.ResetImage(m_data);
				float maxTime = 0;
				bool haveWaitEnd = true;
				for (int i = 0; i < m_data.m_effects.Count; ++i)
				{
					AcAction act = m_data.m_effects[i].createUIEffect();
					if (act != null)
					{
						item.UB.runAction(act);
						float time = 0;
						// Once any effect cannot report its duration, haveWaitEnd stays false and
						// no automatic reset is queued.
						haveWaitEnd = haveWaitEnd && m_data.m_effects[i].actionTime(out time);
						if(haveWaitEnd)
						{
							if(time > maxTime)
							{
								maxTime = time;
							}
						}
					}
				}
				// The reset is queued 0.5 s after the longest effect. For example, effects of 1.2
				// s and 2.0 s give a reset after 2.5 s.
				if (haveWaitEnd)
				{
					AcQueue acs = new AcQueue(); 
					acs.addAction(new AcDelayTime(maxTime + 0.5f));
					acs.addAction(new AcCallFuncOAction((_obj) =>
					{
						if (m_showPanel != null)
						{
							m_showPanel.ResetImage(m_data);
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
		m_data = actionData as SE_actionShowImage;
		if (StoryData.s_currentVersion >= StoryData.V_language)
		{
			m_data.m_text = CxLanguage.CxLanguage_Editor.Instance.GetText(m_data.m_lanID);
		}
		if (m_imageList != null)
		{
			m_imageList.ClearOptions();
			m_imageDataList.Clear();
			m_imageDataList.Add(null);
			m_lastIndex = 0;
			List<string> names = new List<string>();
			names.Add("新建图片");
			var allItems = StoryEditor.Instance.GetCurentAllItems();
			for (int i = 0; i < allItems.Count; ++i)
			{
				// Every other image action in the current story becomes an option. One that shares
				// this object's uuid becomes the selected index.
				if (allItems[i].actionType == SE_Config.ActionType.show_image && !allItems[i].Equals(m_data))
				{
					SE_actionShowImage p = allItems[i] as SE_actionShowImage;
					if (p.uuid == m_data.uuid)
					{ //这个选项
						m_lastIndex = m_imageDataList.Count;
					}
					m_imageDataList.Add(p);
					names.Add(p.uuid.ToString());
				}
			}
			m_imageList.AddOptions(names);
			m_imageList.value = m_lastIndex;
		}
		m_objectTitle.text = "图片对象:" + m_data.uuid;
		m_text.text = m_data.m_text;
		m_image.texture = null;
		m_onebyone.isOn = m_data.m_onebyone;
		// With one-by-one reveal on, a zero delay becomes 0.1; with it off, the delay is stored as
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
		m_waitEnd.isOn = m_data.waitEnd;
		if (m_data.m_childObjects.Count > 0)
		{
			m_childCount.text = string.Empty + m_data.m_childObjects.Count + "个子组件";
		}
		else
		{
			m_childCount.text = "没有子组件";
		}
		m_effectPanel.SetData(null);
		m_effectPanel.SetData(m_data.m_effects);
		_imageList.Clear();
		if (!m_data.m_path.StartsWith("ani_"))
		{
			InitWithImage();
		}
		else
		{
			InitWithImages();
		}
		if (m_showPanel != null && !StoryEditor.Instance.Review)
		{
			//先显示
			m_showPanel.AddImage(m_data);
			as_imageItem item = m_showPanel.SelectObject<as_imageItem>(m_data.uuid);
			if (item != null)
			{
				EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, item.RT, (int)m_data.m_rotate.z, item.m_text);
			}
		}
	}

	void InitWithImages()
	{
		// Frames load as base/1, base/2 and so on until the first missing one. If 1, 2 and 3 exist
		// and 4 is missing, three frames are kept; setting index to 0 ends the loop.
		string baseName = "Game/image/" + m_data.m_path + "/";
		int index = 1;
		while (index > 0)
		{
			Texture2D t = ResourceManager.Instance.LoadResource<Texture2D>(baseName + index);
			if (t == null)
			{
				index = 0;
			}
			else
			{
				index++;
				_imageList.Add(t);
			}
		}
		if (_imageList.Count > 0)
		{
			m_image.texture = _imageList[0];
			if (m_image.texture != null)
			{
				// Scales the longer side to 1 and the other side by the aspect ratio. A 200×100
				// texture gives (1, 0.5); a 100×200 texture gives (0.5, 1).
				if (m_image.texture.width > m_image.texture.height)
				{
					m_image.rectTransform.localScale = new Vector2(1, (float)m_image.texture.height / m_image.texture.width);
				}
				else
				{
					m_image.rectTransform.localScale = new Vector2((float)m_image.texture.width / m_image.texture.height, 1);
				}
			}
			_imageDelay = 0;
			_imageIndex = 0;
		}
		else
		{
			m_image.texture = null;
		}
	}
	void InitWithImage()
	{
		m_image.texture = ResourceManager.Instance.LoadResource<Texture2D>("Game/image/" + m_data.m_path);
		if (m_image.texture != null)
		{
			if (m_image.texture.width > m_image.texture.height)
			{
				m_image.rectTransform.localScale = new Vector2(1, (float)m_image.texture.height / m_image.texture.width);
			}
			else
			{
				m_image.rectTransform.localScale = new Vector2((float)m_image.texture.width / m_image.texture.height, 1);
			}
		}
	}

	public void OnDropChanged()
	{
		if (m_showPanel != null && !StoryEditor.Instance.Review)
		{
			// SetData sets the dropdown to m_lastIndex, so a change that carries that same value
			// returns here without rebuilding.
			if (m_imageList.value == m_lastIndex)
			{
				return;
			}
			//先移除
			m_showPanel.RemoveAllItems();
			m_lastIndex = m_imageList.value;
			if (m_imageList.value == 0)
			{
				// Option 0 gives this action a fresh object ID and reloads the panel.
				m_data.uuid = StoryEditor.Instance.EditData.ObjectId();
				SetData(m_data);
			}
			else
			{
				// These action-level fields are saved before the copy and restored after it, so
				// readBytes only replaces the object's content taken from the chosen action.
				int actionUUID = m_data.actionUUID;
				bool ispAction = m_data.ispAction;
				string desc = m_data.desc;
				string otherInfo = m_data.otherInfo;
				bool waitEnd = m_data.waitEnd;
				BitRecover bits = new BitRecover();
				bits.StartBytes();
				m_imageDataList[m_lastIndex].writeBytes(bits);
				byte[] bs = bits.EndBytes();
				bits = new BitRecover();
				bits.StartRead(bs);
				m_data.readBytes(bits);
				m_data.actionUUID = actionUUID;
				m_data.ispAction = ispAction;
				m_data.desc = desc;
				m_data.otherInfo = otherInfo;
				m_data.waitEnd = waitEnd;
				SetData(m_data);
			}
		}
	}

	public override void OnUpdate()
	{
		base.OnUpdate();
		if (_imageList.Count > 0)
		{
			_imageDelay += Time.deltaTime;
			// Frames advance once per third of a second, about 3 per second. The modulo wraps the
			// index: with 4 frames, index 5 becomes 1.
			while (_imageDelay > 0.33333333f)
			{
				_imageDelay -= 0.33333333f;
				_imageIndex ++;
			}
			_imageIndex %= _imageList.Count;
			m_image.texture = _imageList[_imageIndex];
		}
	}
	public void OnTextChanged()
	{
		if(!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		// Empty text is not pushed to the preview here, while OnSave stores the text even when it
		// is empty.
		if (!string.IsNullOrEmpty(m_text.text))
		{
			m_data.m_text = m_text.text;
			if (m_showPanel != null)
			{
				m_showPanel.ResetImage(m_data);
			}
		}
	}
		
	public void OnSave()
	{
		if(!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		if (m_onebyone.isOn)
		{
			m_data.m_onebyone = true;
			if (string.IsNullOrEmpty(m_perFontTime.text))
			{
				m_perFontTime.text = "0.1";
			}
			// Same fallback as the typing delay: empty, non-positive or unreadable becomes 0.1.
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
			m_data.m_time = 0;
			m_perFontTime.text = "0";
		}

		//保存文本
		m_data.m_text = m_text.text;
		// The language ID is refreshed from the current text on every save.
		m_data.m_lanID = CxLanguage.CxLanguage_Editor.Instance.PublicCheckAdd(m_data.m_text);
		m_data.waitEnd = m_waitEnd.isOn;

		if (m_showPanel != null)
		{
			// On save the preview is re-added with AddImage, and the extra property panel is sent
			// the item again.
			m_showPanel.AddImage(m_data);
			as_imageItem item = m_showPanel.SelectObject<as_imageItem>(m_data.uuid);
			if (item != null)
			{
				EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, item.RT, (int)m_data.m_rotate.z, item.m_text);
			}
		}
		SaveFinished();
	}

	public void OnEditChildObject()
	{
		if(!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		if (m_showPanel != null)
		{
			as_baseItem item = m_showPanel.SelectObject<as_baseItem>(m_data.uuid);
			if (item != null)
			{
				// Sends the preview item and the child list to whatever handles child-object
				// editing.
				EventDispatcher.Broadcast<as_baseItem, List<base_child_data>>(EventName.EV_SEShowChildObject, item, m_data.m_childObjects);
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
			m_data.m_font = panel.GetFontName();
			m_data.m_fontAl = (int)panel.m_al;
		}
	}
}
