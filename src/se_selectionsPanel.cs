/*
 * A list panel of se_selectionItem rows bound to a List<SE_selectionInfo>. m_items and m_data hold
 * matching entries, and the children of m_list follow m_data's order, which MoveItem and MoveTop
 * depend on when setting sibling indices. At most one row is highlighted, and item_selected hears
 * about changes. Save and external-property calls are forwarded to the rows. While enabled, an
 * action-count event refreshes the optional combined-action label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class se_selectionsPanel : RTBase
{
	[HideInInspector]
	public StoryActionShowPanel m_showPanel;
	public GameObject pfb_selectionItem;
	public RectTransform m_list;
	public Text m_title;

	public Text m_actionTitle;
	public Text m_actionCount;
	public GameObject m_actionsObj;

	public Action<se_selectionItem> item_selected;
	se_selectionItem m_currentItem;
	List<SE_selectionInfo> m_data;
	List<se_selectionItem> m_items = new List<se_selectionItem> ();
	SE_actionCombin m_actionCombin;
	SelectionFlag m_flag = new SelectionFlag ();

	public void SetData (List<SE_selectionInfo> data, SE_actionCombin action,SelectionFlag flag)
	{
		m_data = data;
		m_flag = flag;
		m_actionCombin = action;
		// The action section shows only when a combined action is given.
		m_actionsObj.SetActive (m_actionCombin != null);
		FreshActionCount ();

		var c = m_list.childCount;
		// Existing rows are removed from the end so the child indices still to visit stay valid.
		for (int i=c-1; i>=0; --i) {
			var trans = m_list.GetChild (i);
			if (trans != null) {
				GameObject.DestroyObject (trans.gameObject);
			}
		}	
		m_currentItem = null;
		m_items.Clear ();
		for (int i=0; i<m_data.Count; ++i) {
			var item = _createItem ();
			item.RT.SetParent (m_list);
			item.RT.localScale = Vector2.one;
			item.SetData (m_data [i], m_flag);
			item.m_parent = this;
			item.m_showPanel = m_showPanel;
			m_items.Add (item);
		}
		StoryEditor.Instance.lateUpdateLayout (RT);
	}

	public void FreshActionCount ()
	{
		if (m_actionCombin != null) {
			m_actionCount.text = "" + m_actionCombin.ActionCount + "个";
		}
	}

	public void OnAddClick ()
	{
		// In review mode nothing is added.
		if(m_showPanel.isReview)
		   return;
		var item = _createItem ();
		var m = new SE_selectionInfo ();
		// Each new entry gets a fresh object id from the edit data, which the show panel and
		// OnExtProSaved use to match it.
		m.uuid=StoryEditor.Instance.EditData.ObjectId ();
		m_data.Add (m);
		item.RT.SetParent (m_list);
		item.RT.localScale = Vector2.one;
		item.SetData (m, m_flag);
		item.m_parent = this;
		item.m_showPanel = m_showPanel;
		m_items.Add (item);
		// 显示操作选项
		OnItemSelected (item);
		StoryEditor.Instance.lateUpdateLayout (RT);
	}

	se_selectionItem _createItem ()
	{
		GameObject go = GameObject.Instantiate (pfb_selectionItem);
		go.SetActive (true);
		return go.GetComponent<se_selectionItem> ();
	}

	public void OnItemSelected (se_selectionItem item)
	{
		if (m_currentItem != null) {
			// Choosing the current row again does nothing, so item_selected is not fired twice.
			if (m_currentItem == item)
				return;
			m_currentItem.SetLight (false);
		}
		m_currentItem = item;
		// Passing null clears the highlight without calling item_selected.
		if (m_currentItem != null) {
			m_currentItem.SetLight (true);
			if (item_selected != null) {
				item_selected (m_currentItem);
			}
		}
	}

	public void OnEditActions ()
	{
		if(!StoryEditor.Instance.checkEditAble)
		{
			return;
		}
		EventDispatcher.Broadcast (EventName.EV_ShowActionList, m_actionCombin.pActions);
	}
	public void OnDeleteItem (se_selectionItem item)
	{
		m_items.Remove (item);
		m_data.Remove (item.m_data);
		if (m_showPanel != null) {
			m_showPanel.RemoveItem (item.m_data.uuid);
		}
		// If the deleted row was selected, the selection is cleared and listeners are told with
		// null.
		if (m_currentItem != null && m_currentItem == item) {
			m_currentItem = null;
			if (item_selected != null) {
				item_selected (null);
			}
		}
		GameObject.DestroyObject (item.gameObject);
		StoryEditor.Instance.lateUpdateLayout (RT);
	}

	public void OnSave ()
	{
		for (int i=0,n=m_items.Count; i<n; ++i) {
			m_items [i].OnSave ();
		}
	}

	public bool OnExtProSaved(int uuid,StoryExtralPanel panel)
	{
		// The search stops at the first row that accepts the uuid.
		for (int i=0,n=m_items.Count; i<n; ++i) {
			if(m_items[i].OnExtProSaved(uuid,panel))
				return true;
		}
		return false;
	}

	void OnEnable ()
	{
		// The listener is added here and removed in OnDisable, so counts refresh only while the
		// panel is enabled.
		EventDispatcher.AddListener (EventName.EV_ActionCountChanged, FreshActionCount);
	}

	void OnDisable ()
	{
		EventDispatcher.RemoveListener (EventName.EV_ActionCountChanged, FreshActionCount);
	}

	public void MoveItem (se_selectionItem item, bool up)
	{
		int index = m_data.IndexOf (item.m_data);
		// Moving past either end is ignored.
		if (index == 0 && up) {
			return;
		}
		if (index == m_data.Count - 1 && !up) {
			return;
		}
		m_data.Remove (item.m_data);
		// The sibling index mirrors the new data index. For example, index 2 moved up goes to
		// index 1 in both.
		if (up) {
			m_data.Insert (index - 1, item.m_data);
			item.RT.SetSiblingIndex (index - 1);
		} else {
			m_data.Insert (index + 1, item.m_data);
			item.RT.SetSiblingIndex (index + 1);
		}
	}

	public void MoveTop (se_selectionItem item, bool up)
	{
		int index = m_data.IndexOf (item.m_data);
		if (index == 0 && up) {
			return;
		}
		if (index == m_data.Count - 1 && !up) {
			return;
		}
		m_data.Remove (item.m_data);
		if (up) {
			m_data.Insert (0, item.m_data);
			item.RT.SetSiblingIndex (0);
		} else {
			// Moving down sends the entry to the end of the data and its row to the last place.
			m_data.Add(item.m_data);
			item.RT.SetSiblingIndex (m_data.Count);
		}
	}
}
