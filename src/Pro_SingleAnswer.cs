/*
 * Edits a single-answer action. It builds four sub-panels under m_PanelsList: finish time, player
 * info, a selection list and an error-item list. SetData fills them from SE_actionSingleAnswer
 * and, outside review mode, adds the action to the preview m_showPanel. Clicks in any sub-panel
 * highlight the matching preview object and broadcast EV_SEShowExtPro so the extended property
 * editor can target it. m_currentEditUUID remembers what was picked, so OnExtProSaved can send the
 * saved extended properties back to the sub-panel that owns that object.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pro_SingleAnswer : Pro_BaseAction 
{
	/// <summary>
	/// Container the created sub-panels are parented to. Their creation order in _initPanel fixes
	/// their top-to-bottom order.
	/// </summary>
	public RectTransform m_PanelsList;
	se_playerInfoPanel m_playerPanel;
	se_selectionsPanel m_itemsPanel;
	se_selectionsPanel m_errorItemsPanel;
	se_finishTimePanel m_finishTimePanel;

	SE_actionSingleAnswer m_data;
	/// <summary>
	/// Tracks the object being edited. 0 means nothing, -1 means the player, and a positive value
	/// is the uuid of a selection item in one of the two lists.
	/// </summary>
	int m_currentEditUUID;

	public override void OnAwake ()
	{
		base.OnAwake ();
		_initPanel ();
	}

	/// <summary>
	/// The null check on m_itemsPanel makes this run once, whether it is first reached from OnAwake
	/// or from SetData. If StoryEditor.Valied is false, nothing is created.
	/// </summary>
	void _initPanel()
	{
		if (m_itemsPanel == null) 
		{
			if (StoryEditor.Valied) {
				GameObject obj = GameObject.Instantiate (StoryEditor.Instance.pfb_finishTimePanel);
				obj.SetActive (true);
				m_finishTimePanel = obj.GetComponent <se_finishTimePanel> ();
				m_finishTimePanel.RT.SetParent (m_PanelsList);
				m_finishTimePanel.RT.localScale = Vector2.one;

				obj = GameObject.Instantiate (StoryEditor.Instance.pfb_playerinfoPanel);
				obj.SetActive (true);
				m_playerPanel = obj.GetComponent <se_playerInfoPanel> ();
				m_playerPanel.RT.SetParent (m_PanelsList);
				m_playerPanel.RT.localScale = Vector2.one;
				// The current m_showPanel reference is copied into each sub-panel here, so the
				// sub-panels point at the preview that exists at creation time.
				m_playerPanel.m_showPanel = m_showPanel;
				m_playerPanel.item_selected = (se_playerInfoPanel _item )=>{ OnPlayerInfoClicked (_item); };

				obj = GameObject.Instantiate (StoryEditor.Instance.pfb_selectionsPanel);
				obj.SetActive (true);
				m_itemsPanel = obj.GetComponent <se_selectionsPanel> ();
				m_itemsPanel.RT.SetParent (m_PanelsList);
				m_itemsPanel.RT.localScale = Vector2.one;
				m_itemsPanel.m_title.text = "单独处理的选项";
				m_itemsPanel.item_selected = (se_selectionItem _item) => { OnItemsClicked (_item); };
				m_itemsPanel.m_showPanel = m_showPanel;

				obj = GameObject.Instantiate (StoryEditor.Instance.pfb_selectionsPanel);
				obj.SetActive (true);
				m_errorItemsPanel = obj.GetComponent<se_selectionsPanel> ();
				m_errorItemsPanel.RT.SetParent (m_PanelsList);
				m_errorItemsPanel.RT.localScale = Vector2.one;
				m_errorItemsPanel.m_title.text = "干扰选项";
				m_errorItemsPanel.m_actionTitle.text = "处理动作";
				m_errorItemsPanel.item_selected = (se_selectionItem item) => { OnErrorItemClicked (item); };
				m_errorItemsPanel.m_showPanel = m_showPanel;

				// Re-lays out this panel now that four children were added.
				StoryEditor.Instance.lateUpdateLayout (RT,false);
			}
		}
	}

	/// <summary>
	/// Clearing the error list's selection first keeps at most one list highlighted. A null item
	/// means deselection, which hides the bounds and clears the extended editor. Otherwise the item
	/// is added to the preview and selected. The uuid is recorded only if the preview object is
	/// found. The z rotation is truncated to int, so 45.7 becomes 45.
	/// </summary>
	public void OnItemsClicked(se_selectionItem item)
	{
		m_errorItemsPanel.OnItemSelected (null);
		m_currentEditUUID = 0;
		if (item == null) 
		{
			EventDispatcher.Broadcast (EventName.EV_SEHideBounds);
			EventDispatcher.Broadcast<RectTransform,int,Text> (EventName.EV_SEShowExtPro, null, 0, null);

			return;
		}
		m_showPanel.AddSelection (item.m_data);
		var showItem = m_showPanel.SelectObject<as_selectionItem> (item.m_data.uuid); 
		if (showItem != null) 
		{
			m_currentEditUUID = item.m_data.uuid;
			EventDispatcher.Broadcast<RectTransform,int,Text> (EventName.EV_SEShowExtPro, showItem.RT, (int)item.m_data.m_rotate.z, showItem.m_text);
		}
	}

	/// <summary>
	/// Mirror of OnItemsClicked with the roles of the two lists swapped.
	/// </summary>
	public void OnErrorItemClicked(se_selectionItem item)
	{
		m_itemsPanel.OnItemSelected (null);
		m_currentEditUUID = 0;
		if (item == null) 
		{
			EventDispatcher.Broadcast (EventName.EV_SEHideBounds);
			EventDispatcher.Broadcast<RectTransform,int,Text> (EventName.EV_SEShowExtPro, null, 0, null);
			return;
		}
		m_showPanel.AddSelection (item.m_data);
		var showItem = m_showPanel.SelectObject<as_selectionItem> (item.m_data.uuid); 
		if (showItem != null) 
		{
			m_currentEditUUID = item.m_data.uuid;
			EventDispatcher.Broadcast<RectTransform,int,Text> (EventName.EV_SEShowExtPro, showItem.RT, (int)item.m_data.m_rotate.z, showItem.m_text);
		}
	}

	/// <summary>
	/// Deselects both lists and marks the player (-1) as the edit target even when the preview has
	/// no player. No Text is sent, so only transform properties apply.
	/// </summary>
	public void OnPlayerInfoClicked(se_playerInfoPanel panel)
	{
		m_itemsPanel.OnItemSelected (null);
		m_errorItemsPanel.OnItemSelected (null);
		m_showPanel.AddPlayer (panel.m_data);
		m_currentEditUUID = -1;
		if (m_showPanel.m_player != null) {
			EventDispatcher.Broadcast<RectTransform,int,Text> (EventName.EV_SEShowExtPro, m_showPanel.m_player.RT, (int)panel.m_data.m_rotate.z,  null);
		}
	}

	/// <summary>
	/// Panels are created first because the fills below dereference them. Both lists get the
	/// relation flag. The item list also shows actions, while the error list shows state and also
	/// receives m_errorAction. In review mode the preview is left untouched.
	/// </summary>
	public override void SetData (SE_BaseAction actionData)
	{
		_initPanel ();
		base.SetData (actionData);
		m_data = actionData as SE_actionSingleAnswer;
		m_finishTimePanel.SetData (m_data.m_finishTime);
		m_playerPanel.SetData (m_data.m_player);
		m_itemsPanel.SetData (m_data.m_items, null, new SelectionFlag ().ShowAction ().ShowRelation ());
		m_errorItemsPanel.SetData(m_data.m_errorItems , m_data.m_errorAction , new SelectionFlag ().ShowState ().ShowRelation ());
		StoryEditor.Instance.lateUpdateLayout (RT,false);
		if (!StoryEditor.Instance.Review && m_showPanel != null) 
		{
			m_showPanel.AddSingleAnswer (m_data);
		}
	}

	/// <summary>
	/// Only the player panel returns a message, and it is shown as a popup if not empty.
	/// SaveFinished runs in every case.
	/// </summary>
	public void OnSave()
	{
		string info = string.Empty;
		info += m_playerPanel.OnSave();
		m_itemsPanel.OnSave ();
		m_errorItemsPanel.OnSave ();
		if (!string.IsNullOrEmpty (info)) 
		{
			StoryEditor.Instance.ShowPopMsg(info);
		}
		SaveFinished ();
	}

	/// <summary>
	/// A positive uuid is offered to the item list and then the error list, stopping at the first
	/// one that claims it. The value -1 goes to the player panel. A value of 0, or a uuid neither
	/// list claims, is only logged.
	/// </summary>
	public override void OnExtProSaved (StoryExtralPanel panel)
	{
		base.OnExtProSaved (panel);
		if (m_currentEditUUID > 0) 
		{
			if (m_itemsPanel.OnExtProSaved (m_currentEditUUID, panel)) 
			{
				return;
			}
			if (m_errorItemsPanel.OnExtProSaved (m_currentEditUUID, panel)) 
			{
				return;
			}
		} 
		else if (m_currentEditUUID == -1) 
		{
			m_playerPanel.OnExtProSaved (panel);
			return;
		}
		Debug.Log ("OnExtProSaved not have object");
	}
}
