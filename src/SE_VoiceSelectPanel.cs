/*
 * Voice picker. It lists every .ogg file under Resources/Game/sounds after a leading "none" entry,
 * plays previews through m_audioSource and returns the chosen name. Show stores the callback, then
 * Fresh rebuilds the list and highlights the entry named by v, or "none" when v is empty.
 * m_currentItem keeps one entry highlighted at a time. OK reports and closes only while an entry
 * is selected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SE_VoiceSelectPanel : MonoBehaviour
{
    public RectTransform m_list;
    public GameObject pfb_item;
    public AudioSource m_audioSource;

    audio_select_item m_currentItem;

    Action<string> m_func;

    // Use this for initialization
    void Start()
    {

    }

    public void Show(string v, Action<string> func)
    {
        m_func = func;
        Fresh(v);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Fresh(string v = "")
    {
        int count = m_list.childCount;
        for (int i = count - 1; i >= 0; i--)
        {
            Transform t = m_list.GetChild(i);
            if (t != null)
            {
                GameObject.DestroyObject(t.gameObject);
            }
        }

        // The old entries were just destroyed, so the selection is cleared too.
        m_currentItem = null;

        List<string> list = new List<string>();
        string p = Path.Combine(Application.dataPath, "Resources/Game/sounds/");
        UGFileUtil.getAllFiles(p, false, "*.ogg", list);

        audio_select_item selected = null;
        GameObject item = GameObject.Instantiate(pfb_item);
        item.SetActive(true);
        RectTransform rt = item.GetComponent<RectTransform>();
        rt.SetParent(m_list);
        rt.localScale = Vector2.one;
        audio_select_item noneItem = item.GetComponent<audio_select_item>();
        // The "none" entry comes first and stands for an empty voice name.
        noneItem.SetNull(this);
        if (string.IsNullOrEmpty(v))
            selected = noneItem;

        count = list.Count;
        for (int i = 0; i < count; i++)
        {
            string s = list[i].Replace(".ogg", string.Empty);

            item = GameObject.Instantiate(pfb_item);
            item.SetActive(true);
            rt = item.GetComponent<RectTransform>();
            rt.SetParent(m_list);
            rt.localScale = Vector2.one;

            audio_select_item aItem = item.GetComponent<audio_select_item>();
            aItem.SetData(s, this);
            // The first match wins; if v names no listed file, nothing is highlighted.
            if (selected == null)
            {
                if (!string.IsNullOrEmpty(v) && v.Equals(s))
                {
                    selected = aItem;
                }
            }
        }
        OnItemSelected(selected);
    }

    public void play(string voice)
    {
        AudioClip clip = ResourceManager.Instance.LoadResource<AudioClip>("Game/sounds/" + voice);
        if(clip != null)
        {
            // Stopping first cuts off any preview still playing before the clip is swapped.
            m_audioSource.Stop();
            m_audioSource.clip = clip;
            m_audioSource.loop = false;
            m_audioSource.Play();
        }
    }

    /// <summary>
    /// Unhighlights the previous entry before highlighting the new one; passing null just clears
    /// the selection.
    /// </summary>
    public void OnItemSelected(audio_select_item item)
    {
        if (m_currentItem != null)
        {
            m_currentItem.SetLight(false);
            m_currentItem = null;
        }
        m_currentItem = item;
        if (m_currentItem != null)
            m_currentItem.SetLight(true);
    }

    /// <summary>
    /// With nothing selected the panel stays open and the callback isn't called; choosing "none"
    /// sends an empty string.
    /// </summary>
    public void OnSureClicked()
    {
        if (m_currentItem != null)
        {
            if(m_func != null)
            {
                m_func(m_currentItem.m_voice);
            }
            gameObject.SetActive(false);
        }
    }

    public void OnCancelClicked()
    {
        gameObject.SetActive(false);
    }
}
