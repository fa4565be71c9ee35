/*
 * A list row that passes clicks and remove requests, together with itself and its m_uuid, to its
 * Pro_ObjectDel parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class se_removeItem : RTBase
{
    public Text m_text;
    [HideInInspector]
    public int m_uuid;
    [HideInInspector]
    public Pro_ObjectDel m_parent;

    public void OnClicked()
    {
        if (m_parent != null)
            m_parent.OnItemSelected(this);
    }

    public void OnRemove()
    {
        if (m_parent != null)
            m_parent.OnItemRemove(this);
    }
}
