/*
 * A selectable option shown as styled text with an optional still or animated picture, a lock
 * overlay and a 2D trigger collider. SetData sizes the collider from SE_selectionInfo, loads the
 * picture and styles the text. OnUpdate cycles animation frames every third of a second. When
 * another 2D collider enters the trigger, the item reports its data to
 * m_ShowPanel.OnSelectionTriggerEntered. ShowLock toggles m_lock, which starts hidden from
 * OnAwake.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class as_selectionItem : as_baseItem
{

    public RawImage m_image;
    public Text m_text;
    public BoxCollider2D m_collider;
    public GameObject m_lock;

    float m_imagedelay = 0;
    int currentIndex = 0;
    string m_name;
    public SE_selectionInfo m_Data;

    List<Texture2D> images = new List<Texture2D>();

    public override void OnAwake()
    {
        m_type = ItemType.selection;
        base.OnAwake();
        // The lock starts hidden; ShowLock ignores a missing m_lock.
        ShowLock(false);
    }

    public void SetData(SE_selectionInfo data)
    {
        m_Data = data;
        m_collider.size = data.m_size.vector();
        if (string.IsNullOrEmpty(m_Data.m_path))
        {
            m_image.gameObject.SetActive(false);
        }
        else
        {
            m_image.gameObject.SetActive(true);
            SetImage(m_Data.m_path);
        }
        m_text.color = m_Data.m_fontColor.color();
        m_text.fontSize = m_Data.m_fontSize;
        m_text.alignment = (TextAnchor)m_Data.m_fontAl;
        m_text.font = FontInstance.Instance.GetFont(m_Data.m_font);
        // Literal backslash-n sequences in the data become real line breaks.
        m_text.text = m_Data.m_text.Replace("\\n", "\n");
    }

    private void SetImage(string name)
    {
        m_name = name;
        images.Clear();
        if (!m_name.StartsWith("ani_"))
        {
            InitWithImage();
        }
        else
        {
            InitWithImages();
        }
    }

    void InitWithImages()
    {
        string path = "Game/image/" + m_name + "/";
        int index = 1;
        while (index > 0)
        {
            Texture2D frame = ResourceManager.Instance.LoadResource<Texture2D>(path + index);
            if (frame == null)
            {
                index = 0;
            }
            else
            {
                index++;
                // Frames must be contiguous from 1, because a gap ends loading.
                images.Add(frame);
            }
        }
        if (images.Count > 0)
        {
            m_image.texture = images[0];
            m_imagedelay = 0;
            currentIndex = 0;
        }
        else
        {
            m_image.texture = null;
        }
    }

    void InitWithImage()
    {
        m_image.texture = ResourceManager.Instance.LoadResource<Texture2D>("Game/image/" + m_name);
        // A missing still texture gets alpha 0 and a loaded one full alpha. The animated path
        // leaves the colour unchanged, so it keeps whatever alpha was set last.
        if (m_image.texture == null)
        {
            m_image.color = new Color(1, 1, 1, 0);
        }
        else
        {
            m_image.color = new Color(1, 1, 1, 1);
        }
    }


    public override void OnUpdate()
    {
        base.OnUpdate();
        if (images.Count > 0)
        {
            m_imagedelay += Time.deltaTime;
            while (m_imagedelay > 0.33333333f)
            {
                m_imagedelay -= 0.33333333f;
                currentIndex++;
            }

            // Wraps the index to the frame count; index 4 with 4 frames shows images[0].
            currentIndex %= images.Count;

            m_image.texture = images[currentIndex];
        }
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Reports on every entry, so leaving and re-entering reports the same data again.
        if (m_ShowPanel != null)
        {
            m_ShowPanel.OnSelectionTriggerEntered(m_Data);
        }
    }

    public void ShowLock(bool b)
    {
        if (m_lock != null)
        {
            m_lock.SetActive(b);
        }
    }
}
