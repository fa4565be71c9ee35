/*
 * Shows a string in a UI Text either at once or revealed character by character. SetData with a
 * positive per-character time stores the full string and a total duration, and it clears the text.
 * Each OnUpdate call then grows the visible prefix in proportion to the elapsed time until the
 * whole string shows. UseAsChildItem sets the text at once from child data and then applies that
 * data's font, size, colour and alignment.
 */
using UnityEngine;
using UnityEngine.UI;

public class as_textItem : as_baseItem
{
    public Text m_text;

    string m_str;
    private int step;
    //show time
    private float delay = -1;
    private float showTime = 5;
    //是否是子Text
    private text_child_data _childData;

    // Use this for initialization
    public override void OnAwake()
    {
        m_type = ItemType.text;
        base.OnAwake();
    }

    public void SetData( string str, float st = -1 )
    {
        // Literal backslash-n pairs in the data become real line breaks before the length is
        // measured, so the duration and the prefix use the final string.
        str = str.Replace("\\n", "\n");
        if (st > 0)
        {
            m_text.text = string.Empty;
            step = 1;
            m_str = str;
            delay = 0;
            // Total duration is the per-character time multiplied by the length; 0.05 s for a
            // 20-character string gives 1 second.
            showTime = st * str.Length;
        }
        else
        {
            m_text.text = str;
            step = 0;
        }
    }

    // Update is called once per frame
    public override void OnUpdate()
    {
        base.OnUpdate();
        if( step == 1 )
        {
            delay += Time.deltaTime;
            if( delay > showTime )
            {
                m_text.text = m_str;
                delay = 0;
                step = 0;

                m_text.text = m_str;
            }
            else
            {
                // The visible prefix length is the elapsed fraction times the length, truncated:
                // at 0.5 s of 1 s with 20 characters, 10 characters show.
                m_text.text = m_str.Substring(0, (int)(m_str.Length * (delay / showTime)));
            }
        }
    }

    public override void UseAsChildItem(base_child_data data)
    {
        base.UseAsChildItem(data);
        _childData = data as text_child_data;
        SetData(_childData.m_text);
        m_text.fontSize = _childData.fontSize;
        m_text.color = _childData.fontColor.color();
        m_text.font = FontInstance.Instance.GetFont(_childData.font);
        m_text.alignment = (TextAnchor)_childData.m_fontAl;
    }
}
