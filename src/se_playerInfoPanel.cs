/*
 * Edits the player's picture, movement area, area flags and move speed in the story editor.
 * SetData fills the fields from SE_PlayerInfo. OnAreaChanged checks edited corners at once, and
 * OnSave checks them again before writing every field back. The area is a left-top and a
 * right-bottom corner with y growing upward, and the player's stored position must lie inside it.
 * Picture loading, the "ani_" animation and the aspect scaling work as in se_loopTitlePanel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class se_playerInfoPanel : RTBase
{
    [HideInInspector]
    public StoryActionShowPanel m_showPanel;

    public RawImage m_image;
    public InputField m_areaL;
    public InputField m_areaR;
    public InputField m_areaT;
    public InputField m_areaB;
    public Toggle m_areaMove;
    public Toggle m_showArea;
    public InputField m_moveSpeed;

    public Action<se_playerInfoPanel> item_selected = null;

    /// <summary>
    /// Fields are written straight into this object, so the caller's instance changes.
    /// </summary>
    public SE_PlayerInfo m_data;

    private List<Texture2D> _imageList = new List<Texture2D>();
    private float _imageDelay = 0;
    private int _imageIndex = 0;

    public void SetData(SE_PlayerInfo data)
    {
        m_data = data;
        _imageList.Clear();
        if (!m_data.m_path.StartsWith("ani_"))
        {
            InitWithImage();
        }
        else
        {
            InitWithImages();
        }
        m_areaL.text = "" + m_data.m_areaLT.x;
        m_areaT.text = "" + m_data.m_areaLT.y;
        m_areaR.text = "" + m_data.m_areaRB.x;
        m_areaB.text = "" + m_data.m_areaRB.y;
        m_areaMove.isOn = m_data.m_areaMove;
        m_showArea.isOn = m_data.m_showArea;
        m_moveSpeed.text = m_data.m_moveSpeed.ToString();
    }

    /// <summary>
    /// Reverts the fields to the stored corners in review mode, when a field is no number or when
    /// the player's position falls outside the new area.
    /// </summary>
    public void OnAreaChanged()
    {
        // In review mode the edit is refused and the fields go back to the stored corners.
        if(StoryEditor.Instance.Review)
        {
            StoryEditor.Instance.ShowPopMsg( "预览模式不支持该操作" );
            m_areaL.text = "" + m_data.m_areaLT.x;
            m_areaT.text = "" + m_data.m_areaLT.y;
            m_areaR.text = "" + m_data.m_areaRB.x;
            m_areaB.text = "" + m_data.m_areaRB.y;
            return;
        }

        var pos = m_data.m_pos.vector();
        float l, t, r, b;
        // The non-short-circuit & runs all four parses, so l, t, r and b are always assigned
        // before use; one non-numeric field still makes numbers false.
        bool numbers = float.TryParse(m_areaL.text, out l) & float.TryParse(m_areaT.text, out t) & float.TryParse(m_areaR.text, out r) & float.TryParse(m_areaB.text, out b);
        var lt = new Vector2(l, t);
        var rb = new Vector2(r, b);

        // Example: left-top (0,100) and right-bottom (200,0) accept a position of (50,50) but
        // reject (250,50) or (50,120). Points on an edge pass.
        if (!numbers || pos.x < lt.x || pos.x > rb.x || pos.y < rb.y || pos.y > lt.y)
        {           // 主角图片左上角在限定区域内即可
            StoryEditor.Instance.ShowPopMsg(numbers ? "主角初始坐标不在限定的区域内" : "限定区域必须是数字");
            m_areaL.text = ""+m_data.m_areaLT.x;
            m_areaT.text = "" + m_data.m_areaLT.y;
            m_areaR.text = "" + m_data.m_areaRB.x;
            m_areaB.text = "" + m_data.m_areaRB.y;
            return;
        }

        m_data.m_areaLT.set(lt);
        m_data.m_areaRB.set(rb);

        // With a show panel attached, the player is redrawn with the new area at once.
        if (m_showPanel != null)
            m_showPanel.ResetPlayer(m_data);
    }

    private void InitWithImages()
    {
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
            if (m_image.texture != null)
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

    /// <summary>
    /// Returns an error message, or an empty string on success; nothing is written when an area
    /// field is no number or the position is outside the area.
    /// </summary>
    public string OnSave()
    {
        // The position is read and written back unchanged; only the area, the flags and the speed
        // come from the fields.
        Vector2 pos = m_data.m_pos.vector();
        float l, t, r, b;
        if (!(float.TryParse(m_areaL.text, out l) & float.TryParse(m_areaT.text, out t) & float.TryParse(m_areaR.text, out r) & float.TryParse(m_areaB.text, out b)))
        {
            return "限定区域必须是数字";
        }
        var lt = new Vector2(l, t);
        var rb = new Vector2(r, b);
        // Repeats the bounds test of OnAreaChanged, so OnSave stores no area that excludes the
        // current position.
        if (pos.x < lt.x || pos.x > rb.x || pos.y < rb.y || pos.y > lt.y)
        {
            return "主角初始坐标不在限定的区域内";
        }
        m_data.m_pos.set(pos);
        m_data.m_areaLT.set(lt);
        m_data.m_areaRB.set(rb);
        m_data.m_areaMove = m_areaMove.isOn;

        m_data.m_showArea = m_showArea.isOn;
        // If the speed text is no number, TryParse writes 0 into m_moveSpeed and the save still
        // returns success.
        float.TryParse(m_moveSpeed.text, out m_data.m_moveSpeed);
        return string.Empty;
    }

    public void OnImageClicked()
    {
        if (!StoryEditor.Instance.checkEditAble)
            return;
        // Same flow as in the title panel: the chosen path is stored, the image or the frames are
        // reloaded, and the panel reports itself as selected.
        StoryEditor.Instance.GetImage((str, w, h) => {
            m_data.m_path = str;
            if(string.IsNullOrEmpty(str))
            {
                _imageList.Clear();
                InitWithImage();
            }
            else
            {
                _imageList.Clear();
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
        // One frame per third of a second, wrapping at the end of the list, as in the title panel.
        if (_imageList.Count > 0)
        {
            _imageDelay += Time.deltaTime;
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
    /// Copies position, size, scale and rotation with no uuid check and no return value, and leaves
    /// fonts alone. The new position is not tested against the area here.
    /// </summary>
    public void OnExtProSaved(StoryExtralPanel panel)
    {
        m_data.m_pos = panel.GetPos();
        m_data.m_size = panel.GetSize();
        m_data.m_scale = panel.GetScale();
        m_data.m_rotate = panel.GetRotate();
    }
}
