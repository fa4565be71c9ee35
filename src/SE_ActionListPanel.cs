/*
 * Edits nested action lists as a stack. The last entry of m_datas is the level shown, and
 * m_selectUUID holds the selected action uuid for each level. SetData pushes a level,
 * OnReturnClicked pops one, and each push or pop rebuilds the rows through Fresh, which restores
 * that level's saved selection. Add, insert, delete, reorder and favourite inserts all edit the
 * top level. Changes in count broadcast EV_ActionCountChanged, and selection broadcasts
 * EV_ShowProperty.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SE_ActionListPanel : MonoBehaviour {
	public Dropdown m_drop;
	public InputField m_descInput;
	public GameObject btn_save;
	public GameObject btn_return;
	public GameObject btn_del;
	public GameObject btn_add;
	public GameObject btn_insert;
	public GameObject btn_shoucang;
	public GameObject btn_addSouCang;
	public RectTransform m_list;
	public GameObject pfb_item;
	public StoryEditorPanel m_parent;
	SE_ActionListItem m_currentItem;
	/// <summary>
	/// Stack of action lists, with the last one being the level being edited.
	/// </summary>
	List<List<SE_BaseAction>> m_datas = new List<List<SE_BaseAction>> ();
	/// <summary>
	/// Kept the same length as m_datas: Init clears both, SetData pushes both and OnReturnClicked
	/// pops both. Each entry is that level's selected uuid, or -1.
	/// </summary>
	List<int> m_selectUUID = new List<int>(); 

	public SE_BaseAction CurrentActionData
	{
		get
		{
			if (m_currentItem != null) 
			{
				return m_currentItem.m_data;
			}
			return null;
		}
	}

	/// <summary>
	/// Option 0 counts as "no type" in the add and insert handlers. Other indices are cast directly
	/// to SE_Config.ActionType.
	/// </summary>
	void Awake ()
	{
		m_drop.ClearOptions ();
		m_drop.AddOptions (SE_Config.ActionNames());
		m_drop.value = 0;
		EventDispatcher.AddListener<int,object> (EventName.EV_InsertShouCang, EV_InsertShouCang);
	}

	void OnDestroy ()
	{
		EventDispatcher.RemoveListener<int,object> (EventName.EV_InsertShouCang, EV_InsertShouCang);
	}

	/// <summary>
	/// Only type 0 is handled. The action gets a new identity and the typed description, then goes
	/// after the current item or at the end if none is selected.
	/// </summary>
	void EV_InsertShouCang (int type,object data)
	{
		Debug.Log ("fast add action shoucang");
		if (type == 0) {
			SE_BaseAction action = data as SE_BaseAction;
			if (action != null) {
				action.asNewAction ();
				action.desc = m_descInput.text;
				var currentDatas = m_datas [m_datas.Count - 1];
				//cur == null so insert at the end
				if (m_currentItem != null) {
					currentDatas.Insert (currentDatas.IndexOf (m_currentItem.m_data) + 1, action);
				} else {
					currentDatas.Add (action);
				}
				EventDispatcher.Broadcast (EventName.EV_ActionCountChanged);
				Fresh (action.actionUUID);
			}
		}
	}

	public void Init()
	{
		m_selectUUID.Clear ();
		m_datas.Clear ();
	}

	/// <summary>
	/// Pushes a new level with no selection.
	/// </summary>
	public void SetData(List<SE_BaseAction> data)
	{
		m_selectUUID.Add (-1);
		m_datas.Add (data);
		Fresh (m_selectUUID[m_selectUUID.Count - 1]);
	}

	/// <summary>
	/// Children are destroyed from the last index down while the list is rebuilt from the top
	/// level. The first row whose uuid matches is selected. With no match, OnItemSelected(null)
	/// clears the selection. The return button shows only below the root level.
	/// </summary>
	void Fresh(int selectUUID = -1 )
	{
		int count = m_list.childCount;
		for (int i = count - 1; i >= 0;i--)
		{
			Transform tran = m_list.GetChild (i);
			if (tran != null) {
				DestroyObject (tran.gameObject);
			}
		}
		m_currentItem = null;
		m_descInput.text = string.Empty;
		SE_ActionListItem selectItem = null;
		btn_return.SetActive (m_datas.Count > 1);
		if (m_datas.Count > 0)
		{
			var datas = m_datas [m_datas.Count - 1];
			for (int i = 0; i < datas.Count; i++) {
				var obj = GameObject.Instantiate (pfb_item);
				obj.SetActive (true);
				var ai = obj.GetComponent<SE_ActionListItem> ();
				ai.RT.SetParent (m_list);
				ai.m_parent = this;
				ai.RT.localScale = Vector2.one;
				ai.SetData (datas [i]);
				if (selectItem == null && selectUUID == datas [i].actionUUID) {
					selectItem = ai;
				}
			}
		}
		OnItemSelected (selectItem);
	}

	public void ReSelectItem()
	{
		if (m_currentItem != null) 
		{
			OnItemSelected (m_currentItem);
		}
	}

	/// <summary>
	/// Needs at least one level, since it writes the top of m_selectUUID. That slot is reset to -1
	/// and then set to the new item's uuid, which is what OnReturnClicked later restores.
	/// </summary>
	public void OnItemSelected(SE_ActionListItem item)
	{
		EventDispatcher.Broadcast<RectTransform,int,Text> (EventName.EV_SEShowExtPro, null, 0, null);
		if (m_currentItem != null) 
		{
			m_currentItem.SetLight (false);
		}
		m_descInput.text = string.Empty;
		m_currentItem = item;
		m_selectUUID [m_selectUUID.Count - 1] = -1;
		if (m_currentItem != null) 
		{
			m_currentItem.SetLight (true);
			m_selectUUID[m_selectUUID.Count - 1] = m_currentItem.m_data.actionUUID;
			m_descInput.text = m_currentItem.m_data.desc;
			EventDispatcher.Broadcast<SE_BaseAction> (EventName.EV_ShowProperty,m_currentItem.m_data);
		}
	}

	/// <summary>
	/// Wraps around. In [A,B,C], moving A up gives [B,C,A] and moving C up gives [A,C,B]. The
	/// current selection survives the rebuild.
	/// </summary>
	public void OnItemUp(SE_BaseAction data)
	{
		if (!StoryEditor.Instance.checkEditAble) {
			return;
		}
		if (m_datas.Count > 0) 
		{
			var datas = m_datas [m_datas.Count - 1];
			if (datas.Contains (data)) 
			{
				int index = datas.IndexOf (data);
				datas.Remove (data);
				if (index == 0) 
				{
					datas.Add (data);
				} 
				else 
				{
					datas.Insert (index - 1,data);
				}
				Fresh (m_currentItem == null?-1:m_currentItem.m_data.actionUUID);
			}
		}
	}

	/// <summary>
	/// Wraps around. In [A,B,C], moving C down leaves 2 entries after removal, so index 2 &gt;= 2
	/// puts C first: [C,A,B]. Moving A down gives [B,A,C].
	/// </summary>
	public void OnItemDown(SE_BaseAction data)
	{
		if (!StoryEditor.Instance.checkEditAble) {
			return;
		}
		if (m_datas.Count > 0) 
		{
			var datas = m_datas [m_datas.Count - 1];
			if (datas.Contains (data)) 
			{
				int index = datas.IndexOf (data);
				datas.Remove (data);
				if (index >= datas.Count) 
				{
					datas.Insert (0, data);
				} 
				else 
				{
					datas.Insert (index + 1,data);
				}
				Fresh (m_currentItem == null?-1:m_currentItem.m_data.actionUUID);
			}
		}
	}

	/// <summary>
	/// Writes the description only when it changed. SetData then redraws the row's label.
	/// </summary>
	public void OnSaveClicked()
	{
		if (!StoryEditor.Instance.checkEditAble) {
			return;
		}
		if (m_currentItem == null) {
			StoryEditor.Instance.ShowMessage ("先选择要修改描述的动作");
			return;
		}
		if (string.IsNullOrEmpty (m_descInput.text)) {
			StoryEditor.Instance.ShowMessage ("描述不能为空");
			return;
		}
		if (!m_descInput.text.Equals (m_currentItem.m_data.desc)) {
			m_currentItem.m_data.desc = m_descInput.text;
			m_currentItem.SetData (m_currentItem.m_data);

		}
	}

	/// <summary>
	/// The root level is never popped. The parent level's saved uuid reselects the row it had.
	/// </summary>
	public void OnReturnClicked()
	{
		if (m_datas.Count > 1) 
		{
			m_datas.RemoveAt (m_datas.Count - 1);
			m_selectUUID.RemoveAt (m_selectUUID.Count - 1);
			Fresh (m_selectUUID[m_selectUUID.Count - 1]);
		}
	}

	/// <summary>
	/// Removal happens in the confirmation callback from the level on top at that moment. Fresh(-1)
	/// then leaves nothing selected.
	/// </summary>
	public void OnDelClicked()
	{
		if (!StoryEditor.Instance.checkEditAble) {
			return;
		}
		if (m_currentItem != null && m_datas.Count > 0) {
			StoryEditor.Instance.ShowMessage ("确定要删除动作 " + m_currentItem.m_data.desc + "?", (_b)=>{
				if (_b) {
					m_datas [m_datas.Count - 1].Remove (m_currentItem.m_data);
					EventDispatcher.Broadcast (EventName.EV_ActionCountChanged);
					Fresh (-1);
				}
			} , true);
		}
	}

	/// <summary>
	/// Appends to the end of the top level. A description and a non-zero type are required. The
	/// count event is broadcast even when no level exists.
	/// </summary>
	public void OnAddClicked()
	{
		if (!StoryEditor.Instance.checkEditAble) {
			return;
		}
		if (string.IsNullOrEmpty (m_descInput.text)) {
			StoryEditor.Instance.ShowMessage ("请输入动作描述");
			return;
		}
		if (m_drop.value == 0) {
			StoryEditor.Instance.ShowMessage ("请选择添加的动作类型");
			return;
		}
		var action = SE_BaseAction.create ((SE_Config.ActionType)m_drop.value);
		if (action != null) {
			action.asNewAction ();
			action.desc = m_descInput.text;
			if (m_datas.Count > 0) {
				var currentDatas = m_datas [m_datas.Count - 1];
				currentDatas.Add (action);
				Fresh (action.actionUUID);
			}
			EventDispatcher.Broadcast (EventName.EV_ActionCountChanged);
		}
	}

	/// <summary>
	/// Puts the new action before the current one, unlike the favourite insert, which puts it
	/// after. An empty description is allowed here.
	/// </summary>
	public void OnInsertClicked()
	{
		if (!StoryEditor.Instance.checkEditAble) {
			return;
		}
		if (m_drop.value == 0) {
			StoryEditor.Instance.ShowMessage ("请选择添加的动作类型");
			return;
		}
		var action = SE_BaseAction.create ((SE_Config.ActionType)m_drop.value);
		if (action != null) {
			action.asNewAction ();
			action.desc = m_descInput.text;
			if (m_datas.Count > 0) {
				var currentDatas = m_datas [m_datas.Count - 1];
				//cur == null so insert at the end
				if (m_currentItem != null) {
					currentDatas.Insert (currentDatas.IndexOf (m_currentItem.m_data), action);
				} else {
					currentDatas.Add (action);
				}
				EventDispatcher.Broadcast (EventName.EV_ActionCountChanged);
				Fresh (action.actionUUID);
			}
		}
	}

	public void OnShouCangClicked()
	{
		if (m_currentItem != null) 
		{
			StoryEditor.Instance.AddActionShouCang(m_currentItem.m_data);

			StoryEditor.Instance.ShowMessage ("收藏成功");
			EventDispatcher.Broadcast (EventName.EV_ShouCangChanged);
		}
	}

	/// <summary>
	/// The favourite arrives through a callback. It is appended at the end under the typed
	/// description.
	/// </summary>
	public void OnAddShouCangClicked()
	{
		if (string.IsNullOrEmpty (m_descInput.text)) {
			StoryEditor.Instance.ShowMessage ("请输入动作描述");
			return;
		}
		if (!StoryEditor.Instance.checkEditAble) {
			return;
		}
		StoryEditor.Instance.GetActionShouCang ((ac)=>{
			if (ac != null) {
				ac.asNewAction ();
				ac.desc = m_descInput.text;
				if (m_datas.Count > 0) {
					var currentDatas = m_datas [m_datas.Count - 1];
					currentDatas.Add (ac);
					EventDispatcher.Broadcast (EventName.EV_ActionCountChanged);
					Fresh (ac.actionUUID);
				}
			}
		});
	}
}
