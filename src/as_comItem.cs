/*
 * A container item that builds child items from com_child_data and sizes m_content to fit them.
 * UseAsChildItem stores the data and calls FreshChildObjects. That method clears old children,
 * creates one child per entry under m_content, and sets the content height from the stored size or
 * the lowest child bottom. OnUpdate rebuilds everything when useBound is set and RT's size no
 * longer equals the stored size.
 */
using UnityEngine;


public class as_comItem : as_baseItem
{
    public RectTransform m_content;

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (useBound && !_childData.size.Equals(RT.sizeDelta))
        {
            FreshChildObjects();
        }
    }

    com_child_data _childData;

    public override void FreshChildObjects()
    {
        CleanChildObjects();
        if (m_ChildDatas == null || m_ChildDatas.Count == 0 || m_ShowPanel == null)
        {
            return;
        }
        // maxY tracks the lowest child bottom (pos.y minus size.y), so it stays zero or negative;
        // a child at y -100 with height 50 gives -150.
        float maxY = 0;
        foreach (var item in m_ChildDatas)
        {
            if (item.pos.y - item.size.y < maxY)
            {
                maxY = item.pos.y - item.size.y;
            }
            var child = _createByChildType(item.m_type);
            child.RT.SetParent(m_content);
            child.RT.localScale = Vector2.one;
            child.m_ShowPanel = m_ShowPanel;
            child.UseAsChildItem(item);
            m_ChildList.Add(child.RT);
        }
        // A stored height of 300 beats a depth of 150, giving height 300; a depth of 400 would
        // give 420 instead.
        if (Mathf.Abs(maxY) < Mathf.Abs(_childData.size.y))
        {
            maxY = Mathf.Abs(_childData.size.y);
            m_content.sizeDelta = new Vector2(_childData.size.x, maxY);
        }
        else
        {
            m_content.sizeDelta = new Vector2(_childData.size.x, Mathf.Abs(maxY) + 20f);
        }
    }

    public override void UseAsChildItem(base_child_data data)
    {
        base.UseAsChildItem(data);
        _childData = data as com_child_data;
        m_ChildDatas = _childData.datas;
        FreshChildObjects();
    }
}
