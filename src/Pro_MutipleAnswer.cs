/*
 * Edits a multiple-answer action by stacking five sub-panels in one list: finish time, a loop
 * title, player info, correct choices and distractor choices. Clicking an entry shows that object
 * in the preview panel and broadcasts EV_SEShowExtPro with its transform, z rotation and text, so
 * an extra property panel can edit it. m_currentEditUUID remembers which object that is. When the
 * extra panel saves, OnExtProSaved hands the result back to the sub-panel that owns the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pro_MutipleAnswer : Pro_BaseAction
{
    public RectTransform m_PanelsList;

    se_loopTitlePanel m_titlePanel;
    se_playerInfoPanel m_playerPanel;
    se_selectionsPanel m_itemsPanel;
    se_selectionsPanel m_errorItemsPanel;
    se_finishTimePanel m_finishTimePanel;
    SE_actionMutipleAnswer m_data;
    /// <summary>
    /// Object being edited in the extra property panel: a positive uuid for the title or a choice,
    /// -1 for the player, 0 for none.
    /// </summary>
    int m_currentEditUUID = 0;

    public override void OnAwake()
    {
        base.OnAwake();
        _initPanel();
    }

    private void _initPanel()
    {
        // This runs from both OnAwake and SetData. The null check on m_itemsPanel means the
        // sub-panels are built once, and nothing is built while StoryEditor.Valied is false.
        // Panels are parented in the order shown, which sets their order in the list.
        if(null == m_itemsPanel && StoryEditor.Valied)
        {
            GameObject obj = GameObject.Instantiate(StoryEditor.Instance.pfb_finishTimePanel);
            obj.SetActive(true);
            m_finishTimePanel = obj.GetComponent<se_finishTimePanel>();
            m_finishTimePanel.RT.SetParent(m_PanelsList);
            // Scale is reset to one after reparenting because SetParent keeps the world scale by
            // default.
            m_finishTimePanel.RT.localScale = Vector2.one;

            obj = GameObject.Instantiate(StoryEditor.Instance.pfb_loopTitlePanel);
            obj.SetActive(true);
            m_titlePanel = obj.GetComponent<se_loopTitlePanel>();
            m_titlePanel.RT.SetParent(m_PanelsList);
            m_titlePanel.RT.localScale = Vector2.one;
            m_titlePanel.m_showPanel = m_showPanel;
            m_titlePanel.item_selected = (se_loopTitlePanel _item) =>
            {
                OnLoopTitleClicked(_item);
            };


            obj = GameObject.Instantiate(StoryEditor.Instance.pfb_playerinfoPanel);
            obj.SetActive(true);
            m_playerPanel = obj.GetComponent<se_playerInfoPanel>();
            m_playerPanel.RT.SetParent(m_PanelsList);
            m_playerPanel.RT.localScale = Vector2.one;
            m_playerPanel.m_showPanel = m_showPanel;
            m_playerPanel.item_selected = (se_playerInfoPanel _item) =>
            {
                OnPlayerInfoClicked(_item);
            };


            obj = GameObject.Instantiate(StoryEditor.Instance.pfb_selectionsPanel);
            obj.SetActive(true);
            m_itemsPanel = obj.GetComponent<se_selectionsPanel>();
            m_itemsPanel.RT.SetParent(m_PanelsList);
            m_itemsPanel.RT.localScale = Vector2.one;
            m_itemsPanel.m_title.text = "正确选项";
            m_itemsPanel.m_actionTitle.text = "结束动作";
            m_itemsPanel.item_selected = (se_selectionItem _item) =>
            {
                OnItemsClicked(_item);
            };
            m_itemsPanel.m_showPanel = m_showPanel;

            // This is a second instance of the same selections prefab, told apart from the first
            // only by its titles and its click callback.
            obj = GameObject.Instantiate(StoryEditor.Instance.pfb_selectionsPanel);
            obj.SetActive(true);
            m_errorItemsPanel = obj.GetComponent<se_selectionsPanel>();
            m_errorItemsPanel.RT.SetParent(m_PanelsList);
            m_errorItemsPanel.RT.localScale = Vector2.one;
            m_errorItemsPanel.m_title.text = "干扰选项";
            m_errorItemsPanel.m_actionTitle.text = "处理动作";
            m_errorItemsPanel.item_selected = (se_selectionItem item) =>
            {
                OnErrorItemClicked(item);
            };
            m_errorItemsPanel.m_showPanel = m_showPanel;
            // Asks the editor to lay this panel out again once all sub-panels are in place.
            StoryEditor.Instance.lateUpdateLayout(RT, false);
        }
    }

    public void OnItemsClicked(se_selectionItem item)
    {
        // Deselects the distractor panel first, so only this panel's choice is marked.
        m_errorItemsPanel.OnItemSelected(null);
        m_currentEditUUID = 0;
        // A null item means deselection: bounds are hidden and EV_SEShowExtPro is sent null, 0,
        // null.
        if(null == item)
        {
            EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
            EventDispatcher.Broadcast<RectTransform,int,Text>(EventName.EV_SEShowExtPro,null,0,null);
            return;
        }
        // The choice is added to the preview before it is looked up by uuid. If the lookup fails,
        // m_currentEditUUID stays 0 and a later extra-panel save only reaches the log line.
        m_showPanel.AddSelection(item.m_data);
        as_selectionItem showItem = m_showPanel.SelectObject<as_selectionItem>(item.m_data.uuid);
        if (null != showItem)
        {
            m_currentEditUUID = item.m_data.uuid;
            EventDispatcher.Broadcast<RectTransform,int,Text>(EventName.EV_SEShowExtPro, showItem.RT,(int)item.m_data.m_rotate.z,showItem.m_text);
        }
    }

    public void OnErrorItemClicked(se_selectionItem item)
    {
        m_itemsPanel.OnItemSelected(null);
        m_currentEditUUID = 0;
        if (null == item)
        {
            EventDispatcher.Broadcast(EventName.EV_SEHideBounds);
            EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, null, 0, null);
            return;
        }
        m_showPanel.AddSelection(item.m_data);
        as_selectionItem showItem = m_showPanel.SelectObject<as_selectionItem>(item.m_data.uuid);
        if (null != showItem)
        {
            m_currentEditUUID = item.m_data.uuid;
            EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, showItem.RT, (int)item.m_data.m_rotate.z, showItem.m_text);
        }
    }

    public void OnPlayerInfoClicked(se_playerInfoPanel panel)
    {
        m_itemsPanel.OnItemSelected(null);
        m_errorItemsPanel.OnItemSelected(null);
        m_showPanel.AddPlayer(panel.m_data);
        // -1 marks the player, which is saved through m_playerPanel instead of being looked up by
        // uuid.
        m_currentEditUUID = -1;
        if( null != m_showPanel.m_player)
        {
            // The rotation comes from the action's stored player data, not from the clicked panel.
            EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, m_showPanel.m_player.RT, (int)m_data.m_player.m_rotate.z, null);
        }
    }

    public void OnLoopTitleClicked(se_loopTitlePanel panel)
    {
        m_itemsPanel.OnItemSelected(null);
        m_errorItemsPanel.OnItemSelected(null);
        m_showPanel.AddLoopTitle(panel.m_data);
        m_currentEditUUID = 0;
        as_loopTitleItem item = m_showPanel.SelectObject<as_loopTitleItem>(panel.m_data.uuid);
        if(null!=item)
        {
            m_currentEditUUID = panel.m_data.uuid;
            EventDispatcher.Broadcast<RectTransform, int, Text>(EventName.EV_SEShowExtPro, item.RT, (int)item.m_Data.m_rotate.z, panel.m_text);
        }
    }

    public override void SetData(SE_BaseAction actionData)
    {
        // Makes sure the sub-panels exist even if SetData arrives before OnAwake.
        _initPanel();
        base.SetData(actionData);
        m_data = actionData as SE_actionMutipleAnswer;
        m_finishTimePanel.SetData(m_data.m_finishTime);
        m_titlePanel.SetData(m_data.m_title);
        m_playerPanel.SetData(m_data.m_player);
        // Both choice panels get SelectionFlag options with ShowRelation; only the distractor
        // panel also enables ShowState.
        m_itemsPanel.SetData(m_data.m_items, m_data.m_rightAction, new SelectionFlag().ShowRelation());
        m_errorItemsPanel.SetData(m_data.m_errorItems, m_data.m_errorAction, new SelectionFlag().ShowState().ShowRelation());
        StoryEditor.Instance.lateUpdateLayout(RT, false);
        // In review mode the preview panel is left untouched.
        if(!StoryEditor.Instance.Review && null != m_showPanel)
        {
            m_showPanel.AddMutipleAnswer( m_data);
        }
    }

    public void OnSave()
    {
        // Only the title and player panels return messages. Their texts are joined and shown as
        // one popup, and the save still finishes when there is an error.
        string errStr = m_titlePanel.OnSave();
        errStr += m_playerPanel.OnSave();
        m_itemsPanel.OnSave();
        m_errorItemsPanel.OnSave();
        if(!string.IsNullOrEmpty(errStr))
        {
            StoryEditor.Instance.ShowPopMsg(errStr);
        }
        SaveFinished();
    }

    public override void OnExtProSaved(StoryExtralPanel panel)
    {
        base.OnExtProSaved(panel);
        // A positive uuid is offered to the title, correct and distractor panels in that order,
        // and the first one to return true owns it. A uuid that no panel claims, or 0, falls
        // through to the log line.
        if(m_currentEditUUID>0)
        {
            if(m_titlePanel.OnExtProSaved(m_currentEditUUID,panel))
            {
                return;
            }
            if(m_itemsPanel.OnExtProSaved(m_currentEditUUID, panel))
            {
                return;
            }
            if (m_errorItemsPanel.OnExtProSaved(m_currentEditUUID, panel))
            {
                return;
            }
        }
        else if(m_currentEditUUID == -1)
        {
            m_playerPanel.OnExtProSaved(panel);
            return;
        }
        Debug.Log("OnExtProSaved not have object");
    }
}
