/*
 * Fills a scrolling list with one tile for each png or jpg file, and for each "ani_" folder,
 * directly under Resources/Game/image in the data path. Every tile gets the caller's callback and
 * this panel as its parent, so picking a tile both reports it and closes the panel. None closes
 * the panel and reports an empty name with size 0×0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SE_ImageSelectPanel : MonoBehaviour
{
    public GameObject pfb_imageItem;
    public RectTransform m_list;

    Action<string, int, int> m_func;

    void Awake()
    {
    }

    public void OnClocked()
    {
        gameObject.SetActive(false);
    }

    public void None()
    {
        gameObject.SetActive(false);
        if (m_func != null)
        {
            m_func(string.Empty, 0, 0);
        }
    }

    public void SetData(Action<string, int, int> func)
    {
        m_func = func;

        int count = m_list.childCount;
        // Removes the old tiles, from last to first, before building new ones.
        for (int i = count - 1; i >= 0; i--)
        {
            Transform t = m_list.GetChild(i);
            if (t != null)
            {
                GameObject.DestroyObject(t.gameObject);
            }
        }

        string p = Path.Combine(Application.dataPath, "Resources/Game/image/");
        var list = new List<string>();
        UGFileUtil.getAllFiles(p, false, "*.png|*.jpg", list);
        for (int i = 0; i < list.Count; i++)
        {
            GameObject go = GameObject.Instantiate(pfb_imageItem);
            go.SetActive(true);
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.SetParent(m_list);
            rt.localScale = Vector2.one;
            ImageSelectItem item = go.GetComponent<ImageSelectItem>();
            // Drops the last four characters, the extension such as ".png" or ".jpg", to get the
            // resource name.
            item.SetData(list[i].Substring(0, list[i].Length - 4));

            item.m_parent = this;
            item.m_func = func;
        }

        list.Clear();

        p = Path.Combine(Application.dataPath, "Resources/Game/image/");
        // Folders are listed as well; only those whose names start with "ani_" become animated
        // tiles.
        UGFileUtil.getAllDirs(p, list, false);
        for(int i = 0; i < list.Count; i++)
        {
            if (list[i].StartsWith("ani_"))
            {
                GameObject go = GameObject.Instantiate(pfb_imageItem);
                go.SetActive(true);
                RectTransform rt = go.GetComponent<RectTransform>();
                rt.SetParent(m_list);
                rt.localScale = Vector2.one;
                ImageSelectItem item = go.GetComponent<ImageSelectItem>();
                item.SetData(list[i]);

                item.m_parent = this;
                item.m_func = func;
            }
        }
    }

}
