/*
 * Shows a picture with a text label for one story item and reports clicks to a listener. SetData
 * or an image pick loads either one texture from "Game/image/<path>", or a numbered frame sequence
 * from that folder when the path starts with "ani_". Update cycles through those frames at three a
 * second. Values from a property panel are copied into the shared SE_ImageTextInfo by
 * OnExtProSaved, matched by uuid.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class se_loopTitlePanel : RTBase
{
    [HideInInspector]
    public StoryActionShowPanel m_showPanel;

    public RawImage m_image;
    public Text m_text;

    /// <summary>
    /// Invoked with this panel by OnClicked, except in review mode.
    /// </summary>
    public Action<se_loopTitlePanel> item_selected = null;

    /// <summary>
    /// Frames of an "ani_" sequence; while it is empty, Update leaves the texture alone.
    /// </summary>
    private List<Texture2D> _imageList = new List<Texture2D>();
    private float _imageDelay = 0;
    private int _imageIndex = 0;

    public SE_ImageTextInfo m_data; 

    public void SetData(SE_ImageTextInfo data)
    {
        m_data = data;
        // Clearing first keeps Update from showing the previous sequence's frames over a newly
        // loaded single image.
        _imageList.Clear();
        if (!m_data.m_path.StartsWith("ani_"))
        {
            InitWithImage();
        }
        else
        {
            InitWithImages();
        }
        m_text.color = m_data.m_fontColor.color();
        m_text.font = FontInstance.Instance.GetFont(m_data.m_font);
    }

    private void InitWithImages()
    {
        // Frames are loaded as 1, 2, 3 and so on; loading stops at the first number that returns
        // null, so a gap ends the sequence.
        var path = "Game/image/" + m_data.m_path + "/";
        var i = 1;
        while (i > 0)
        {
            var tex = ResourceManager.Instance.LoadResource<Texture2D>(path + i);
            if (tex == null)
                i = 0;
            else
            {
                ++i;
                _imageList.Add(tex);
            }
        }
        if (_imageList.Count > 0)
        {
            m_image.texture = _imageList[0];
            // Scales by aspect so the longer side stays 1: 200x100 gives (1, 0.5), 100x200 gives
            // (0.5, 1), and a square gives (1, 1).
            if(m_image.texture!=null)
            if (m_image.texture.width > m_image.texture.height)
                m_image.rectTransform.localScale = new Vector2(1, (float)m_image.texture.height / m_image.texture.width);
            else
                m_image.rectTransform.localScale = new Vector2((float)m_image.texture.width / m_image.texture.height, 1);

            _imageDelay = 0;
            _imageIndex = 0;
        }
        else
        {
            m_image.texture = null;
        }
    }

    private void InitWithImage()
    {
        m_image.texture = ResourceManager.Instance.LoadResource<Texture2D>("Game/image/" + m_data.m_path);
        if (m_image.texture != null)
        {
            if (m_image.texture.width > m_image.texture.height)
                m_image.rectTransform.localScale = new Vector2(1, (float)m_image.texture.height / m_image.texture.width);
            else
                m_image.rectTransform.localScale = new Vector2((float)m_image.texture.width / m_image.texture.height, 1);
        }
    }

    public string OnSave()
    {
        return string.Empty;
    }

    public void OnImageClicked()
    {
        if (!StoryEditor.Instance.checkEditAble)
            return;
        // The callback stores the chosen path and reloads; an empty path goes through the
        // single-image load. The panel then reports itself as selected.
        StoryEditor.Instance.GetImage((str,w,h) => {
            m_data.m_path = str;
            
            _imageList.Clear();
            if (string.IsNullOrEmpty(str))
            {
                InitWithImage();
            }
            else
            {
                if (!m_data.m_path.StartsWith("ani_"))
                {
                    InitWithImage();
                }
                else
                {
                    InitWithImages();
                }
            }
            OnClicked();
        });
    }

    public void OnClicked()
    {
        if (StoryEditor.Instance.Review)
            return;
        if (item_selected != null)
            item_selected(this);
    }

    void Update()
    {
        if (_imageList.Count > 0)
        {
            _imageDelay += Time.deltaTime;
            // Advances one frame per whole third of a second. With 0.2 s carried over and a 0.5 s
            // frame, the delay reaches 0.7, two frames pass and about 0.033 s remains; the modulo
            // then wraps the index.
            while (_imageDelay > 1f / 3f)
            {
                _imageDelay -= 1f / 3f;
                ++_imageIndex;
            }
            _imageIndex %= _imageList.Count;
            m_image.texture = _imageList[_imageIndex];
        }
    }

    /// <summary>
    /// Returns true only when uuid matches this item's data, so a caller can tell which panel took
    /// the values; otherwise nothing changes.
    /// </summary>
    public bool OnExtProSaved(int uuid ,StoryExtralPanel panel)
    {
        if (m_data.uuid == uuid)
        {
            m_data.m_size = panel.GetSize();
            m_data.m_pos = panel.GetPos();
            m_data.m_scale = panel.GetScale();
            m_data.m_rotate = panel.GetRotate();
            m_data.m_font = panel.GetFontName();
            m_data.m_fontColor = panel.GetFontColor();
            m_data.m_fontSize = panel.GetFontSize();
            return true;
        }

        return false;
    }
}
