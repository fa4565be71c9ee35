/*
 * Serves as the base component for items on the story show panel. It caches its transforms and
 * lazily computes its rectangle outline in local and world space. When the static useBound is on,
 * it also creates a bound-frame child that shows or hides on broadcast events and resizes the item
 * when its handles move. Subclasses hook in through OnAwake, OnUpdate and OnDestoried. Child items
 * are built from m_ChildDatas by type, parented under this item and tracked in m_ChildList so that
 * the next refresh destroys them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class as_baseItem : MonoBehaviour
{
    public GameObject pfb_bound;
    /// <summary>
    /// Listeners are added in OnAwake and removed in OnDestroy only while this is true, so both
    /// depend on its value at those two moments.
    /// </summary>
    public static bool useBound = false;
    [HideInInspector]
    public StoryActionShowPanel m_ShowPanel;
    [HideInInspector]
    public List<base_child_data> m_ChildDatas;
    [HideInInspector]
    public List<RectTransform> m_ChildList = new List<RectTransform>();
    [HideInInspector]
    public base_child_data m_childData;
    [HideInInspector]
    public ItemType m_type;

    /// <summary>
    /// The Transform is looked up on first access and reused after that.
    /// </summary>
    Transform _t = null;
    public Transform T
    {
        get
        {
            if(_t==null)
            {
                _t = gameObject.GetComponent<Transform>();
            }
            return _t;
        }
    }

    RectTransform _rt=null;
    public RectTransform RT
    {
        get
        {
            if (_rt == null)
            {
                _rt = gameObject.GetComponent<RectTransform>();
            }
            return _rt;
        }
    }

    /// <summary>
    /// The parent is looked up once; after a reparent, the old cached parent is still returned.
    /// </summary>
    RectTransform _parentRT=null;
    public RectTransform ParentRT
    {
        get
        {
            if(_parentRT==null)
            {
                _parentRT = RT.parent.GetComponent<RectTransform>();
            }
            return _parentRT;
        }
    }

    Transform _parentT = null;
    public Transform ParentT
    {
        get
        {
            if (_parentT == null)
            {
                _parentT = RT.parent;
            }
            return _parentT;
        }
    }

    //边界框
    [HideInInspector]
    public as_bound m_bound;
    /// <summary>
    /// Local rectangle corners centered on the pivot, with the first corner repeated to close the
    /// outline. It is computed once and again after a resize by the bound handles; other size
    /// changes are not reflected.
    /// </summary>
    Vector2[] _polygon = null;
    public Vector2[] BoundPolygon
    {
        get
        {
            if(_polygon==null)
            {
                // For example, a 100x40 rect gives (-50,20), (-50,-20), (50,-20), (50,20),
                // (-50,20).
                _polygon = new Vector2[5];
                _polygon[0] = new Vector2(-RT.rect.width / 2, RT.rect.height / 2);
                _polygon[1] = new Vector2(-RT.rect.width / 2, -RT.rect.height / 2);
                _polygon[2] = new Vector2(RT.rect.width / 2, -RT.rect.height / 2);
                _polygon[3] = new Vector2(RT.rect.width / 2, RT.rect.height / 2);
                _polygon[4] = new Vector2(-RT.rect.width / 2, RT.rect.height / 2);
            }
            return _polygon;
        }
    }

    Vector2[] _Worldpolygon = null;
    Vector3 _lastPos;
    public Vector2[] WorldBoundPolygon
    {
        get
        {
            // The outline is rebuilt when it is missing or the position has changed since the last
            // build; a rotation or scale change alone does not trigger a rebuild.
            if(_Worldpolygon==null || !RT.position.Equals(_lastPos))
            {
                _Worldpolygon = new Vector2[5];
                Vector2[] polygon = BoundPolygon;
                for (int i = 0; i < 5; i++)
                {
                    _Worldpolygon[i] = RT.TransformPoint(polygon[i]);
                }
                _lastPos = RT.position;
            }
            // A new copy is returned, so callers that edit the array leave the cache unchanged.
            Vector2[] v2s = new Vector2[5];
            for(int i=0;i<5;i++)
            {
                v2s[i] = _Worldpolygon[i];
            }
            return v2s;
        }
    }

    /// <summary>
    /// 设置边界框显示/隐藏
    /// </summary>
    /// <param name="b"></param>
    public void SetBoundShow(bool b)
    {
        if(m_bound!=null)
        {
            m_bound.gameObject.SetActive(b);
        }
    }

    /// <summary>
    /// 当边界框整体大小被修改
    /// </summary>
    /// <param name="dis"></param>
    public void OnBoundPointMove(Vector2 dis)
    {
        Vector2 size = RT.sizeDelta;
        // dis is added straight to sizeDelta; for example, sizeDelta (100,40) with dis (5,-3)
        // gives (105,37).
        RT.sizeDelta = new Vector2(size.x + dis.x, size.y + dis.y);
        // The outlines are worked out again for the new size.
        _polygon = null;
        _Worldpolygon = null;
    }

    /// <summary>
    /// 设置拖拽
    /// </summary>
    /// <param name="panel"></param>
    public void SetDrog(UGDropPanel panel)
    {
        panel.posDown = () =>
        {
            // Only names with exactly one underscore broadcast. For example, "child_42" sends
            // "42", while a uuid that contains an underscore splits into more parts and sends
            // nothing.
            string[] strs = gameObject.name.Split('_');
            if (strs.Length==2)
            {
                EventDispatcher.Broadcast<string>(EventName.EV_SEBaseItemTouchDown, strs[1]);
            }
        };
        // Requires m_bound to be set, which happens only when useBound was on when this item woke.
        panel.m_bound = m_bound.gameObject;
    }

    [HideInInspector]
    public UIBaseItem UB;

    void Awake()
    {
        // An assigned UB is kept; otherwise an existing UIBaseItem is reused or one is added, so
        // OnAwake always runs with UB set.
        if (UB == null)
        {
            UB = gameObject.GetComponent<UIBaseItem>();
            if (UB == null)
            {
                UB = gameObject.AddComponent<UIBaseItem>();
            }
        }
        OnAwake();
    }

    void Update()
    {
        OnUpdate();
    }

    public virtual void OnUpdate()
    {

    }

    public virtual void OnAwake()
    {
        if (useBound)
        {
            // A bound component on the item itself is used as it is. Otherwise the prefab is
            // instantiated, stretched to fill the item through full anchors and a zero sizeDelta,
            // and starts hidden.
            m_bound = gameObject.GetComponent<as_bound>();
            if (m_bound == null)
            {
                GameObject go = GameObject.Instantiate(pfb_bound);
                m_bound = go.GetComponent<as_bound>();
                RectTransform rt = go.GetComponent<RectTransform>();
                rt.SetParent(RT);
                rt.sizeDelta = Vector2.zero;
                rt.anchorMin = new Vector2(0, 0);
                rt.anchorMax = new Vector2(1, 1);
                rt.anchoredPosition = Vector2.zero;
                rt.localScale = Vector2.one;
                m_bound.gameObject.SetActive(false);
            }
            m_bound.m_parent = this;
            EventDispatcher.AddListener(EventName.EV_SEHideBounds, EV_SEHideBounds);
            EventDispatcher.AddListener<string>(EventName.EV_SEShowBount, EV_SEShowBounds);
        }
    }

    void EV_SEShowBounds(string n)
    {
        // Compares against the full object name, such as "child_42" as set by UseAsChildItem.
        if (name.Equals(n))
        {
            SetBoundShow(true);
        }
    }

    void EV_SEHideBounds()
    {
        SetBoundShow(false);
    }

    void OnDestroy()
    {
        if (useBound)
        {
            EventDispatcher.RemoveListener(EventName.EV_SEHideBounds, EV_SEHideBounds);
            EventDispatcher.RemoveListener<string>(EventName.EV_SEShowBount, EV_SEShowBounds);
        }
        OnDestoried();
    }

    public virtual void OnDestoried()
    {

    }

    //创建子物体
    protected as_baseItem _createByChildType(base_child_data.E_Type t)
    {
        // Types other than these three return null.
        switch (t)
        {
            case base_child_data.E_Type.image:
                return GameObject.Instantiate(m_ShowPanel.pfb_imageItem).GetComponent<as_imageItem>();
            case base_child_data.E_Type.text:
                return GameObject.Instantiate(m_ShowPanel.pfb_textItem).GetComponent<as_textItem>();
            case base_child_data.E_Type.com:
                return GameObject.Instantiate(m_ShowPanel.pfb_comItem).GetComponent<as_comItem>();
        }
        return null;
    }

    /// <summary>
    /// 根据数据 刷新子物体显示
    /// </summary>
    public virtual void FreshChildObjects()
    {
        // Old children are destroyed first, even when the early return then leaves the item with
        // none.
        CleanChildObjects();
        if (m_ChildDatas == null || m_ChildDatas.Count == 0 || m_ShowPanel==null)
        {
            return;
        }
        foreach (base_child_data data in m_ChildDatas)
        {
            as_baseItem item = _createByChildType(data.m_type);
            item.RT.SetParent(RT);
            item.RT.localScale = Vector2.one;
            item.m_ShowPanel = m_ShowPanel;
            item.UseAsChildItem(data);
            // In review mode the children get no UGDropPanel; outside it, each child gets one that
            // is linked to the child's bound frame when one exists.
            if (m_ShowPanel != null && !m_ShowPanel.isReview)
            {
                UGDropPanel panel = item.gameObject.AddComponent<UGDropPanel>();
                if(panel!=null && item.m_bound!=null)
                {
                    panel.m_bound = item.m_bound.gameObject;
                }
            }
            m_ChildList.Add(item.RT);
        }
    }
    /// <summary>
    /// 清除子物体
    /// </summary>
    public void CleanChildObjects()
    {
        foreach (RectTransform rt in m_ChildList)
        {
            if (rt != null)
            {
                // DestroyImmediate removes the children at once, so they are gone before
                // FreshChildObjects creates the new ones.
                DestroyImmediate(rt.gameObject);
            }
        }
        m_ChildList.Clear();
    }

    public enum ItemType
    {
        none,
        image,          //美术字
        text,            //text
        ddtext,          //typewriter
        selection,      //选项集
        loopTitle,      //rtext title
        player,        //voice player
        button,        //button
    }

    /// <summary>
    /// 将当前脚本物体用作子物体
    /// </summary>
    /// <param name="data"></param>
    public virtual void UseAsChildItem(base_child_data data)
    {
        m_childData = data;
        // The name takes the form "child_<uuid>", which SetDrog splits and EV_SEShowBounds
        // compares against.
        gameObject.name = "child_"+data.uuid;
        // Anchors and pivot sit at the parent's top-left, so data.pos is the offset of the item's
        // top-left corner from that point; for example, pos (10,-20) places it 10 right and 20
        // down.
        RT.anchorMin = new Vector2(0,1);
        RT.anchorMax = new Vector2(0, 1);
        RT.pivot = new Vector2(0, 1);
        RT.anchoredPosition = data.pos.vector();
        RT.sizeDelta = data.size.vector();
        RT.localEulerAngles = data.rotate.vector();
    }
}
