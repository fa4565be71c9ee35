/*
 * A row in the action list that holds one SE_BaseAction, shows a one-line label built from it and
 * toggles a highlight object. Its click, up and down events go to the owning SE_ActionListPanel,
 * but only when m_parent is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class SE_ActionListItem : RTBase {
    public Text m_name;
    [HideInInspector]
    public SE_ActionListPanel m_parent;
    public GameObject m_light;

    public SE_BaseAction m_data;

    public void SetData(SE_BaseAction data)
    {
        m_data = data;
        // The label always starts with the action id, type name and description. The branches
        // below add the shown text or image object id, or the jump target, for the four action
        // types that carry one.
        m_name.text = "动作id:" + data.actionUUID + "  " + data.ActionTypeName +  "  描述:" + m_data.desc;
        if(data.actionType == SE_Config.ActionType.show_text)
        {
            m_name.text += "  文本对象id:" + (data as SE_actionShowText).uuid;
        }
        else if (data.actionType == SE_Config.ActionType.show_image)
        {
            m_name.text += "  图片对象id:" + (data as SE_actionShowImage).uuid;
        }
        else if (data.actionType == SE_Config.ActionType.show_ddText)
        {
            m_name.text += "  文本对象id:" + (data as SE_actionShowDDText).uuid;
        }
        else if (data.actionType == SE_Config.ActionType.jump_action)
        {
            m_name.text += "  跳转到动作:" + (data as SE_actionJump).targetUUID;
        }
    }

    void Awake()
    {
        // Items start unhighlighted until SetLight(true) is called.
        SetLight(false);
    }

    public void SetLight(bool b)
    {
        m_light.SetActive(b);
    }

    public void OnClicked()
    {
        if(m_parent != null)
        {
            m_parent.OnItemSelected(this);
        }
    }

    public void OnUp()
    {
        if (m_parent != null)
        {
            // Up and down pass the action data rather than this row.
            m_parent.OnItemUp(m_data);
        }
    }

    public void OnDown()
    {
        if (m_parent != null)
        {
            m_parent.OnItemDown(m_data);
        }
    }
}
