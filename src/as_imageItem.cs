/*
 * A picture item with an optional caption. SetImage loads one texture from "Game/image/<name>", or
 * numbered frames for names starting "ani_", and makes the image transparent when nothing loads.
 * OnUpdate steps through the frames every third of a second. SetText either shows the caption at
 * once or reveals it progressively over the per-character time multiplied by its length.
 * UseAsChildItem takes the image path from image_child_data.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class as_imageItem : as_baseItem
{
    [SerializeField]
    RawImage m_image;
    public Text m_text;

    float delay = 0;
    int currentIndex = 0;
    string m_name;

    /// <summary>
    /// While m_textStep is 1 a caption reveal is running; m_textdelay is the time elapsed and
    /// m_textShowTime the total reveal time.
    /// </summary>
    float m_textdelay = -1f;
    float m_textShowTime = 5f;
    string m_str;
    int m_textStep = 0;

    List<Texture2D> images = new List<Texture2D>();

    public override void OnAwake()
    {
        m_type = ItemType.image;
        base.OnAwake();
    }



    public override void OnUpdate()
    {
        base.OnUpdate();
        if (images.Count > 0)
        {
            delay += Time.deltaTime;
            while (delay > 0.33333333f)
            {
                delay -= 0.33333333f;
                currentIndex++;
            }

            // Wraps the index to the frame count; index 6 with 4 frames shows images[2].
            currentIndex %= images.Count;

            m_image.texture = images[currentIndex];
        }

        if (m_textStep == 1)
        {
            m_textdelay += Time.deltaTime;
            if (m_textdelay > m_textShowTime)
            {
                m_text.text = m_str;
                m_textdelay = 0f;
                m_textStep = 0;
                m_text.text = m_str;
            }
            else
            {
                // Shows a prefix proportional to elapsed time, truncated; with 20 characters, 2 s
                // in total and 0.5 s elapsed, the first 5 characters appear.
                m_text.text = m_str.Substring(0, (int)(m_str.Length * (m_textdelay / m_textShowTime)));
            }
        }
    }

    public void SetText(string str, float st = -1f)
    {
        str = str.Replace("\\n", "\n");
        // A zero or negative st, including the default -1, shows the whole caption immediately.
        if (st > 0)
        {
            m_text.text = string.Empty;
            m_textStep = 1;
            m_str = str;
            m_textdelay = 0;
            // Total reveal time is the per-character time multiplied by the length; 0.1 s × 30
            // characters gives 3 s.
            m_textShowTime = st * str.Length;
        }
        else
        {
            m_text.text = str;
            m_textStep = 0;
        }
    }

    public void SetImage(string name)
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
                // Frames must be numbered contiguously from 1, because the first gap ends loading.
                index++;
                images.Add(frame);
            }
        }
        if (images.Count > 0)
        {
            m_image.texture = images[0];
            delay = 0;
            currentIndex = 0;
            // Alpha 1 shows loaded frames; alpha 0 hides the image when nothing loaded.
            m_image.color = new Color(1, 1, 1, 1);
        }
        else
        {
            m_image.texture = null;
            m_image.color = new Color(1, 1, 1, 0);
        }
    }

    void InitWithImage()
    {
        m_image.texture = ResourceManager.Instance.LoadResource<Texture2D>("Game/image/" + m_name);
        if (m_image.texture == null)
        {
            m_image.color = new Color(1, 1, 1, 0);
        }
        else
        {
            m_image.color = new Color(1, 1, 1, 1);
        }
    }

    image_child_data _childData;
    public override void UseAsChildItem(base_child_data data)
    {
        base.UseAsChildItem(data);
        _childData = data as image_child_data;
        SetImage(_childData.path);
    }
}
