/*
 * A child row for a compound object that shows how many objects com_child_data.datas holds and
 * opens that list in the parent panel for editing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class se_comChildItem : se_baseChildItem
{
    public Text objectCount;
    com_child_data _data;

    public override void SetData(base_child_data data)
    {
        base.SetData(data);
        _data = data as com_child_data;
        objectCount.text = string.Format("{0}个物件", _data.datas.Count);
    }

    public void OnEditChildren()
    {
        if (m_parent != null)
        {
            m_parent.Show(_data.datas);
        }
    }
}
