/*
 * A tile that shows either one image or an animated series loaded through ResourceManager under
 * "Game/image/", with its name as a label. Names starting with "ani_" load the numbered frames 1,
 * 2, 3 and so on from a folder until one fails to load, and Update cycles them at three frames per
 * second. The image is scaled to keep its aspect ratio and the label is scaled inversely. A click
 * sends the name and texture size to m_func and hides the parent panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageSelectItem : MonoBehaviour
{
    public RawImage m_image;
    public Text m_text;
    public Action<string, int, int> m_func;
    [HideInInspector]
    public SE_ImageSelectPanel m_parent;

    string m_name;
    
    RectTransform _rt;
    /// <summary>
    /// Looked up on first use and cached.
    /// </summary>
    public RectTransform RT
    {
        get
        {
            if(_rt == null)
            {
                _rt = gameObject.GetComponent<RectTransform>();
            }
            return _rt;
        }
    }

    /// <summary>
    /// Seconds each animation frame stays on screen.
    /// </summary>
    public const float frameTime = 1.0f / 3;
    float delay = 0;
    int currentIndex = 0;

    List<Texture2D> images = new List<Texture2D>();


    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(images.Count > 0)
        {
            delay += Time.deltaTime;
            // Looping catches up several frames after a long pause: a 0.8 s delta from zero
            // advances two frames and leaves about 0.133 s.
            while (delay > frameTime)
            {
                delay -= frameTime;
                currentIndex++;
            }
            // Wraps the index so the animation repeats.
            currentIndex = currentIndex % images.Count;
            m_image.texture = images[currentIndex];
        }
        
    }

    public void SetData(string name)
    {
        m_name = name;
        // Clearing drops the previous frames, so a tile given a single image stops animating.
        images.Clear();
        if(name.StartsWith("ani_"))
        {
            InitWithImages();
        }
        else
        {
            InitWithImage();
        }
        m_text.text = m_name;
        
    }

    void InitWithImages()
    {
        string baseName = "Game/image/" + m_name + "/";
        int index = 1;
        // The loop ends at the first missing frame number, so a gap in the numbering cuts the
        // series off there.
        while(index > 0)
        {
            Texture2D t = ResourceManager.Instance.LoadResource<Texture2D>(baseName + index);
            if(t != null)
            {
                index++;
                images.Add(t);
            }
            else
            {
                index = 0;
            }
        }
        if (images.Count > 0)
        {
            m_image.texture = images[0];

            if (m_image.texture != null)
            {
                // Shrinks the shorter side: a 200×100 texture gets scale (1, 0.5) and the label
                // gets (1, 2), so the text isn't squashed.
                if (m_image.texture.width > m_image.texture.height)
                {
                    m_image.rectTransform.localScale = new Vector2(1, (float)m_image.texture.height / m_image.texture.width);
                }
                else
                {
                    m_image.rectTransform.localScale = new Vector2((float)m_image.texture.width / m_image.texture.height, 1);
                }
                m_text.rectTransform.localScale = new Vector2(1 / m_image.rectTransform.localScale.x, 1 / m_image.rectTransform.localScale.y);
            }

            delay = 0;
            currentIndex = 0;
        }
        else
        {
            // An empty folder leaves the tile without a texture.
            m_image.texture = null;
        }
    }

    void InitWithImage()
    {
        m_image.texture = ResourceManager.Instance.LoadResource<Texture2D>("Game/image/" + m_name);

        if (m_image.texture != null)
        {
            if (m_image.texture.width > m_image.texture.height)
            {
                m_image.rectTransform.localScale = new Vector2(1, (float)m_image.texture.height / m_image.texture.width);
            }
            else
            {
                m_image.rectTransform.localScale = new Vector2((float)m_image.texture.width / m_image.texture.height, 1);
            }
            m_text.rectTransform.localScale = new Vector2(1 / m_image.rectTransform.localScale.x, 1 / m_image.rectTransform.localScale.y);
        }
        
    }

    public void OnClicked()
    {
        if(m_func != null)
        {
            // Sends back the name and size of whatever texture is showing now; for an animation
            // this is the current frame, and a tile with no image sends 0×0.
            m_func(m_name, m_image.texture == null ? 0 : m_image.texture.width, m_image.texture == null ? 0 : m_image.texture.height);
        }
        if(m_parent != null)
        {
            m_parent.gameObject.SetActive(false);
        }
    }
}
