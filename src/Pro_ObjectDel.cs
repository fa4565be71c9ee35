/*
 * Edits a remove-object action. A dropdown lists the current objects, and the add button appends
 * the chosen object's uuid to the action's target list. Each target is drawn as a se_removeItem
 * row under m_list. Three toggles pick the removal mode, and the target rows are hidden while
 * everything is being removed. Removing a row changes the data and rebuilds the whole panel
 * through SetData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Pro_ObjectDel : Pro_BaseAction
{
    public Dropdown m_target;
    public GameObject m_targetObj;
    public RectTransform m_list;
    public Toggle m_removeAll;
    public Toggle m_removeSelect;
    public Toggle m_removeOthers;

    public GameObject pfb_item;

    [HideInInspector]
    public SE_actionRemoveObject m_data;
    List<SE_BaseAction> m_allItems;
    int m_lastIndex = 0;
    /// <summary>
    /// Holds the uuid for each dropdown index, in the same order as the options. -1 fills the
    /// placeholder slot and unknown types, so IndexOf on a uuid gives both the option text and the
    /// m_allItems index.
    /// </summary>
    List<int> m_uuids = new List<int>();

    public override void SetData(SE_BaseAction actionData)
    {
        base.SetData(actionData);
        m_data = actionData as SE_actionRemoveObject;
        m_allItems = StoryEditor.Instance.GetCurentAllItems();
        m_allItems.Insert(0, null);
        List<string> options = new List<string>();
        options.Add("请选择对象");
        m_lastIndex = 0;
        m_uuids.Clear();
        m_uuids.Add(-1);//dummy item
        for (int i = 1; i < m_allItems.Count; i++)
        {
            SE_BaseAction action = m_allItems[i];
            switch (m_allItems[i].actionType)
            {
                case SE_Config.ActionType.show_text:
                    SE_actionShowText item = action as SE_actionShowText;
                    options.Add("对象id:" + item.uuid + " " + action.ActionTypeName);
                    m_uuids.Add(item.uuid);
                    break;
                case SE_Config.ActionType.show_image:
                    SE_actionShowImage itemImage = action as SE_actionShowImage;
                    options.Add("对象id:" + itemImage.uuid + " " + action.ActionTypeName);
                    m_uuids.Add(itemImage.uuid);
                    break;
                case SE_Config.ActionType.show_ddText:
                    SE_actionShowDDText itemddText = action as SE_actionShowDDText;
                    options.Add("对象id:" + itemddText.uuid + " " + action.ActionTypeName);
                    m_uuids.Add(itemddText.uuid);
                    break;
                // Unknown types still get an option and a -1 entry, which keeps options, m_uuids
                // and m_allItems aligned by index.
                default:
                    options.Add("未知对象");
                    m_uuids.Add(-1);
                    break;
            }
        }
        m_target.ClearOptions();
        m_target.AddOptions(options);
        m_target.value = 0;
        // Old rows are destroyed before the targets are drawn again, because SetData also runs
        // after each row is removed.
        _cleanItems();

        List<int> itemNow = new List<int>();
        // Targets whose uuid is missing from m_uuids get no row. itemNow counts only the shown
        // ones, so any difference triggers the warning popup.
        for(int i =0;i<m_data.m_targets.Count;i++)
        {
            if( m_uuids.Contains(m_data.m_targets[i]))
            {
                itemNow.Add(m_data.m_targets[i]);
                GameObject itemObj = Instantiate(pfb_item);
                itemObj.SetActive(true);
                se_removeItem item = itemObj.GetComponent<se_removeItem>();
                item.RT.SetParent(m_list);
                item.RT.localScale = Vector2.one;
                item.m_uuid = m_data.m_targets[i];
                item.m_parent = this;
                // The row label reuses the dropdown text for that uuid. For example, uuid 12 at
                // m_uuids index 3 gets options[3].
                item.m_text.text = options[m_uuids.IndexOf(m_data.m_targets[i])];
            }
        }
        if(m_data.m_targets.Count != itemNow.Count)
        {
            StoryEditor.Instance.ShowPopMsg("部分要移除的对象已经不存在，从移除的列表中移除了");
        }
        // remove_all hides the target area, and each toggle mirrors one value of m_removeType.
        m_targetObj.SetActive(m_data.m_removeType != SE_Config.RemoveType.remove_all);
        m_removeAll.isOn = m_data.m_removeType == SE_Config.RemoveType.remove_all;
        m_removeOthers.isOn = m_data.m_removeType == SE_Config.RemoveType.remove_others;
        m_removeSelect.isOn = m_data.m_removeType == SE_Config.RemoveType.remove_select;
    }

    void _cleanItems()
    {
        int count = m_list.childCount;
        for(int i = count -1;i>=0;i--)
        {
            Transform tr = m_list.GetChild(i);
            if( null != tr)
            {
                GameObject.DestroyObject(tr.gameObject);
            }
        }
    }

    public void OnAddClicked()
    {
        // A uuid of 0 means the selected action is none of the three show types, so nothing is
        // added. A uuid already in the list is refused with a popup.
        m_lastIndex = m_target.value;
        if (m_target.value != 0)
        {
            SE_BaseAction action = m_allItems[m_lastIndex];
            int uuid = 0;
            switch(action.actionType)
            {
                case SE_Config.ActionType.show_text:
                    uuid = (action as SE_actionShowText).uuid ;
                break;
                case SE_Config.ActionType.show_image:
                     uuid = (action as SE_actionShowImage).uuid;
                break;
                case SE_Config.ActionType.show_ddText:
                    uuid = (action as SE_actionShowDDText).uuid ;
                    break;
            }
            if(uuid != 0)
            {
                if (m_data.m_targets.Contains(uuid))
                {
                    StoryEditor.Instance.ShowPopMsg("对象已经在对象列表中");
                    return;
                }
                m_data.m_targets.Add(uuid);
                GameObject itemObj = Instantiate(pfb_item);
                itemObj.SetActive(true);
                se_removeItem item = itemObj.GetComponent<se_removeItem>();
                item.RT.SetParent(m_list);
                item.RT.localScale = Vector2.one;
                item.m_uuid = uuid;
                item.m_parent = this;
                // The label is copied from the dropdown's current caption.
                item.m_text.text = m_target.captionText.text;
            }
        }
    }

    public void OnTargetIndexChanged()
    {
        // When editing is not allowed, the dropdown snaps back to the last index.
        if (!StoryEditor.Instance.checkEditAble)
        {
            m_target.value = m_lastIndex;
            return;
        }
        Debug.Log("object selected");
        if (null != m_showPanel)
        {
            m_showPanel.RemoveAllItems();
        }
        m_lastIndex = m_target.value;
        if (m_target.value != 0)
        {
            SE_BaseAction item = m_allItems[m_lastIndex];
            if (null != m_showPanel)
            {
                m_showPanel.AddItem(item);
            }
        }
    }

    public void OnRemoveTypeChanged()
    {
        m_targetObj.SetActive(!m_removeAll.isOn);
    }

    public void OnSaveClicked()
    {
        if (!StoryEditor.Instance.checkEditAble)
        {
            return;
        }
        // The first checked toggle wins, in the order all, others, select. With none checked, the
        // stored type is left unchanged.
        if(m_removeAll.isOn)
        {
            m_data.m_removeType = SE_Config.RemoveType.remove_all;
        }
        else if(m_removeOthers.isOn)
        {
            m_data.m_removeType = SE_Config.RemoveType.remove_others;
        }
        else if(m_removeSelect.isOn)
        {
            m_data.m_removeType = SE_Config.RemoveType.remove_select;
        }
        SaveFinished();
    }

    public void OnItemSelected(se_removeItem item)
    {
        if (null != m_showPanel)
        {
            m_showPanel.RemoveAllItems();
        }
        // Maps the row's uuid back to its dropdown index to find the action, then shows only that
        // object in the preview.
        SE_BaseAction action = m_allItems[m_uuids.IndexOf(item.m_uuid)];
        if(null!=m_showPanel && null!=action)
        {
            m_showPanel.AddItem(action);
        }
    }

    public void OnItemRemove(se_removeItem item)
    {
        // After the uuid is dropped, the whole panel is rebuilt from the data: every row is
        // recreated and the dropdown goes back to the placeholder.
        m_data.m_targets.Remove(item.m_uuid);
        SetData(m_data);
    }
}
