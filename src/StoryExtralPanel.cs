/*
 * Edits the position, size, rotation, scale and text settings of a target object and keeps the
 * fields and the target in step in both directions. SetData points the panel at a Transform, and
 * optionally at its RectTransform and a Text, and fills the fields from them. Each field's changed
 * callback, wired in Awake, writes its value back to the target, and Update reads position and
 * size back when the target moves or resizes from elsewhere. Stored presets from StoryEditor are
 * listed as items that apply their values when clicked, and the current values can be saved as a
 * new preset. OnEnable clears every target, so nothing is written until SetData runs again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoryExtralPanel : MonoBehaviour
{
    public ex_value_item m_posX;
    public ex_value_item m_posY;
    public GameObject pfb_shoucang;
    public RectTransform m_shoucangList;
    
    public ex_value_item m_width;
    public ex_value_item m_height;
    public ex_value_item m_rotateZ;
    public ex_value_item m_scaleX;
    public ex_value_item m_scaleY;
    public ex_value_item m_fontSize;
    public Image m_colorImage;
    public GameObject m_fontPanel;
    /// <summary>
    /// Alignment toggles named by column and row, "0_0" to "2_2". The first digit means 0 left, 1
    /// center, 2 right; the second means 0 lower, 1 middle, 2 upper.
    /// </summary>
    public List<Toggle> m_altogs = new List<Toggle>();

    /// <summary>
    /// Target transform; while null, position, rotation and scale are not synced.
    /// </summary>
    private Transform m_t;
    /// <summary>
    /// Set only when the target has a RectTransform; it controls size syncing and whether preset
    /// transform values are applied.
    /// </summary>
    private RectTransform m_rt;
    /// <summary>
    /// Last position and size seen, so Update refreshes the fields only on a real change and does
    /// not echo the panel's own writes.
    /// </summary>
    private Vector3 m_lastPos;
    private Vector2 m_lastSize;
    /// <summary>
    /// Target text; while null, the font panel is hidden and font values are not applied.
    /// </summary>
    private Text m_tx;
    public Dropdown fontName;
    /// <summary>
    /// Current alignment, worked out from the toggles by OnAlChanged.
    /// </summary>
    public TextAnchor m_al;
    #region getDatas

    /// <summary>
    /// 获取坐标数据。
    /// </summary>
    /// <returns></returns>
    public FVector2 GetPos()
    {
        // Position and size are read back as whole numbers through GetIntData.
        return new FVector2(m_posX.GetIntData(), m_posY.GetIntData());
    }
    /// <summary>
    /// 设置坐标数据。
    /// </summary>
    /// <param name="pos"></param>
    public void SetPos(FVector2 pos)
    {
        // These setters fill the fields and then call the matching change handler directly, so the
        // value reaches the target at once.
        m_posX.SetData((int)pos.x, false);
        m_posY.SetData((int)pos.y, false);
        _posChanged();
    }

    /// <summary>
    /// 获取大小数据。
    /// </summary>
    /// <returns></returns>
    public FVector2 GetSize()
    {
        return new FVector2(m_width.GetIntData(), m_height.GetIntData());
    }
    /// <summary>
    /// 设置大小数据。
    /// </summary>
    /// <param name="size"></param>
    public void SetSize(FVector2 size)
    {
        m_width.SetData((int)size.x, false);
        m_height.SetData((int)size.y, false);
        _sizeChanged();
    }

    /// <summary>
    /// 获取旋转数据。
    /// </summary>
    /// <returns></returns>
    public FVector3 GetRotate()
    {
        // Only Z rotation is edited; X and Y are reported as 0.
        return new FVector3(0, 0, m_rotateZ.GetIntData());
    }
    /// <summary>
    /// 设置旋转数据。
    /// </summary>
    /// <param name="r"></param>
    public void SetRotate(int r)
    {
        m_rotateZ.SetData(r, false);
        _rotateChanged();
    }

    /// <summary>
    /// 获取缩放数据
    /// </summary>
    /// <returns></returns>
    public FVector3 GetScale()
    {
        // Scale is read as floats, unlike position, size and rotation.
        return new FVector3(m_scaleX.GetFlotData(), m_scaleY.GetFlotData(), 1);
    }
    /// <summary>
    /// 设置缩放数据。
    /// </summary>
    /// <param name="scale"></param>
    public void SetScale(FVector2 scale)
    {
        m_scaleX.SetData(scale.x, false);
        m_scaleY.SetData(scale.y, false);
        _scaleChanged();
    }

    /// <summary>
    /// 获取字体大小数据。
    /// </summary>
    /// <returns></returns>
    public int GetFontSize()
    {
        return m_fontSize.GetIntData();
    }
    /// <summary>
    /// 设置字体大小数据。
    /// </summary>
    /// <param name="s"></param>
    public void SetFontSize(int s)
    {
        m_fontSize.SetData(s, false);
        _fontSizeChanged();
    }

    /// <summary>
    /// 获取颜色数据。
    /// </summary>
    /// <returns></returns>
    public IColor GetFontColor()
    {
        // The swatch image's color also serves as the stored font color.
        return new IColor(m_colorImage.color);
    }
    /// <summary>
    /// 设置颜色数据1。
    /// </summary>
    /// <param name="c"></param>
    public void SetFontColor(IColor c)
    {
        m_colorImage.color = c.color();
        _fontColorChanged();
    }
    /// <summary>
    /// 设置颜色数据2。
    /// </summary>
    /// <param name="c"></param>
    public void SetFontColor(Color c)
    {
        m_colorImage.color = c;
        _fontColorChanged();
    }
    #endregion

#region settingDatas

    public void SetData(Transform rt, int rotation = 0, Text tx = null)
    {
        // A null target hides the whole panel.
        if (rt == null)
        {
            gameObject.SetActive(false);
            return;
        }

        m_t = rt;
        m_posX.SetData((int)m_t.localPosition.x, true);
        m_posY.SetData((int)m_t.localPosition.y, true);
        // Starting point for the change detection in Update.
        m_lastPos = m_t.localPosition;
        // Size tracking is reset and set up again only if the target has a RectTransform.
        m_lastSize = Vector2.zero;
        m_rt = null;

        RectTransform rectTransform = m_t.GetComponent<RectTransform>();
        if (rectTransform == null)
        {
            m_width.gameObject.SetActive(false);
            m_height.gameObject.SetActive(false);
        }
        else
        {
            m_rt = rectTransform;
            // m_lastSize tracks rect.size, while the width and height fields start from sizeDelta;
            // the two differ when the anchors are stretched apart.
            m_lastSize = rectTransform.rect.size;
            m_width.gameObject.SetActive(true);
            m_height.gameObject.SetActive(true);
            m_width.SetData((int)rectTransform.sizeDelta.x, true);
            m_height.SetData((int)rectTransform.sizeDelta.y, true);
        }

        // Rotation comes from the caller, not from the transform's angles.
        m_rotateZ.SetData(rotation, true);
        m_scaleX.SetData(m_t.localScale.x, true);
        m_scaleY.SetData(m_t.localScale.y, true);

        m_tx = tx;
        if (m_tx == null)
        {
            m_fontPanel.SetActive(false);
        }
        else
        {
            m_fontPanel.SetActive(true);
            m_fontSize.SetData(m_tx.fontSize, true);
            m_colorImage.color = m_tx.color;

            int fontIndex = 0;
            // Selects the dropdown entry whose name matches the text's font; with no match, the
            // dropdown keeps its previous value.
            foreach (var f in FontInstance.Instance.fontList)
            {
                if (m_tx.font.name.Equals(f.name))
                {
                    fontName.value = fontIndex;
                    break;
                }
                fontIndex++;
            }

            // Maps the text's alignment to a toggle name; LowerLeft falls through to the default
            // "0_0".
            string _key = "0_0";
            switch (m_tx.alignment)
            {
                case TextAnchor.MiddleLeft:
                    _key = "0_1";
                    break;
                case TextAnchor.UpperLeft:
                    _key = "0_2";
                    break;
                case TextAnchor.LowerCenter:
                    _key = "1_0";
                    break;
                case TextAnchor.MiddleCenter:
                    _key = "1_1";
                    break;
                case TextAnchor.UpperCenter:
                    _key = "1_2";
                    break;
                case TextAnchor.LowerRight:
                    _key = "2_0";
                    break;
                case TextAnchor.MiddleRight:
                    _key = "2_1";
                    break;
                case TextAnchor.UpperRight:
                    _key = "2_2";
                    break;
            }

            // Only the matching toggle is switched on here; the others are not switched off.
            for (int i = 0; i < m_altogs.Count; i++)
            {
                if (m_altogs[i] != null && _key.Equals(m_altogs[i].gameObject.name))
                {
                    m_altogs[i].isOn = true;
                }
            }

            // The preset list is rebuilt only when a text is being edited.
            FreshShouCang();
        }
    }

    void FreshShouCang()
    {
        // Removes all existing preset items before building one per entry of StoryEditor's preset
        // list.
        for (int i = m_shoucangList.childCount - 1; i >= 0; i--)
        {
            GameObject.DestroyObject(m_shoucangList.GetChild(i).gameObject);
        }

        // Asks StoryEditor to initialise its preset list, then reads that list.
        StoryEditor.Instance.InitExtralShouCang();
        var list = StoryEditor.Instance.m_ExtralShouCang;
        for (int i = 0; i < list.Count; i++)
        {
            StoryEditor.ExtralData data = list[i];
            GameObject go = GameObject.Instantiate(pfb_shoucang);
            go.SetActive(true);
            var item = go.GetComponent<extral_shoucang>();
            item.RT.SetParent(m_shoucangList);
            item.RT.localScale = Vector2.one;
          
            item.SetData(data,this);
        }
    }

    public void OnShouCangItemClick(extral_shoucang item)
    {
        StoryEditor.ExtralData data = item.m_data;
        // Position, size, scale and rotation are applied only when the target has a RectTransform;
        // font values only when a text is set.
        if(m_rt!=null)
        {
            SetPos(data.pos);
            SetSize(data.size);
            SetScale(data.scale);
            SetRotate(data.rotate);
        }

        if(m_tx!=null)
        {
            SetFontName(data.font);
            SetFontAl(data.fontal);
            SetFontSize(data.fontSize);
            SetFontColor(data.fontcolor);
        }
    }

    public void OnAddShouCangClicked()
    {
        // Captures whatever the fields hold right now, including font values when no text is
        // attached, then rebuilds the list.
        StoryEditor.ExtralData data = new StoryEditor.ExtralData();
        data.pos = GetPos();
        data.size = GetSize();
        data.scale = (FVector2)GetScale();
        // Only the Z rotation is stored, as an int.
        data.rotate = (int)GetRotate().z;
        data.font = GetFontName();
        data.fontcolor = GetFontColor();
        data.fontal = GetFontAl();
        data.fontSize = GetFontSize();
        StoryEditor.Instance.AddExtralShouCang(data);
        FreshShouCang();
    }

    public void deleteShouCang(extral_shoucang item)
    {
        StoryEditor.Instance.DeleteExtralShouCang(item.m_data);
        FreshShouCang();
    }
    #endregion

    private void OnEnable()
    {
        // With the targets cleared, Update and every change handler do nothing until SetData
        // supplies new ones.
        m_t = null;
        m_tx = null;
        m_rt = null;
    }
    private void Awake()
    {
        // The two position fields share one handler, as do width and height and the two scales, so
        // each edit rewrites the whole vector.
        m_posX.changed = _posChanged;
        m_posY.changed = _posChanged;
        m_width.changed = _sizeChanged;
        m_height.changed = _sizeChanged;
        m_rotateZ.changed = _rotateChanged;
        m_scaleX.changed = _scaleChanged;
        m_scaleY.changed = _scaleChanged;
        m_fontSize.changed = _fontSizeChanged;

        fontName.ClearOptions();
        List<string> fonts = new List<string>();
        // Dropdown entries follow fontList order, so a dropdown index is what FontInstance.GetFont
        // receives.
        foreach(var f in FontInstance.Instance.fontList)
        {
            fonts.Add(f.name);
        }

        fontName.AddOptions(fonts);
        fontName.value = 0;

        // Needs at least one toggle in m_altogs.
        m_altogs[0].isOn = true;
    }

    private void Update()
    {
        if(m_t!=null)
        {
            // Only X and Y are compared, and moves under one unit are ignored. From (10, 5) to
            // (10.6, 5) the distance is 0.6 and the fields stay as they are; at (11, 5) they
            // update.
            if(Vector2.Distance(m_lastPos,m_t.localPosition)>=1)
            {
                m_lastPos = m_t.localPosition;
                m_posX.SetData((int)m_t.localPosition.x, false);
                m_posY.SetData((int)m_t.localPosition.y, false);
            }
        }

        if (m_rt != null)
        {
            // Size is compared exactly; the fields then show the rect's width and height cut down
            // to ints.
            if(!m_lastSize.Equals(m_rt.rect.size))
            {
                m_lastSize = m_rt.rect.size;
                m_width.SetData((int)m_rt.rect.width,false);
                m_height.SetData((int)m_rt.rect.height,false);
            }
        }
    }
    private void _posChanged()
    {
        if(m_t!=null)
        {
            // Keeps the target's Z and records the new position so Update does not treat it as a
            // move made elsewhere.
            Vector3 pos = m_t.localPosition;
            pos.x = m_posX.GetIntData();
            pos.y = m_posY.GetIntData();
            m_t.localPosition = pos;
            m_lastPos = m_t.localPosition;
        }
    }

    private void _sizeChanged()
    {
        if(m_rt!=null)
        {
            // Writes sizeDelta, then stores the resulting rect size, which is what Update compares
            // against.
            m_rt.sizeDelta = new Vector2(m_width.GetIntData(),m_height.GetIntData());
            m_lastSize = m_rt.rect.size;
        }
    }

    private void _rotateChanged()
    {
        if(m_t!=null)
        {
            // Sets X and Y rotation to 0, whatever they were before.
            m_t.localEulerAngles = new Vector3(0, 0, m_rotateZ.GetIntData());
        }
    }

    private void _scaleChanged()
    {
        if(m_t!=null)
        {
            // Scale Z stays 1, as GetScale reports it.
            m_t.localScale = new Vector3(m_scaleX.GetFlotData(), m_scaleY.GetFlotData(), 1);
        }
    }

    private void _fontSizeChanged()
    {
        if(m_tx!=null)
        {
            m_tx.fontSize = m_fontSize.GetIntData();
        }
    }

    private void _fontColorChanged()
    {
        if(m_tx!=null)
        {
            m_tx.color = m_colorImage.color;
        }
    }

    public void OnFontChanged()
    {
        if(m_tx!=null)
        {
            // Fetches the font by dropdown index; OnFontNameChange does the same after
            // SetFontName.
            m_tx.font = FontInstance.Instance.GetFont(fontName.value);
        }
    }

    public void OnSaveClicked()
    {
        // The listener decides which panel receives these values; in StoryEditorPanel, the
        // child-object panel takes priority over the property panel.
        EventDispatcher.Broadcast<StoryExtralPanel>(EventName.EV_SEExtProSave, this);
    }

    public int GetFontName()
    {
        return fontName.value;
    }
    public void SetFontName(int n)
    {
        fontName.value = n;
        OnFontNameChange();
    }
    public void OnFontNameChange()
    {
        if(m_tx!=null)
        {
            m_tx.font = FontInstance.Instance.GetFont(fontName.value);
        }
    }

    public void OnColorClicked()
    {

        // Opens the color picker at the current swatch color; the chosen color updates the swatch
        // and then the text.
        StoryEditor.Instance.GetColor(m_colorImage.color, (c) =>
        {
            m_colorImage.color = c;
            _fontColorChanged();
        });
    }

    public int GetFontAl()
    {
        // Returned as the enum's integer value, which SetFontAl casts back.
        return (int)m_al;
    }
    public void SetFontAl(int n)
    {
        // The reverse of the mapping in OnAlChanged; a value not among these cases selects "0_0".
        TextAnchor a = (TextAnchor)n;
        string _key = "0_0";
        switch (a)
        {
            case TextAnchor.MiddleLeft:
                _key = "0_1";
                break;
            case TextAnchor.UpperLeft:
                _key = "0_2";
                break;
            case TextAnchor.LowerCenter:
                _key = "1_0";
                break;
            case TextAnchor.MiddleCenter:
                _key = "1_1";
                break;
            case TextAnchor.UpperCenter:
                _key = "1_2";
                break;
            case TextAnchor.LowerRight:
                _key = "2_0";
                break;
            case TextAnchor.MiddleRight:
                _key = "2_1";
                break;
            case TextAnchor.UpperRight:
                _key = "2_2";
                break;
        }

        // Unlike SetData, this sets every toggle explicitly so only the matching one is left on,
        // and OnAlChanged then reads the toggles back.
        for (int i = 0; i < m_altogs.Count; i++)
        {
            if (m_altogs[i] != null && _key.Equals(m_altogs[i].gameObject.name))
            {
                m_altogs[i].isOn = true;
            }
            else
            {
                m_altogs[i].isOn = false;
            }
        }

        OnAlChanged();
    }

    public void OnAlChanged()
    {
        // The first toggle that is on decides. A name outside the nine keys leaves m_al unchanged,
        // but m_al is still applied to the text.
        for (int i = 0; i < m_altogs.Count; i++)
        {
            if (m_altogs[i] != null && m_altogs[i].isOn)
            {
                string name = m_altogs[i].gameObject.name;
                if (name.Equals("0_0"))
                {
                    m_al = TextAnchor.LowerLeft;
                }
                else if (name.Equals("0_1"))
                {
                    m_al = TextAnchor.MiddleLeft;
                }
                else if (name.Equals("0_2"))
                {
                    m_al = TextAnchor.UpperLeft;
                }
                else if (name.Equals("1_0"))
                {
                    m_al = TextAnchor.LowerCenter;
                }
                else if (name.Equals("1_1"))
                {
                    m_al = TextAnchor.MiddleCenter;
                }
                else if (name.Equals("1_2"))
                {
                    m_al = TextAnchor.UpperCenter;
                }
                else if (name.Equals("2_0"))
                {
                    m_al = TextAnchor.LowerRight;
                }
                else if (name.Equals("2_1"))
                {
                    m_al = TextAnchor.MiddleRight;
                }
                else if (name.Equals("2_2"))
                {
                    m_al = TextAnchor.UpperRight;
                }

                if (m_tx != null)
                {
                    m_tx.alignment = m_al;
                }
                break;
            }
        }
    }
}
