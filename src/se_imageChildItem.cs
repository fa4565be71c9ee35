/*
 * A child row that previews an image_child_data. A path starting with "ani_" is read as a folder
 * of numbered frames played as an animation, and any other non-empty path as a single image under
 * Game/image/. In both cases the RawImage is scaled so its longer side is 1 and the aspect ratio
 * is kept. OnUpdate steps through the frames, and choosing a new image through StoryEditor reloads
 * the preview and then notifies the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class se_imageChildItem : se_baseChildItem {

    image_child_data _data;
    public RawImage m_image;
    /// <summary>
    /// Seconds gathered toward the next frame.
    /// </summary>
    float delay = 0;
    int currentIndex = 0;
    List<Texture2D> images = new List<Texture2D>();

    public override void SetData(base_child_data data)
    {
        base.SetData(data);
        _data = data as image_child_data;
        // Clearing the frame list stops any earlier animation; an empty path leaves the current
        // texture as it is.
        images.Clear();
        if(_data.path.Length > 0)
        {
            if(!_data.path.StartsWith("ani_"))
            {
                InitWithImage();
            }
            else
            {
                InitWithImages();
            }
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if(images.Count > 0)
        {
            delay += Time.deltaTime;
            // Frames advance every third of a second, and a long frame can skip several: a delta
            // of 0.7 advances two frames and carries about 0.033 s over.
            while (delay > 0.33333333f)
            {
                delay -= 0.33333333f;
                ++currentIndex;
            }
            // Wrapping keeps the index inside the list, so playback loops.
            currentIndex %= images.Count;
            m_image.texture = images[currentIndex];
        }
    }

    void InitWithImage()
    {
        m_image.texture = ResourceManager.Instance.LoadResource<Texture2D>("Game/image/" + _data.path);
        if (m_image.texture != null)
        {
            if (m_image.texture.width > m_image.texture.height)
            {
                // A 200×100 texture gets scale (1, 0.5), and a 100×200 one gets (0.5, 1).
                m_image.rectTransform.localScale = new Vector2(1, (float)m_image.texture.height / (float)m_image.texture.width);
            }
            else
            {
                m_image.rectTransform.localScale = new Vector2((float)m_image.texture.width / (float)m_image.texture.height, 1);
            }
        }
    }

    void InitWithImages()
    {
        images.Clear();
        string path = "Game/image/" + _data.path + "/";
        // Frames load as path/1, path/2 and so on until the first missing number; setting index to
        // 0 ends the loop.
        int index = 1;
        while(index > 0)
        {
            Texture2D frame = ResourceManager.Instance.LoadResource<Texture2D>(path + index);
            if(frame == null)
            {
                index = 0;
            }
            else
            {
                ++index;
                images.Add(frame);
            }
        }
        if(images.Count > 0)
        {
            m_image.texture = images[0];
            if (m_image.texture != null)
            {
                if (m_image.texture.width > m_image.texture.height)
                {
                    m_image.rectTransform.localScale = new Vector2(1, (float)m_image.texture.height / (float)m_image.texture.width);
                }
                else
                {
                    m_image.rectTransform.localScale = new Vector2((float)m_image.texture.width / (float)m_image.texture.height , 1);
                }
            }
            // Playback restarts from the first frame.
            delay = 0;
            currentIndex = 0;
        }
        else
        {
            // A folder without frame 1 leaves the preview empty.
            m_image.texture = null;
        }
    }

    //选择图片
    public void OnSelectImageClicked()
    {
        // Nothing happens while StoryEditor reports editing as disabled.
        if (StoryEditor.Instance.checkEditAble == false)
            return;
        StoryEditor.Instance.GetImage(delegate (string str , int w , int h) 
        {
            if(!string.IsNullOrEmpty(str))
            {
                // The chosen path replaces the stored one whether empty or not, and the preview is
                // rebuilt before the parent is notified.
                _data.path = str;
                SetData(m_data);
                OnDataChanged();
            }
            else
            {
                _data.path = str;
                SetData(m_data);
                OnDataChanged();
            }
        } );
    }
}
