/*
 * The base row for a child object in SE_ChildObjectPanel, holding a base_child_data and a
 * highlight and reporting selection and confirmed deletion to the panel. Subclasses hook in
 * through SetData, OnAwake and OnUpdate. UseProterty copies the on-screen transform of the
 * matching scene object into the data, then asks the panel's main item to refresh its children.
 */
using UnityEngine;

public class se_baseChildItem : RTBase {
    public GameObject m_light;

    [HideInInspector]
    public SE_ChildObjectPanel m_parent;
    public base_child_data m_data;

    void Awake()
    {
        OnAwake();
    }

    protected virtual void OnAwake()
    {
        SetLight(false);
    }

    public virtual void SetData(base_child_data data)
    {
        m_data = data;
    }

    public void SetLight(bool b)
    {
        m_light.SetActive(b);
    }

    public void OnItemSelected()
    {
        if (m_parent != null)
        {
            m_parent.OnItemSelected(this);
        }
    }

    public void OnDelete()
    {
        // The panel is told to delete only after the user confirms in the message box.
        StoryEditor.Instance.ShowMessage("确认删除当前物件?", delegate (bool b) 
        {
            if(b && m_parent != null)
            {
                m_parent.OnDelete(this);
            }
        }, true);
    }

    void Update()
    {
        OnUpdate();
    }

    protected virtual void OnUpdate()
    {

    }

    public virtual void UseProterty(StoryExtralPanel panel)
    {
        // Finds the scene object named "child_" plus the data's uuid; its anchored position,
        // scale, size and rotation become the stored values.
        as_baseItem child = GameObject.Find("child_" + m_data.uuid).GetComponent<as_baseItem>();
        this.m_data.pos.set(child.RT.anchoredPosition);
        this.m_data.scale.set(child.RT.localScale);
        this.m_data.size.set(child.RT.sizeDelta);
        this.m_data.rotate.set(child.RT.localEulerAngles);

        OnDataChanged();
    }

    public virtual void OnDataChanged()
    {
        if (m_parent != null && m_parent.m_mainItem != null)
        {
            m_parent.m_mainItem.FreshChildObjects();
        }
    }
}
