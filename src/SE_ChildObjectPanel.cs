/*
 * Edits the child objects of a preview item (m_mainItem) as a stack of child lists. Show pushes a
 * list, clearing the stack first when firsh is set. OnReturnClicked pops one, and when none remain
 * it hides the panel and broadcasts EV_SEChildObjectFinish. Selecting a row finds its preview
 * object by the name "child_" plus uuid and broadcasts EV_SEShowExtPro and EV_SEShowBount. After
 * OnUseProperty applies saved properties, the reselection is deferred to the next Update.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SE_ChildObjectPanel : MonoBehaviour {
	public GameObject pfb_comitem;
	public GameObject pfb_imageItem;
	public GameObject pfb_textItem;
	public Dropdown m_drop;
	public RectTransform m_list;
	[HideInInspector]
	public as_baseItem m_mainItem;
	as_baseItem m_currentShowItem;
	se_baseChildItem m_currentItem;
	List<List<base_child_data>> m_datas = new List<List<base_child_data>> ();
	/// <summary>
	/// Set by OnUseProperty and consumed once in Update.
	/// </summary>
	bool _updateItem;

	/// <summary>
	/// Options are added in enum order from 0 to count-1, so a dropdown index equals its E_Type
	/// value.
	/// </summary>
	void Awake () {
		m_drop.ClearOptions ();
		List<string> _names = new List<string> ();
		for (int i = 0; i < (int)base_child_data.E_Type.count; i++) {
			_names.Add (base_child_data.GetName((base_child_data.E_Type)i));
		}
		m_drop.AddOptions (_names);
	}

	/// <summary>
	/// Needs at least one level on the stack. The panel is refreshed even if Create returns null.
	/// m_mainItem redraws its children so the preview matches.
	/// </summary>
	public void OnAddClicked() {
		var type = (base_child_data.E_Type)m_drop.value;
		var data = base_child_data.Create (type);
		if (data != null) {
			data.asNewAction ();
			m_datas [m_datas.Count - 1].Add (data);
		}
		FreshPanel ();
		if (m_mainItem != null) {
			m_mainItem.FreshChildObjects ();
		}
	}

	public void Show (List<base_child_data> data,bool firsh = false) {
		EventDispatcher.Broadcast<RectTransform,int,Text> (EventName.EV_SEShowExtPro, null, 0,null);
		if (firsh) {
			m_datas.Clear ();
		}
		m_datas.Add (data);
		FreshPanel ();
	}

	/// <summary>
	/// Popping the last level ends child editing and drops m_mainItem.
	/// </summary>
	public void OnReturnClicked() {
		m_datas.RemoveAt (m_datas.Count - 1);
		if (m_datas.Count > 0)
		{
			FreshPanel ();
		}
		else
		{
			m_mainItem = null;
			gameObject.SetActive(false);
			EventDispatcher.Broadcast (EventName.EV_SEChildObjectFinish);
		}
	}

	/// <summary>
	/// Resets the type dropdown and rebuilds rows from the top list. The row and preview selection
	/// are cleared because the old rows are destroyed.
	/// </summary>
	void FreshPanel() {
		m_drop.value = 0;
		var _datas = m_datas [m_datas.Count - 1];
		int count = m_list.childCount;
		for (int i = count - 1; i >= 0;i--) {
			Transform tran = m_list.GetChild (i);
			if (tran != null) {
				DestroyObject (tran.gameObject);
			}
		}
		m_currentItem = null;
		m_currentShowItem = null;
		for (int i = 0; i < _datas.Count; i++) {
			var data = _datas [i];
			var item = _createItem (data.m_type);
			item.RT.SetParent (m_list);
			item.RT.localScale = Vector2.one;
			item.m_parent = this;
			item.SetData (data);
		}
	}

	/// <summary>
	/// Maps image, text and com to their prefabs. Any other type yields null.
	/// </summary>
	se_baseChildItem _createItem (base_child_data.E_Type t) {
		if (base_child_data.E_Type.image == t) {
			return GameObject.Instantiate (pfb_imageItem).GetComponent<se_imageChildItem> ();
		}
		if (base_child_data.E_Type.text == t) {
			return GameObject.Instantiate (pfb_textItem).GetComponent<se_textChildItem> ();
		}
		if (base_child_data.E_Type.com == t) {
			return GameObject.Instantiate (pfb_comitem).GetComponent<se_comChildItem> ();
		}
		return null;
	}

	/// <summary>
	/// Text children send their as_textItem RT and Text. Image and com children send only the
	/// RectTransform. Bounds are shown only when the preview object named "child_" plus uuid
	/// exists.
	/// </summary>
	public void OnItemSelected(se_baseChildItem item) {
		if (m_currentItem != null) {
			m_currentItem.SetLight (false);
		}
		EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
		m_currentItem = item;
		m_currentShowItem = null;
		if (m_currentItem != null) {
			m_currentItem.SetLight (true);
			var showItem = GameObject.Find ("child_" + m_currentItem.m_data.uuid);
			if (showItem != null) {
				if (m_currentItem.m_data.m_type == base_child_data.E_Type.image || m_currentItem.m_data.m_type == base_child_data.E_Type.com) {
					EventDispatcher.Broadcast<RectTransform,int,Text> (EventName.EV_SEShowExtPro, showItem.GetComponent<RectTransform>(), (int)m_currentItem.m_data.rotate.z, null);
				} else if (m_currentItem.m_data.m_type == base_child_data.E_Type.text) {
					as_textItem text_item = showItem.GetComponent<as_textItem> ();
					EventDispatcher.Broadcast<RectTransform,int,Text> (EventName.EV_SEShowExtPro, text_item.RT, (int)m_currentItem.m_data.rotate.z, text_item.m_text);
				}
				m_currentShowItem = showItem.GetComponent<as_baseItem> ();
			}
		}
		if (m_currentShowItem != null) {
			EventDispatcher.Broadcast<string> (EventName.EV_SEShowBount,m_currentShowItem.name);
		}
	}

	/// <summary>
	/// Removes by data from the top list, then refreshes both this panel and the preview item.
	/// </summary>
	public void OnDelete(se_baseChildItem item) {
		m_datas [m_datas.Count - 1].Remove (item.m_data);
		FreshPanel ();
		if (m_mainItem != null) {
			m_mainItem.FreshChildObjects ();
		}
	}

	/// <summary>
	/// Selection is replayed in the next Update rather than here, which lets the preview object
	/// reflect the applied properties first.
	/// </summary>
	public void OnUseProperty(StoryExtralPanel panel) {
		m_currentShowItem = null;
		if (m_currentItem != null) {
			m_currentItem.UseProterty (panel);
			_updateItem = true;
		}
	}

	void Update () {
		if (_updateItem) {
			OnItemSelected (m_currentItem);
			_updateItem = false;
		}
	}
}
