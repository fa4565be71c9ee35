/*
 * One row of an item list. It holds an SE_BaseAction (type 0) or a storyBaseEffect (type 1) and
 * shows a numbered label. On click it reports to its panel, or, when it has no panel and FastAdd
 * is set, broadcasts the insert and changed events.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryShouCangItem : RTBase {
	public GameObject m_light;
	public Text m_text;
    
    [HideInInspector]
    public object m_data;

    [HideInInspector]
    public StoryShouCangPanel m_parent;

    public bool FastAdd = false;

    private int m_type;
    
	public StoryShouCangItem()
	{
	}

    /// <summary>
    /// The action is cast by type, so it must match; FastAdd shows only the index, and other type
    /// values leave the text unchanged.
    /// </summary>
    public void SetData(object action, int type, int index)
    {
        m_data = action;
        m_type = type;

		SetLight(false);
        if (FastAdd == false) {
            if (type == 0) {
                m_text.text = index.ToString() + ":" + SE_Config.ActionName(((SE_BaseAction)action).actionType) + "    " + ((SE_BaseAction)action).desc;    
            } else if (type == 1) {
                m_text.text = index.ToString() + ":(" + ((storyBaseEffect)action).m_desc + ")" + ((storyBaseEffect)action).Name;
                m_text.fontSize = 30;
            }
            
        } else
        {
            m_text.text = index.ToString();
        }
		
    }

    public void SetLight(bool b)
    {
        if(m_light!=null)
        {
            m_light.SetActive(b);
        }
    }

    public void OnClicked()
    {
        if (m_parent != null) { 
            m_parent.OnItemClicked(this);
        } else if (FastAdd) {
            EventDispatcher.Broadcast<int, object>(EventName.EV_InsertShouCang, m_type, m_data);
            EventDispatcher.Broadcast(EventName.EV_ShouCangChanged);
        }
    }
}
