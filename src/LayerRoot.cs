/*
 * Manages one UI layer. Each added panel is wrapped in a fresh copy of pfb_panelRoot, named after
 * the panel plus "_canvas" and stretched to fill the layer, and its override-sorting Canvas is
 * tracked in m_rootList. List order is stacking order: entry i gets m_sortOrder + (i + 1) *
 * m_panelOrderDis, so the last entry draws on top. Removal hands the wrapper's RectTransform to
 * PanelManager.AddToCash and then destroys the wrapper immediately, returning the panel name
 * without the suffix.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LayerRoot : MonoBehaviour
{

    /// <summary>
    /// Suffix appended to wrapper names and stripped again to recover the panel name.
    /// </summary>
    private const string ROOT_NAME = "_canvas";
    [SerializeField]
    private GameObject pfb_panelRoot;

    /// <summary>初始化层级</summary>
    public PanelConfig.E_PanelLayer m_layerName;
    private RectTransform m_rt;
    public RectTransform RT
    {
        get {
            if (m_rt == null)
            {
                m_rt = gameObject.GetComponent<RectTransform>();
            }
            return m_rt;
        }
    }
    private Canvas m_cs;
    public Canvas CS
    {
        get
        {
            if (m_cs == null)
            {
                m_cs = gameObject.GetComponent<Canvas>();
            }
            return m_cs;
        }
    }

    private int m_sortOrder;
    [SerializeField]
    private int m_panelOrderDis = 1;


    //记录该层包含的所有面板
    private List<Canvas> m_rootList = new List<Canvas>();

    /// <summary>
    /// 设置基基础层级
    /// </summary>
    public void SetSortOrder(int n)
    {
        m_sortOrder = n;
        // Override sorting lets this layer's canvas use its own order instead of its parent's.
        CS.overrideSorting = true;
        CS.sortingOrder = n;
        ReFreshOrders();
    }

    public bool IsOnTop(Canvas panelRoot)
    {
        if (m_rootList.Contains(panelRoot))
        {
            // On top means last in the list, since that entry gets the highest order.
            return m_rootList.IndexOf(panelRoot) == m_rootList.Count - 1;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// 显示置顶
    /// </summary>
    /// <param name="panelRoot"></param>
    public void MoveToTop(Canvas panelRoot)
    {
        if (m_rootList.Contains(panelRoot))
        {
            m_rootList.Remove(panelRoot);
            m_rootList.Add(panelRoot);
            ReFreshOrders();
            CheckSpecial();
        }
    }

    /// <summary>
    /// 删除所有
    /// </summary>
    public List<string> RemoveAllPanels()
    {
        List<string> names = new List<string>();
        // Destroyed (null) entries are skipped and contribute no name; the list is cleared
        // afterwards either way.
        int n = m_rootList.Count;
        for(int i=0;i<n;i++)
        {
            Canvas panelRoot = m_rootList[i];
            if(panelRoot != null)
            {
                names.Add(panelRoot.name.Replace(ROOT_NAME, string.Empty));
                PanelManager.Instance.AddToCash(m_rootList[i].GetComponent<RectTransform>());
                GameObject.DestroyImmediate(m_rootList[i].gameObject);
            }
        }
        m_rootList.Clear();
        CheckSpecial();
        return names;

    }

    /// <summary>
    /// 检查特殊处理节点
    /// </summary>
    void CheckSpecial()
    {
    }

    /// <summary>
    /// 删除面板
    /// </summary>
    /// <param name="panelRoot"></param>
    public string RemovePanel(Canvas panelRoot)
    {
        // The name is taken before the wrapper is destroyed; a panel not in this layer returns an
        // empty string and nothing is destroyed.
        string panelName = panelRoot.name.Replace(ROOT_NAME, string.Empty);
        if (m_rootList.Contains(panelRoot))
        {
            m_rootList.Remove(panelRoot);
            PanelManager.Instance.AddToCash(panelRoot.GetComponent<RectTransform>());
            GameObject.DestroyImmediate(panelRoot.gameObject);
            CheckSpecial();
            return panelName;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// 添加面板到该层
    /// </summary>
    /// <param name="panel"></param>
    public Canvas AddPanel(RectTransform panel)
    {
        GameObject rootObj = GameObject.Instantiate<GameObject>(pfb_panelRoot);
        rootObj.gameObject.SetActive(true);
        rootObj.name = panel.name + ROOT_NAME;
        RectTransform rootRt = rootObj.GetComponent<RectTransform>();

        //设置基本属性
        rootRt.SetParent(RT);
        rootRt.localScale = Vector2.one;
        rootRt.pivot = Vector2.one * 0.5f;
        rootRt.anchoredPosition = Vector2.zero;
        rootRt.anchorMin = Vector2.zero;
        rootRt.anchorMax = Vector2.one;
        // Anchors from 0 to 1 with a zero sizeDelta make the wrapper fill the layer exactly; the
        // panel gets the same settings inside the wrapper.
        rootRt.sizeDelta = Vector2.zero;

        Canvas rootCanvas = rootObj.GetComponent<Canvas>();
        rootCanvas.overrideSorting = true;
        // A new panel joins at the end, so it starts on top.
        m_rootList.Add(rootCanvas);

        //设置子节点属性
        panel.SetParent(rootRt);
        panel.localScale = Vector2.one;
        panel.pivot = Vector2.one * 0.5f;
        panel.anchoredPosition = Vector2.zero;
        panel.anchorMin = Vector2.zero;
        panel.anchorMax = Vector2.one;
        panel.sizeDelta = Vector2.zero;

        ReFreshOrders();
        CheckSpecial();
        return rootCanvas;
    }

    /// <summary>
    /// 重新刷新层级
    /// </summary>
    public void ReFreshOrders()
    {
        int n = m_rootList.Count;
        for (int i = 0; i < n; i++)
        {
            // For example, with m_sortOrder 100 and a gap of 1, three panels get 101, 102 and 103;
            // with a gap of 10 they get 110, 120 and 130.
            m_rootList[i].sortingOrder = m_sortOrder + (i + 1) * m_panelOrderDis;
        }
    }

}
