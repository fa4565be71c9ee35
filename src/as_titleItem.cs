/*
 * Lays out a title panel built from a background, an inner image, a head icon, a speaker text and
 * a title text. SetData places each piece from a title action's scale, size, position and
 * rotation, and for the texts it applies the font settings. It shows the speaker at once and
 * starts the title with a timed reveal. ChangeTitle replaces the remembered title, PopShow shows a
 * temporary string without replacing it, and RecoverTitle replays the remembered one.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class as_titleItem : MonoBehaviour
{
    //base
    public as_imageItem m_bg;
    public as_imageItem m_inerImage;
    //head
    public as_imageItem m_head;
    public as_textItem m_speeker;
    public as_textItem m_title;

    //data
    public SE_actionTitle m_data;
    /// <summary>
    /// Per-character reveal time passed to as_textItem.SetData; a 40-character title takes 2
    /// seconds to appear in full.
    /// </summary>
    const float st = 0.05f;
    /// <summary>
    /// Title that RecoverTitle goes back to; SetData and ChangeTitle set it, PopShow does not.
    /// </summary>
    private string m_default = string.Empty;

    public void ChangeTitle(SE_actionChangeTitle data)
    {
        m_default = data.m_text;
        m_title.SetData(data.m_text, st);
    }

    /// <summary>
    /// Leaves m_default untouched, so a later RecoverTitle brings back the previous title.
    /// </summary>
    public void PopShow(string str)
    {
        m_title.SetData(str, st);
    }


    public void SetData(SE_actionTitle data, bool review)
    {
        m_data = data;
        // Outside review mode each of the five pieces gets a UGDropPanel if it lacks one; in
        // review mode none are added.
        if (review == false)
        {
            // image
            if (m_bg.gameObject.GetComponent<UGDropPanel>() == null)
                m_bg.gameObject.AddComponent<UGDropPanel>();

            if (m_inerImage.gameObject.GetComponent<UGDropPanel>() == null)
                m_inerImage.gameObject.AddComponent<UGDropPanel>();

            if (m_head.gameObject.GetComponent<UGDropPanel>() == null)
                m_head.gameObject.AddComponent<UGDropPanel>();

            if (m_speeker.gameObject.GetComponent<UGDropPanel>() == null)
                m_speeker.gameObject.AddComponent<UGDropPanel>();

            if (m_title.gameObject.GetComponent<UGDropPanel>() == null)
                m_title.gameObject.AddComponent<UGDropPanel>();
        }

        //注意顺序了 review 需要这东西是相对0的
        // title_bg
        m_bg.SetImage(m_data.m_bgImage.path);
        m_bg.RT.localScale = data.m_bgImage.scale.vector();
        m_bg.RT.sizeDelta = data.m_bgImage.size.vector();
        m_bg.RT.anchoredPosition = data.m_bgImage.pos.vector();
        m_bg.RT.localEulerAngles = data.m_bgImage.rotate.vector();

        // title_inerImage
        m_inerImage.gameObject.SetActive(m_data.m_inerImage.path.Length > 0);
        if (m_data.m_inerImage.path.Length > 0)
        {
            m_inerImage.SetImage(m_data.m_inerImage.path);
            m_inerImage.RT.localScale = data.m_inerImage.scale.vector();

            m_inerImage.RT.sizeDelta = data.m_inerImage.size.vector();
            m_inerImage.RT.anchoredPosition = data.m_inerImage.pos.vector();
            m_inerImage.RT.localEulerAngles = data.m_inerImage.rotate.vector();
        }

        // head image
        m_head.SetImage(m_data.m_headIcon.path);
        m_head.RT.localScale = data.m_headIcon.scale.vector();
        m_head.RT.sizeDelta = data.m_headIcon.size.vector();
        m_head.RT.anchoredPosition = data.m_headIcon.pos.vector();
        m_head.RT.localEulerAngles = data.m_headIcon.rotate.vector();

        //头部说话人
        m_speeker.SetData(m_data.m_speeker.m_text);
        m_speeker.RT.localScale = data.m_speeker.scale.vector();
        m_speeker.RT.sizeDelta = data.m_speeker.size.vector();
        m_speeker.RT.anchoredPosition = data.m_speeker.pos.vector();
        m_speeker.RT.localEulerAngles = data.m_speeker.rotate.vector();
        m_speeker.m_text.color = data.m_speeker.fontColor.color();
        m_speeker.m_text.fontSize = data.m_speeker.fontSize;
        m_speeker.m_text.font = FontInstance.Instance.GetFont(data.m_speeker.font);
        m_speeker.m_text.alignment = (TextAnchor)data.m_speeker.m_fontAl;

        //头部标题
        m_title.SetData(m_data.m_title.m_text, st);
        m_title.RT.localScale = data.m_title.scale.vector();
        m_title.RT.sizeDelta = data.m_title.size.vector();
        m_title.RT.anchoredPosition = data.m_title.pos.vector();
        m_title.RT.localEulerAngles = data.m_title.rotate.vector();
        m_title.m_text.color = data.m_title.fontColor.color();
        m_title.m_text.fontSize = data.m_title.fontSize;
        m_title.m_text.font = FontInstance.Instance.GetFont(data.m_title.font);
        m_title.m_text.alignment = (TextAnchor)data.m_title.m_fontAl;

        // Set after the title starts so that RecoverTitle replays the title this data began with.
        m_default = m_data.m_title.m_text;
    }


    /// <summary>
    /// Restarts the timed reveal of the remembered title from an empty text.
    /// </summary>
    public void RecoverTitle()
    {
        m_title.SetData(m_default, st);
    }
}
