/*
 * Represents one entry in the start panel's session list: it sets its localized text key from the
 * session id and reports itself to the parent panel when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class SessionSelectItem : RTBase
{
    [HideInInspector]
    public StartPanel m_parent;
    [HideInInspector]
    public int m_index;

    public void SetData(int index, TableData.SessionNode node)
    {
        gameObject.GetComponent<CxUILang>().SetKey(CxLanguage.CxConfig.pro_session+node.id);
        m_index = index;
    }

    public void OnClick()
    {
        if (m_parent != null)
        {
            m_parent.OnSessionItemClicked(this);
        }
    }
}
