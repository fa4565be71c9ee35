/*
 * A list row for one StoryEditor.ExtralData entry that shows the entry's x and y position. Its
 * delete and click events go to the StoryExtralPanel passed to SetData.
 */
using UnityEngine;
using UnityEngine.UI;

public class extral_shoucang : RTBase {
    public Text m_text;
    public StoryEditor.ExtralData m_data;

    public StoryExtralPanel m_parent;

    public void SetData(StoryEditor.ExtralData data, StoryExtralPanel parent)
    {
        m_data = data;
        m_parent = parent;
        m_text.text = string.Format("{0} {1}" ,m_data.pos.x, m_data.pos.y);
    }

    public void OnDelete()
    {
        if (m_parent != null)
        {
            m_parent.deleteShouCang(this);
        }
    }

    public void OnClick()
    {
        if (m_parent != null)
        {
            m_parent.OnShouCangItemClick(this);
        }
    }
}
