/*
 * One text entry in a Pro_ShowDDText list. It forwards its own deletion and any text edit to that
 * parent, when one is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class se_ddTextItem : RTBase {
    public InputField m_text;
    public Pro_ShowDDText m_parent;

    public void OnDelete()
    {
        if(m_parent!= null)
        {
            m_parent.OnDeleteItem(this);
        }
    }
    public void OnTextChanged()
    {
        if (m_parent != null)
        {
            m_parent.OnTextChanged();
        }
    }
}
