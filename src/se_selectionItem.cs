/*
 * One editable row for a selection entry. It shows a still image or a frame animation, the entry
 * text, an optional state dropdown and flag, and counts of handler actions, effects and relations.
 * The effect and relation sub-panels are made once and hidden until chosen. Edits go into the
 * shared SE_selectionInfo, and the parent se_selectionsPanel handles selecting, deleting and
 * moving rows. The show panel previews the entry whenever text, image or effects change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class se_selectionItem : RTBase
{
	[HideInInspector]
	public StoryActionShowPanel m_showPanel;
	
	[HideInInspector]
	public se_selectionsPanel m_parent;
	public Color m_light;
	public Color m_normal;
	public RawImage m_image;
	public InputField m_text;
	public Text m_actionTitle;
	public Text m_effectTitle;
	public Text m_relationTitle;
	public GameObject m_stateObj;
	public Dropdown m_state;
	public Toggle m_flag;
	public GameObject m_pop;
	public InputField m_popText;
	SE_StoryEffectEdit m_effectPanel;
	se_relationEditPanel m_relationPanel;
	/// <summary>
	/// Animation frames for "ani_" paths, cycled by Update; empty means a still image.
	/// </summary>
	List<Texture2D> _imageList = new List<Texture2D> ();

	public SE_selectionInfo m_data;

	void Awake ()
	{
		_initEffectEdit ();
		SetLight (false);
	}

	void _initEffectEdit ()
	{
		// The null check lets both Awake and SetData call this while the sub-panels are built only
		// once.
		if (m_effectPanel == null) {
			GameObject go = GameObject.Instantiate (StoryEditor.Instance.pfb_effectEditor);
			go.SetActive (true);
			m_effectPanel = go.GetComponent<SE_StoryEffectEdit> ();
			m_effectPanel.RT.SetParent (RT);
			m_effectPanel.RT.localScale = Vector2.one;
			// The preview callback obeys the edit lock before playing effects.
			m_effectPanel.m_ReViewClicked = delegate {				
				if(!StoryEditor.Instance.checkEditAble)
				{
					return;
				}
				_OnEffectReview ();
			};
			m_effectPanel.gameObject.SetActive (false);
			// The title reads the count from m_data rather than the callback argument.
			m_effectPanel.EffectCountChanged = delegate(int count) {
				m_effectTitle.text = m_data.m_effects.Count > 0 ? ""+m_data.m_effects.Count+"个缓动效果" : "无缓动效果";
			};

			go = GameObject.Instantiate (StoryEditor.Instance.pfb_relationEditPanel);
			go.SetActive (true);
			m_relationPanel = go.GetComponent<se_relationEditPanel> ();
			m_relationPanel.RT.SetParent (RT);
			m_relationPanel.RT.localScale = Vector2.one;
			m_relationPanel.gameObject.SetActive (false);
			m_relationPanel.RelationCountChanged = delegate(int count) {
				m_relationTitle.text = m_data.m_relations.Count > 0 ? ""+m_data.m_relations.Count+"个关联主角的效果" : "无关联主角的效果";
			};
		}
	}

	void _OnEffectReview ()
	{
		if (m_showPanel != null) {
			// If the previewed object is already running an action, it is only reset and no
			// effects start, so previews do not stack.
			as_selectionItem showItem = m_showPanel.SelectObject<as_selectionItem> (m_data.uuid);
			if (showItem != null) {
				if (showItem.UB.runningAction ()) {
					m_showPanel.ResetSelection (m_data);
				} else {
					m_showPanel.ResetSelection (m_data);
					float t = 0;
					bool hastime = true;
					for (int i=0; i<m_data.m_effects.Count; ++i) {
						var action = m_data.m_effects [i].createUIEffect ();
						if (action != null) {
							showItem.UB.runAction (action);
							float at = 0;
							// The && stops asking for durations once any effect has none, and then
							// no delayed reset is scheduled.
							hastime = hastime && m_data.m_effects [i].actionTime (out at);
							if (hastime && at > t) {
								t = at;
							}
						}
					}
					// The reset waits for the longest effect plus half a second. For example,
					// effects of 1.2 s and 0.8 s reset the preview after 1.7 s.
					if (hastime) {
						AcQueue queue = new AcQueue ();
						queue.addAction (new AcDelayTime (t + 0.5f));
						queue.addAction (new AcCallFuncOAction (delegate(GameObject _obj) {
							if (m_showPanel != null) {
								m_showPanel.ResetSelection (m_data);
							}
						}));
						showItem.UB.runAction (queue);
					}
				}
			}
		}
	}

	public void SetData (SE_selectionInfo data, SelectionFlag flag)
	{
		// The sub-panels must exist before m_effectPanel.SetData below runs.
		_initEffectEdit ();
		m_data = data;
		// From the language version on, the text and info are reloaded from the language table by
		// their ids, which replaces any stored text.
		if (StoryData.s_currentVersion >= StoryData.V_language) {			
			m_data.m_text = CxLanguage.CxLanguage_Editor.Instance.GetText (m_data.m_lanID);
			m_data.m_info = CxLanguage.CxLanguage_Editor.Instance.GetText (m_data.m_infoLangID);
		}
		_imageList.Clear ();
		// A path starting with "ani_" names a folder of numbered frames; any other path is one
		// image.
		if (!m_data.m_path.StartsWith ("ani_")) {
			InitWithImage ();
		} else {
			InitWithImages ();
		}
		m_text.text = m_data.m_text;

		m_stateObj.SetActive (flag.isShowState);
		if (flag.isShowState) {
			m_state.ClearOptions ();
			m_state.AddOptions (SE_Config.ItemStateNames ());
			// The enum value is used directly as the dropdown index.
			m_state.value = (int)m_data.m_itemState;
		}
		m_flag.gameObject.SetActive (flag.isShowFlag);
		if (flag.isShowFlag) {
			m_flag.isOn = m_data.m_flag == 1;
		}

		m_actionTitle.gameObject.SetActive (flag.isShowAction);
		if (flag.isShowAction) {
			m_actionTitle.text = (m_data.m_action.pActions.Count) > 0 ? "" + (m_data.m_action.pActions.Count) + "个处理动作" : "没有处理动作";
		}

		// The info pop-up appears only for the info state.
		m_pop.SetActive (m_data.m_itemState == SE_Config.itemState.state_info);
		if (m_data.m_itemState == SE_Config.itemState.state_info) {
			m_popText.text = m_data.m_info;
		}

		m_effectTitle.text = m_data.m_effects.Count > 0 ? "" + m_data.m_effects.Count + "个缓动效果" : "无缓动效果";
		m_effectPanel.SetData (m_data.m_effects);

		m_relationTitle.gameObject.SetActive(flag.isShowRelation);
		if (flag.isShowRelation) {
			m_relationTitle.text = m_data.m_relations.Count > 0 ? ""+m_data.m_relations.Count+"个关联主角的效果" : "无关联主角的效果";
			// The relation panel gets its data only when relations are shown.
			m_relationPanel.SetData(m_data.m_relations);
		}
	}

	public void SetLight (bool b)
	{
		GetComponent<Image> ().color = b ? m_light : m_normal;
		// Un-highlighting also hides both sub-panels, so only the selected row can have one open.
		if (!b) {
			if (m_effectPanel != null) {
				m_effectPanel.gameObject.SetActive (b);
			}
			if (m_relationPanel != null) {
				m_relationPanel.gameObject.SetActive (false);
			}
		}
		StoryEditor.Instance.lateUpdateLayout (RT);
	}

	public void OnStateChanged ()
	{
		// The state is written through at once so the info pop-up can follow the dropdown.
		m_data.m_itemState = (SE_Config.itemState)m_state.value;
		m_pop.SetActive (m_data.m_itemState == SE_Config.itemState.state_info);
		if (m_data.m_itemState == SE_Config.itemState.state_info) {
			m_popText.text = m_data.m_info;
		}
	}

	public void OnClicked ()
	{
		if (m_parent != null) {
			m_parent.OnItemSelected (this);
		}
	}

	public void OnSave ()
	{
		m_data.m_text = m_text.text;
		m_data.m_lanID = CxLanguage.CxLanguage_Editor.Instance.PublicCheckAdd (m_data.m_text);
		// The info language id is reset unless the visible state is info, which leaves an id only
		// for entries that show info text.
		m_data.m_infoLangID = -1;
		if (m_stateObj.activeSelf) {
			m_data.m_itemState = (SE_Config.itemState)m_state.value;
			if (m_data.m_itemState == SE_Config.itemState.state_info) {
				m_data.m_info = m_popText.text;
				m_data.m_infoLangID = CxLanguage.CxLanguage_Editor.Instance.PublicCheckAdd (m_data.m_info);
			}
		}
		// Hidden controls leave their fields untouched.
		if (m_flag.gameObject.activeSelf) {
			m_data.m_flag = m_flag.isOn ? 1 : 0;
		}
		m_relationPanel.OnSave ();
	}

	public void OnTextChanged ()
	{
		if(!StoryEditor.Instance.checkEditAble)
		{
			// When editing is locked, the typed text is reverted to the stored value.
			m_text.text = m_data.m_text;
			return;
		}
		m_data.m_text = m_text.text;
		if (m_showPanel != null) {
			m_showPanel.ResetSelection (m_data);
		}
	}

	public void OnImageClicked ()
	{
		if(!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		StoryEditor.Instance.GetImage (delegate(string path, int w, int h) {
			m_data.m_path = path;
			_imageList.Clear ();
			// An empty or null path goes to the still-image branch.
			if (string.IsNullOrEmpty (m_data.m_path) || !m_data.m_path.StartsWith ("ani_")) {
				InitWithImage ();
			} else {
				InitWithImages ();
			}
			if (m_showPanel != null) {
				m_showPanel.ResetSelection (m_data);
			}
		});
	}

	void InitWithImages ()
	{
		// Frames are loaded as path/1, path/2 and so on, and the first missing number ends the
		// loop (i = 0).
		var imageName = "Game/image/" + m_data.m_path + "/";
		int i = 1;
		while (i > 0) {
			var img = ResourceManager.Instance.LoadResource<Texture2D> (imageName + i);
			if (img == null) {
				i = 0;
			} else {
				i++;
				_imageList.Add (img);
			}
		}
		if (_imageList.Count > 0) {
			m_image.texture = _imageList [0];
			if (m_image.texture != null) {
				// The longer side keeps scale 1 and the shorter one is scaled down. For example,
				// 200×100 gives (1, 0.5).
				if (m_image.texture.width > m_image.texture.height) {
					m_image.rectTransform.localScale = new Vector2 (1, m_image.texture.height / (float)m_image.texture.width);
				} else {
					m_image.rectTransform.localScale = new Vector2 (m_image.texture.width / (float)m_image.texture.height, 1);
				}
			}
			// The animation restarts from the first frame.
			_imageDelay = 0;
			_imageIndex = 0;
		} else {
			m_image.texture = null;
		}
	}

	void InitWithImage ()
	{
		
		m_image.texture = ResourceManager.Instance.LoadResource<Texture2D> ("Game/image/" + m_data.m_path);
		if (m_image.texture != null) {
			if (m_image.texture.width > m_image.texture.height) {
				m_image.rectTransform.localScale = new Vector2 (1, m_image.texture.height / (float)m_image.texture.width);
			} else {
				m_image.rectTransform.localScale = new Vector2 (m_image.texture.width / (float)m_image.texture.height, 1);
			}
		}
	}

	public void OnEditActions ()
	{
		if(!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		OnClicked ();
		EventDispatcher.Broadcast (EventName.EV_ShowActionList, m_data.m_action.pActions);
	}

	public void OnEditEffect ()
	{
		if(!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		// The row is selected first, which collapses any other row's panels, and then the effect
		// panel is shown in place of the relation panel.
		OnClicked ();
		m_relationPanel.gameObject.SetActive (false);
		m_effectPanel.gameObject.SetActive (true);
		StoryEditor.Instance.lateUpdateLayout (RT);
	}

	public void OnEditRelations ()
	{
		if(!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		OnClicked ();
		m_relationPanel.gameObject.SetActive (true);
		m_effectPanel.gameObject.SetActive (false);
		StoryEditor.Instance.lateUpdateLayout (RT);
	}

	/// <summary>
	/// Time collected toward the next frame and the current frame index, used by Update.
	/// </summary>
	float _imageDelay = 0;
	int _imageIndex = 0;

	void Update ()
	{
		if (_imageList.Count > 0) {
			_imageDelay += Time.deltaTime;
			// Frames advance every third of a second. The loop catches up on long frames, so a 0.8
			// s delta steps two frames and keeps about 0.13 s.
			while (_imageDelay>1f / 3f) {
				_imageDelay -= 1f / 3f;
				_imageIndex++;
			}
			// The modulo keeps the index inside the list, even after a shorter frame set is
			// loaded.
			_imageIndex = _imageIndex % _imageList.Count;
			m_image.texture = _imageList [_imageIndex];
		}
	}

	public bool OnExtProSaved (int uuid, StoryExtralPanel panel)
	{
		// Only the row whose uuid matches takes the panel's layout and font values, and true tells
		// the caller to stop searching.
		if (m_data.uuid == uuid) {
			m_data.m_size = panel.GetSize ();
			m_data.m_pos = panel.GetPos ();
			m_data.m_scale = panel.GetScale ();
			m_data.m_rotate = panel.GetRotate ();
			m_data.m_fontAl = (int)panel.m_al;
			m_data.m_font = panel.GetFontName ();
			m_data.m_fontColor = panel.GetFontColor ();
			m_data.m_fontSize = panel.GetFontSize ();
			return true;
		}
		return false;
	}

	public void OnDeleteClicked ()
	{
		if(!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		// Deletion happens only after the confirmation is answered yes.
		StoryEditor.Instance.ShowMessage ("确定删除这个项吗?",delegate(bool _b) {
			if(_b && m_parent != null)
			{
				m_parent.OnDeleteItem(this);
			}
		},true);
	}

	public void OnMoveClicked (bool up)
	{
		if (m_parent != null) {
			m_parent.MoveItem (this, up);
		}
	}

	public void OnMoveTop (bool up)
	{
		if (m_parent != null) {
			m_parent.MoveTop (this, up);
		}
	}
}
