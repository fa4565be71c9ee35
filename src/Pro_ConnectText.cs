/*
 * Builds and drives the property editor for a connect-text action. On the first setup it creates
 * five sub-panels from the editor's prefabs under m_PanelsList, and SetData then fills them from
 * the action data and mirrors that data into the shared show panel. A click on any sub-panel
 * clears the selection in both selection lists, puts the chosen object on the show panel and
 * broadcasts EV_SEShowExtPro so the extra-property editor targets it. m_currentEditUUID remembers
 * that target, and OnExtProSaved uses it to route edited properties back to the right sub-panel.
 */
using System;
using CxLanguage;
using UnityEngine;
using UnityEngine.UI;

public class Pro_ConnectText : Pro_BaseAction
{
	public RectTransform m_PanelsList;

	private se_loopTitlePanel m_titlePanel;

	private se_playerInfoPanel m_playerPanel;

	private se_selectionsPanel m_itemsPanel;

	private se_selectionsPanel m_errorItemsPanel;

	private se_finishTimePanel m_finishTimePanel;

	private SE_actionConnectText m_data;

	/// <summary>
	/// 0 means nothing is being edited, -1 means the player object, and a positive value is the
	/// uuid of the selected loop-title or selection item.
	/// </summary>
	private int m_currentEditUUID;

	public override void OnAwake()
	{
		base.OnAwake();
		_initPanel();
	}

	/// <summary>
	/// Both OnAwake and SetData call this, and the m_itemsPanel null check makes it build the
	/// panels only once. If StoryEditor.Valied is false, nothing is created, and SetData, which
	/// needs every sub-panel, cannot proceed.
	/// </summary>
	private void _initPanel()
	{
		if (m_itemsPanel == null && StoryEditor.Valied)
		{
			GameObject obj = UnityEngine.Object.Instantiate(StoryEditor.Instance.pfb_finishTimePanel);
			obj.SetActive(true);
			m_finishTimePanel = obj.GetComponent<se_finishTimePanel>();
			m_finishTimePanel.RT.SetParent(m_PanelsList);
			// SetParent keeps world scale by default, so local scale is reset to one to keep the
			// prefab's size inside the list.
			m_finishTimePanel.RT.localScale = Vector2.one;
			obj = UnityEngine.Object.Instantiate(StoryEditor.Instance.pfb_loopTitlePanel);
			obj.SetActive(true);
			m_titlePanel = obj.GetComponent<se_loopTitlePanel>();
			m_titlePanel.RT.SetParent(m_PanelsList);
			m_titlePanel.RT.localScale = Vector2.one;
			// Each sub-panel shares this action's show panel so its own selection handling can
			// reach the preview objects.
			m_titlePanel.m_showPanel = m_showPanel;
			m_titlePanel.item_selected = delegate(se_loopTitlePanel _item)
			{
				OnLoopTitleClicked(_item);
			};
			obj = UnityEngine.Object.Instantiate(StoryEditor.Instance.pfb_playerinfoPanel);
			obj.SetActive(true);
			m_playerPanel = obj.GetComponent<se_playerInfoPanel>();
			m_playerPanel.RT.SetParent(m_PanelsList);
			m_playerPanel.RT.localScale = Vector2.one;
			m_playerPanel.m_showPanel = m_showPanel;
			m_playerPanel.item_selected = delegate(se_playerInfoPanel _item)
			{
				OnPlayerInfoClicked(_item);
			};
			obj = UnityEngine.Object.Instantiate(StoryEditor.Instance.pfb_selectionsPanel);
			obj.SetActive(true);
			m_itemsPanel = obj.GetComponent<se_selectionsPanel>();
			m_itemsPanel.RT.SetParent(m_PanelsList);
			m_itemsPanel.RT.localScale = Vector2.one;
			// The selections prefab is used twice; these captions tell the correct-order list
			// apart from the distractor list.
			m_itemsPanel.m_title.text = "链接对象，按正确顺序排列";
			m_itemsPanel.m_actionTitle.text = "结束处理动作";
			m_itemsPanel.item_selected = delegate(se_selectionItem _item)
			{
				OnItemsClicked(_item);
			};
			m_itemsPanel.m_showPanel = m_showPanel;
			obj = UnityEngine.Object.Instantiate(StoryEditor.Instance.pfb_selectionsPanel);
			obj.SetActive(true);
			m_errorItemsPanel = obj.GetComponent<se_selectionsPanel>();
			m_errorItemsPanel.RT.SetParent(m_PanelsList);
			m_errorItemsPanel.RT.localScale = Vector2.one;
			m_errorItemsPanel.m_title.text = "其他干扰选项";
			m_errorItemsPanel.m_actionTitle.text = "统一的触发动作";
			m_errorItemsPanel.item_selected = delegate(se_selectionItem item)
			{
				OnErrorItemClicked(item);
			};
			m_errorItemsPanel.m_showPanel = m_showPanel;
			StoryEditor.Instance.lateUpdateLayout(RT, false);
		}
	}

	/// <summary>
	/// Clears the distractor list first so only one list holds a selection. The uuid is recorded
	/// only when a preview object with that uuid is found, so a missing preview leaves
	/// m_currentEditUUID at 0 and later property saves are dropped.
	/// </summary>
	public void OnItemsClicked(se_selectionItem item)
	{
		m_errorItemsPanel.OnItemSelected(null);
		m_currentEditUUID = 0;
		// A null item is a deselection: bounds are hidden and the extra-property editor is
		// cleared.
		if (item == null)
		{
			EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
			EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, null, 0, null);
			return;
		}
		m_showPanel.AddSelection(item.m_data);
		as_selectionItem showItem = m_showPanel.SelectObject<as_selectionItem>(item.m_data.uuid);
		if (showItem != null)
		{
			m_currentEditUUID = item.m_data.uuid;
			EventDispatcher.Broadcast(EventName.EV_SEShowExtPro, showItem.RT, (int)item.m_data.m_rotate.z, showItem.m_text);
		}
	}

	/// <summary>
	/// Mirror of OnItemsClicked for the distractor list; it clears the correct-order list's
	/// selection instead.
	/// </summary>
	public void OnErrorItemClicked(se_selectionItem item)
	{
		m_itemsPanel.OnItemSelected(null);
		m_currentEditUUID = 0;
		if (item == null)
		{
			EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
			EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, null, 0, null);
			return;
		}
		m_showPanel.AddSelection(item.m_data);
		as_selectionItem showItem = m_showPanel.SelectObject<as_selectionItem>(item.m_data.uuid);
		if (showItem != null)
		{
			m_currentEditUUID = item.m_data.uuid;
			EventDispatcher.Broadcast(EventName.EV_SEShowExtPro, showItem.RT, (int)item.m_data.m_rotate.z, showItem.m_text);
		}
	}

	public void OnPlayerInfoClicked(se_playerInfoPanel panel)
	{
		m_itemsPanel.OnItemSelected(null);
		m_errorItemsPanel.OnItemSelected(null);
		m_showPanel.AddPlayer(panel.m_data);
		// Set to -1 even when no player preview exists; no Text is broadcast, so only transform
		// properties are edited.
		m_currentEditUUID = -1;
		if (m_showPanel.m_player != null)
		{
			EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, m_showPanel.m_player.RT, (int)panel.m_data.m_rotate.z, null);
		}
	}

	public void OnLoopTitleClicked(se_loopTitlePanel panel)
	{
		m_itemsPanel.OnItemSelected(null);
		m_errorItemsPanel.OnItemSelected(null);
		m_showPanel.AddLoopTitle(panel.m_data);
		m_currentEditUUID = 0;
		// Rotation comes from the preview item's own data, and the text comes from the clicked
		// panel.
		as_loopTitleItem showItem = m_showPanel.SelectObject<as_loopTitleItem>(panel.m_data.uuid);
		if (showItem != null)
		{
			m_currentEditUUID = panel.m_data.uuid;
			EventDispatcher.Broadcast(EventName.EV_SEShowExtPro, showItem.RT, (int)showItem.m_Data.m_rotate.z, panel.m_text);
		}
	}

	public override void SetData(SE_BaseAction actionData)
	{
		_initPanel();
		base.SetData(actionData);
		// actionData must be an SE_actionConnectText; for any other type m_data is null and the
		// calls below cannot run.
		m_data = (actionData as SE_actionConnectText);
		m_finishTimePanel.SetData(m_data.m_finishTime);
		m_titlePanel.SetData(m_data.m_title);
		m_playerPanel.SetData(m_data.m_player);
		// The correct-order list shows relations only, while the distractor list also shows state.
		m_itemsPanel.SetData(m_data.m_items, m_data.m_rightAction, new SelectionFlag().ShowRelation());
		m_errorItemsPanel.SetData(m_data.m_errorItems, m_data.m_errorAction, new SelectionFlag().ShowState().ShowRelation());
		StoryEditor.Instance.lateUpdateLayout(RT, false);
		// In review mode, or with no show panel, the preview is not rebuilt.
		if (!StoryEditor.Instance.Review && m_showPanel != null)
		{
			m_showPanel.AddConnectText(m_data);
		}
	}

	public void OnSave()
	{
		// Only the title and player panels return error text; both messages are appended into one
		// popup, and the save still finishes.
		string errStr = m_titlePanel.OnSave();
		errStr += m_playerPanel.OnSave();
		m_itemsPanel.OnSave();
		m_errorItemsPanel.OnSave();
		if (!string.IsNullOrEmpty(errStr))
		{
			StoryEditor.Instance.ShowPopMsg(errStr);
		}
		SaveFinished();
	}

	public override void OnExtProSaved(StoryExtralPanel panel)
	{
		base.OnExtProSaved(panel);
		// A positive uuid is offered to the title panel, then the correct-order list, then the
		// distractor list, and the first one that accepts it ends the search; 0 or an unclaimed
		// uuid reaches the log line.
		if (m_currentEditUUID > 0)
		{
			if (m_titlePanel.OnExtProSaved(m_currentEditUUID, panel))
			{
				return;
			}
			if (m_itemsPanel.OnExtProSaved(m_currentEditUUID, panel))
			{
				return;
			}
			if (m_errorItemsPanel.OnExtProSaved(m_currentEditUUID, panel))
			{
				return;
			}
		}
		else if (m_currentEditUUID == -1)
		{
			m_playerPanel.OnExtProSaved(panel);
			return;
		}
		Debug.Log("OnExtProSaved not have object");
	}
}
