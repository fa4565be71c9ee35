/*
 * Applies a text action's colour, size and font to a UI Text; it sets no content.
 */
using UnityEngine;

public class ddtext : RTBase
{
    //text
    public UnityEngine.UI.Text m_text;

    public void SetData(SE_actionShowDDText data)
    {
        m_text.color = data.m_fontColor.color();
        m_text.fontSize = data.m_fontSize;
        m_text.font = FontInstance.Instance.GetFont(data.font);
    }

}
