/*
 * A ticker-style title that shows SE_ImageTextInfo text next to an optional still or
 * frame-animated image. It scrolls the text leftward when the text is wider than the item. AddText
 * appends text and records the text rect's width before the change. OnUpdate waits until that
 * width changes, then either places short text at x = minus its width or starts scrolling at 100
 * units per second. Scrolling wraps back to x 0 once the text has moved past RT's width plus its
 * own.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class as_loopTitleItem : as_baseItem
{
    public RawImage m_image;
    public Text m_text;

    float m_imagedelay = 0;
    int currentIndex = 0;
    string m_name;
    public SE_ImageTextInfo m_Data;

    List<Texture2D> images = new List<Texture2D>();

    /// <summary>
    /// When m_step is 1 the text is scrolling; nothing in this class sets it back to 0.
    /// </summary>
    int m_step = 0;
    /// <summary>
    /// Set by AddText and cleared only when the text rect's width differs from m_width, so an
    /// append that leaves the width unchanged stays pending.
    /// </summary>
    bool m_add = false;
    float m_width = 0;
    RectTransform m_textRT;

    public override void OnAwake()
    {
        m_type = ItemType.loopTitle;
        base.OnAwake();
        m_textRT = m_text.rectTransform;
    }

    public void SetData(SE_ImageTextInfo data)
    {
        m_Data = data;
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
        m_text.alignment = (TextAnchor)m_Data.m_fontAl;
        m_text.font = FontInstance.Instance.GetFont(m_Data.m_font);
        m_text.fontSize = m_Data.m_fontSize;
        m_text.text = m_Data.m_text;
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
    }


    public override void OnUpdate()
    {
        base.OnUpdate();
        if (images.Count > 0)
        {
            m_imagedelay += Time.deltaTime;
            // Consumes whole third-of-a-second periods, so a slow frame can skip ahead several
            // images.
            while (m_imagedelay > 0.33333333f)
            {
                m_imagedelay -= 0.33333333f;
                currentIndex++;
            }

            currentIndex %= images.Count;

            m_image.texture = images[currentIndex];
        }
        if (m_add)
        {
            float maxWidth = m_textRT.rect.width;
            if (maxWidth != m_width)
            {
                m_add = false;
                m_width = maxWidth;
                if (m_width <= RT.rect.width)
                {
                    // Text that fits is placed at x = -width; a width of 120 gives x -120.
                    m_textRT.anchoredPosition = new Vector2(-m_width, m_textRT.anchoredPosition.y);
                }
                else if (m_step == 0)
                {
                    // Once scrolling has started, later appends only update m_width and never stop
                    // it.
                    m_step = 1;
                }
            }
        }
        if (m_step == 1)
        {
            Vector2 pos = m_textRT.anchoredPosition;
            pos.x += -Time.deltaTime * 100;
            // Wraps once x drops below -(RT width + text width); with RT 300 and text 500, the
            // reset comes after passing -800, which takes 8 s at 100 units per second.
            if (pos.x < -RT.rect.width - m_width)
            {
                pos.x = 0;
            }
            m_textRT.anchoredPosition = pos;
        }
    }

    public void AddText(string str, bool checkPoint = false)
    {
        m_width = m_textRT.rect.width;
        m_add = true;
        // With checkPoint, a comma separates the new text from existing text; the first piece is
        // added without one.
        m_text.text += checkPoint && m_text.text.Length > 0 ? "," + str : str;
    }
}
