/*
 * Shows one story name in a selection list with its highlight off at start, passes a selection on
 * to its parent panel, and deletes that story's file after confirmation.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryItem : RTBase
{
    public Text m_name;
    public GameObject m_light;
    [HideInInspector]
    public StorySelectPanel m_parent;
    void Awake()
    {
        SetLight(false);
    }

    public void SetData(string data)
    {
        m_name.text = data;
    }

    public void OnSelected()
    {
        if (m_parent != null)
        {
            m_parent.OnItemSelected(this);
        }
    }

    public void SetLight(bool b)
    {
        m_light.SetActive(b);
    }

    /// <summary>
    /// Once confirmed, the path is built from the displayed name as
    /// Resources/Game/data/&lt;name&gt;.bytes under Application.dataPath, and the parent then
    /// refreshes with an empty string.
    /// </summary>
    public void OnDelete()
    {
        StoryEditor.Instance._messagePanel.gameObject.SetActive(true);
        StoryEditor.Instance._messagePanel.SetData("确定删除剧情 " + m_name.text+"?", (_b) => {
            if (_b)
            {
                UGFileUtil.deleteFile(System.IO.Path.Combine(Application.dataPath, "Resources/Game/data/" + m_name.text+".bytes"));
                if(m_parent != null)
                {
                    m_parent.Fresh(string.Empty);
                }
            }
        }, true);
    }
}
