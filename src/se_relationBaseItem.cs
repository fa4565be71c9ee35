/*
 * Common base of relation rows: holds the relation data and the owning panel, and passes delete
 * requests to that panel.
 */
using UnityEngine;

public class se_relationBaseItem : RTBase
{
    [HideInInspector]
    public se_relationEditPanel m_parent;
    public SE_relationBase _baseData;

    public virtual void SetData(SE_relationBase data)
    {
        _baseData = data;
    }

    public void OnDeleteClicked()
    {
        if (m_parent != null)
            m_parent.OnDeleteItem(this);
    }

    public virtual void OnSave()
    {

    }
}
