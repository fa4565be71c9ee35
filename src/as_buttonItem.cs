/*
 * A clickable item that shows an SE_selectionInfo as styled text, plus an optional still or
 * frame-animated picture. SetData styles the Text and, when a path is set, loads one texture from
 * "Game/image/<name>". For names starting "ani_" it instead loads numbered frames 1, 2, 3… until a
 * load returns null. OnUpdate advances the frame every third of a second, and OnClicked forwards
 * the click to m_func.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class as_buttonItem : as_baseItem
{
    public Text m_text;
    public RawImage m_image;
    public SE_selectionInfo m_data;

    /// <summary>
    /// Called with this item on click; a click does nothing while this is null.
    /// </summary>
    public System.Action<as_buttonItem> m_func;

    public void OnClicked()
    {
        if (m_func != null)
        {
            m_func(this);
        }
    }

    float delay = 0;
    int currentIndex = 0;
    string m_name;
    List<Texture2D> images = new List<Texture2D>();




    public override void OnAwake()
    {
        m_type = ItemType.button;
        base.OnAwake();
    }

    public void SetData(SE_selectionInfo data)
    {
        m_data = data;
        if (string.IsNullOrEmpty(m_data.m_path))
        {
            m_image.gameObject.SetActive(false);
        }
        else
        {
            m_image.gameObject.SetActive(true);
            SetImage(m_data.m_path);
        }
        m_text.color = m_data.m_fontColor.color();
        m_text.fontSize = m_data.m_fontSize;
        m_text.alignment = (TextAnchor)m_data.m_fontAl;
        m_text.font = FontInstance.Instance.GetFont(m_data.m_font);
        // Literal backslash-n sequences in the data become real line breaks.
        m_text.text = m_data.m_text.Replace("\\n", "\n");
    }

    private void SetImage(string name)
    {
        m_name = name;
        // Clearing the frames first stops an earlier animation from overwriting a newly loaded
        // still texture in OnUpdate.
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
        // Frame numbers start at 1 and must be contiguous, because the first missing number ends
        // loading and any later frames are never shown.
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
            delay = 0;
            currentIndex = 0;
        }
        else
        {
            // With no frames, images stays empty and OnUpdate leaves the texture untouched.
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
            delay += Time.deltaTime;
            // Whole frame periods are consumed in a loop, so a long frame still advances the right
            // number of steps; a delay of 0.7 s moves two frames and leaves about 0.033 s.
            while (delay > 0.33333333f)
            {
                delay -= 0.33333333f;
                currentIndex++;
            }

            // Wraps the index to the frame count; index 5 with 4 frames shows images[1].
            currentIndex %= images.Count;

            m_image.texture = images[currentIndex];
        }
    }

}
