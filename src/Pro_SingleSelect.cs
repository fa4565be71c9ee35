/*
 * Edits a single-select action using one selection list under m_PanelsList. The list's entries
 * appear in the preview as buttons through AddButton and SelectObject<as_buttonItem>. Clicking an
 * entry records its uuid in m_currentEditUUID and broadcasts EV_SEShowExtPro. Saved extended
 * properties are then handed to the list with that uuid.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pro_SingleSelect : Pro_BaseAction {
	public UnityEngine.RectTransform m_PanelsList;
	se_selectionsPanel m_itemsPanel;
	SE_actionSingleSelect m_data;
	/// <summary>
	/// 0 when nothing is selected, otherwise the uuid of the selected item.
	/// </summary>
	int m_currentEditUUID;

	public override void OnAwake () {
		base.OnAwake ();
		_initPanel ();
	}

	/// <summary>
	/// Runs once, because it is guarded by the null panel. It is reached from both OnAwake and
	/// SetData.
	/// </summary>
	void _initPanel () {
		if (m_itemsPanel == null) {
			if (StoryEditor.Valied) {
				GameObject obj = GameObject.Instantiate (StoryEditor.Instance.pfb_selectionsPanel);
				obj.SetActive (true);
				m_itemsPanel = obj.GetComponent <se_selectionsPanel> ();
				m_itemsPanel.RT.SetParent (m_PanelsList);
				m_itemsPanel.RT.localScale = Vector2.one;
				m_itemsPanel.m_title.text = "单独处理的选项";
				m_itemsPanel.item_selected = (se_selectionItem _item) => { OnItemsClicked (_item); };
				m_itemsPanel.m_showPanel = m_showPanel;
				StoryEditor.Instance.lateUpdateLayout (RT,false);
			}
		}
	}

	/// <summary>
	/// A null item clears the bounds and the extended editor. Otherwise the item is added as a
	/// preview button, and its uuid is recorded only when the button is found.
	/// </summary>
	public void OnItemsClicked(se_selectionItem item) {
		m_currentEditUUID = 0;
		if (item == null) {
			EventDispatcher.Broadcast (EventName.EV_SEHideBounds);
			EventDispatcher.Broadcast<RectTransform,int,Text> (EventName.EV_SEShowExtPro, null, 0, null);
			return;
		}
		m_showPanel.AddButton (item.m_data);
		var showItem = m_showPanel.SelectObject<as_buttonItem> (item.m_data.uuid); 
		if (showItem != null) {
			m_currentEditUUID = item.m_data.uuid;
			EventDispatcher.Broadcast<RectTransform,int,Text> (EventName.EV_SEShowExtPro, showItem.RT, (int)item.m_data.m_rotate.z, showItem.m_text);
		}
	}

	/// <summary>
	/// The list shows the action column only, unlike the single-answer lists.
	/// </summary>
	public override void SetData (SE_BaseAction actionData) {
		_initPanel ();
		base.SetData (actionData);
		m_data = actionData as SE_actionSingleSelect;
		m_itemsPanel.SetData (m_data.m_items, null, new SelectionFlag ().ShowAction ());
		StoryEditor.Instance.lateUpdateLayout (RT,false);
		if (!StoryEditor.Instance.Review && m_showPanel != null) {
			m_showPanel.AddSingleSelect (m_data);
		}
	}

	/// <summary>
	/// err is never filled here, so only the list save and SaveFinished take effect.
	/// </summary>
	public void OnSave() {
		string err = string.Empty;
		m_itemsPanel.OnSave ();
		if (!string.IsNullOrEmpty (err)) {
			StoryEditor.Instance.ShowPopMsg(err);
		}
		SaveFinished ();
	}

	/// <summary>
	/// The uuid is passed on even when it is 0, and the list decides whether it owns it.
	/// </summary>
	public override void OnExtProSaved (StoryExtralPanel panel) {
		base.OnExtProSaved (panel);
		if (m_itemsPanel.OnExtProSaved (m_currentEditUUID, panel)) 
		{
			return;
		}
		Debug.Log ("OnExtProSaved not have object");
	}
}
