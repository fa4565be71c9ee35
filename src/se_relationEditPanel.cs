/*
 * Lists a target's relations as editor rows and lets the user add or delete them. SetData rebuilds
 * every row from the list, so add and delete change the list and then call SetData again. The list
 * is held by reference, so those changes reach the caller's list, and RelationCountChanged reports
 * the new count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class se_relationEditPanel : RTBase
{
    public GameObject pfb_relationAlpha;
    public GameObject pfb_relationDistance;
    public Dropdown m_relationType;

    private List<SE_relationBase> m_data;
    private List<se_relationBaseItem> m_items = new List<se_relationBaseItem>();

    public Action<int> RelationCountChanged;

    public void OnDeleteItem(se_relationBaseItem item)
    {
        // Removes the row's data object and rebuilds all rows.
        m_data.Remove(item._baseData);
            SetData(m_data);
    }

    public void SetData(List<SE_relationBase> data)
    {
        m_data = data;

        for(int i=0;i<m_items.Count;++i)
        {
            UnityEngine.Object.DestroyObject(m_items[i].gameObject);
        } 
        m_items.Clear();

        // Refilling the dropdown sets its choice back to 0 after every rebuild.
        m_relationType.ClearOptions();
        m_relationType.AddOptions(SE_Config.RelationNames());
        m_relationType.value = 0;

        for (int i=0;i<m_data.Count;++i)
        {
            // One row per relation, with the prefab picked by _createItem from the relation type.
            se_relationBaseItem item = _createItem(m_data[i]);
            item.RT.SetParent(RT);
            item.RT.localScale = Vector2.one;
            m_items.Add(item);
            item.SetData(m_data[i]);
            item.m_parent = this;
        }
        StoryEditor.Instance.lateUpdateLayout(RT, false);

        if (RelationCountChanged != null)
            RelationCountChanged(m_data.Count);
    }

    private se_relationBaseItem _createItem(SE_relationBase data)
    {
        GameObject go = null;
        if(data.relationType== SE_Config.RelationType.relation_alpha)
        {
            go = pfb_relationAlpha;
        }
        else if (data.relationType == SE_Config.RelationType.relation_distance)
        {
            go = pfb_relationDistance;
        }
        if(go!=null)
        {
            GameObject goNew = UnityEngine.Object.Instantiate<GameObject>(go);
            goNew.SetActive(true);
            return goNew.GetComponent<se_relationBaseItem>();
        }
        return null;
    }

    public void OnAddClicked()
    {
        // Index 0 means nothing chosen. Other indexes are cast straight to RelationType, so the
        // option order must match the enum values.
        if (m_relationType.value == 0)
            return;
        // Only one relation of each type is allowed.
        for(int i=0;i<m_data.Count;++i)
        {
            if ((int)m_data[i].relationType == m_relationType.value)
            {
                    StoryEditor.Instance.ShowPopMsg("这种关联方式已经存在");
                    return;
            }
        }
        var item = SE_relationBase.create ( (SE_Config.RelationType)m_relationType.value );
        if(item!=null)
        {
            m_data.Add(item);
            SetData(m_data);
        }
    }

    public void OnSave()
    {
        // Each row checks and writes its own fields; failures only show a message.
        for (int i = 0; i < m_items.Count; ++i)
        {
            m_items[i].OnSave();
        }
    }
}
