/*
 * A player item that shows a still or frame-animated picture from SE_PlayerInfo, with a 2D box
 * collider sized from the same data. SetData loads the texture from "Game/image/<path>". For
 * "ani_" names it loads numbered frames 1, 2, 3… until one is missing. OnUpdate then cycles the
 * frames at three per second.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class as_playerItem : as_baseItem
{
    public RawImage m_image;
    public BoxCollider2D m_collider;

    float m_imagedelay = 0;
    int currentIndex = 0;
    string m_name;
    public SE_PlayerInfo m_Data;

    List<Texture2D> images = new List<Texture2D>();

    public override void OnAwake()
    {
        m_type = ItemType.loopTitle;
        base.OnAwake();
    }

    public void SetData(SE_PlayerInfo data)
    {
        m_Data = data;
        SetImage(m_Data.m_path);
        // The collider size comes from the data, independent of the picture's size.
        m_collider.size = m_Data.m_size.vector();
    }

    private void SetImage(string name)
    {
        m_name = name;
        // Clearing the frames stops an earlier animation from replacing a newly loaded still
        // texture.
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
                // Frames must be contiguous from 1, because the first missing number ends loading.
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
            // With no frames, images stays empty and OnUpdate leaves the texture alone.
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
            // A 0.7 s frame advances two images and carries about 0.033 s forward.
            while (m_imagedelay > 0.33333333f)
            {
                m_imagedelay -= 0.33333333f;
                currentIndex++;
            }

            // Wraps the index to the frame count; index 5 with 3 frames shows images[2].
            currentIndex %= images.Count;

            m_image.texture = images[currentIndex];
        }
    }
}
