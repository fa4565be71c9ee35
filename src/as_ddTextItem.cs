/*
 * A typewriter-style text box that reveals each string of SE_actionShowDDText one character per
 * m_data.m_time seconds, wrapping into stacked line objects cloned from pfb_ddtext. m_step drives
 * it: 1 reveals characters from OnUpdate, 2 waits between strings, 3 waits after the last string
 * when waitEnd is set, and 0 is idle. A story touch event, or more than five seconds spent waiting
 * outside review mode, calls _getTouch. _getTouch either completes the current string or leaves
 * the wait state. Finishing calls m_ShowPanel.ShowDDFinish, and the blinking m_flashItem marks
 * each wait.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class as_ddTextItem : as_baseItem
{

    /// <summary>
    /// Blink marker. OnAwake gives it an endless fade-out, fade-in and pause loop, then hides it
    /// until a wait state shows it.
    /// </summary>
    public UIBaseItem m_flashItem;
    public GameObject pfb_ddtext;

    public SE_actionShowDDText m_data;
    /// <summary>
    /// Set through EV_FastDDText; it makes the end of a string skip the step-2 wait.
    /// </summary>
    public bool m_fastModel;

    Font m_font;
    int m_step = 0;

    /// <summary>
    /// m_items and m_itemsWidth run in parallel, holding one line object and its used width per
    /// entry; the last entry is the line currently being filled.
    /// </summary>
    List<ddtext> m_items = new List<ddtext>();
    List<float> m_itemsWidth = new List<float>();

    public override void OnAwake()
    {
        m_type = ItemType.ddtext;
        base.OnAwake();
        AcQueue acqueue = new AcQueue();
        acqueue.addAction(new AcFadeTo(0.3f, 0f));
        acqueue.addAction(new AcFadeTo(0.3f, 1f));
        acqueue.addAction(new AcDelayTime(0.1f));
        acqueue.setRepeat(-1);
        m_flashItem.runAction(acqueue);
        m_flashItem.gameObject.SetActive(false);


        EventDispatcher.AddListener(EventName.EV_StoryTouchClick, EV_StoryTouchClick);
        EventDispatcher.AddListener<bool>(EventName.EV_FastDDText, EV_FastDDText);
    }

    /// <summary>
    /// Removes the listeners added in OnAwake so a destroyed item stops receiving story events.
    /// </summary>
    public override void OnDestoried()
    {
        base.OnDestoried();
        EventDispatcher.RemoveListener(EventName.EV_StoryTouchClick, EV_StoryTouchClick);
        EventDispatcher.RemoveListener<bool>(EventName.EV_FastDDText, EV_FastDDText);
    }

    private void EV_FastDDText(bool b)
    {
        m_fastModel = b;
    }

    void EV_StoryTouchClick()
    {
        _getTouch();
    }

    public void SetData(SE_actionShowDDText data)
    {
        m_step = 0;
        m_data = data;
        for (int i = 0; i < m_items.Count; i++)
        {
            Destroy(m_items[i].gameObject);
        }
        m_flashItem.gameObject.SetActive(false);
        m_items.Clear();
        m_itemsWidth.Clear();
        if (m_data.m_texts.Count == 0)
        {
            return;
        }
        string str = string.Empty;
        for (int i = 0; i < data.m_texts.Count; i++)
        {
            str += m_data.m_texts[i].Replace("\\n", "\n");
        }
        m_font = FontInstance.Instance.GetFont(data.font);
        // Requests glyphs for all strings up front so GetCharacterInfo in _processDelay can find
        // their advances.
        m_font.RequestCharactersInTexture(str, m_data.m_fontSize);
        // Reveal starts on the first string with one empty line; m_fontIndex -1 makes the first
        // step show character 0.
        m_step = 1;
        m_strIndex = 0;
        m_fontIndex = -1;
        m_string = m_data.m_texts[m_strIndex].Replace("\\n", "\n");
        m_delay = 0;
        var item = createDDtext();
        m_items.Add(item);
        m_itemsWidth.Add(0f);
        FreshItemsPos();
    }

    private void FreshItemsPos()
    {
        for (int i = 0; i < m_items.Count; i++)
        {

            Vector2 pos = Vector2.zero;
            _getPos(i, out pos);
            m_items[i].RT.anchoredPosition = pos;
        }
    }

    /// <summary>
    /// Top-left of line object i (anchored at RT's top-left, so y runs negative): lines are
    /// m_fontSize high and placed by m_fontAl as a TextAnchor (column al % 3, row al / 3), using the
    /// line's used width and the current line count.
    /// </summary>
    private void _getPos(int i, out Vector2 pos)
    {
        int al = m_data.m_fontAl;
        pos = new Vector2((RT.rect.width - m_itemsWidth[i]) * (al % 3) / 2f,
                          -i * m_data.m_fontSize - (RT.rect.height - m_items.Count * m_data.m_fontSize) * (al / 3) / 2f);
    }

    ddtext createDDtext()
    {
        GameObject go = GameObject.Instantiate(pfb_ddtext);
        go.SetActive(true);
        ddtext dd = go.GetComponent<ddtext>();
        dd.GetComponent<ContentSizeFitter>().enabled = true;
        dd.RT.SetParent(RT);
        dd.RT.localScale = Vector2.one;
        // Top-left anchors and pivot make the position from _getPos the line's top-left corner.
        dd.RT.anchorMin = new Vector2(0, 1);
        dd.RT.anchorMax = new Vector2(0, 1);
        dd.RT.pivot = new Vector2(0, 1);
        dd.RT.anchoredPosition = Vector2.zero;
        dd.m_text.fontSize = m_data.m_fontSize;
        dd.m_text.font = FontInstance.Instance.GetFont(m_data.font);
        dd.m_text.color = m_data.m_fontColor.color();
        dd.m_text.text = string.Empty;
        return dd;
    }

    /// <summary>
    /// Runs once the reveal index passes the end of the current string; fromTouch says whether a
    /// tap caused this.
    /// </summary>
    private void _oneStringFinish(bool fromTouch)
    {
        m_strIndex++;
        if (m_strIndex >= m_data.m_texts.Count)
        {
            // After the last string, waitEnd leaves the box in step 3 with the marker rotated
            // until a tap or timeout; otherwise completion is reported at once.
            if (m_data.waitEnd)
            {
                m_step = 3;
                _showFreshImage(true);
            }
            else
            {
                _showFinish();
            }
        }
        else
        {
            m_string = m_data.m_texts[m_strIndex].Replace("\\n", "\n");
            m_delay = 0;
            m_fontIndex = -1;
            m_step = 2;
            if (m_fastModel)
            {
                // In fast mode, a tap-driven finish reveals the whole next string immediately, and
                // that reveal finishes through here again, chaining to the end. A timed finish
                // instead goes through _getTouch, which moves from step 2 straight into a timed
                // reveal.
                if (fromTouch)
                {
                    m_delay = (m_string.Length + 2) * m_data.m_time;
                    _processDelay(true);
                }
                else
                {
                    _getTouch();
                }
            }
            else
            {
                _showFreshImage(false);
            }
            
        }
    }

    //0等待 1显示 2换句 3等换页
    void _getTouch()
    {
        m_flashItem.gameObject.SetActive(false);
        if (m_step == 3)
        {
            _showFinish();
        }
        else if (m_step == 2)
        {
            // From step 2, a tap starts the timed reveal of the already prepared next string.
            m_step = 1;
            m_delay = 0;
        }
        else if (m_step == 1)
        {
            // (length + 2) × m_time covers every remaining character plus the step that detects
            // the end; 10 characters at 0.05 s gives 0.6 s.
            m_delay = (m_string.Length + 2) * m_data.m_time;
            _processDelay(true);
        }
    }

    void _showFinish()
    {
        m_step = 0;
        if (m_ShowPanel != null)
        {
            m_ShowPanel.ShowDDFinish();
        }
    }

    private void _showFreshImage(bool end)
    {
        Vector2 pos = Vector2.zero;
        _getPos(m_items.Count - 1, out pos);
        float width = m_itemsWidth[m_itemsWidth.Count - 1];
        // The marker sits half a line below the top of the last line, just after its text. If it
        // would overflow RT's width, it drops one more line and keeps the line's start x.
        pos.y -= m_data.m_fontSize / 2;
        if (width + m_flashItem.RT.rect.width > RT.rect.width)
        {
            pos.y -= m_data.m_fontSize;
        }
        else
        {
            pos.x += width;
            pos.x += m_flashItem.RT.rect.width / 2;
        }
        m_flashItem.RT.anchoredPosition = pos;
        // A -90 degree rotation marks the end of the whole box; no rotation marks a pause between
        // strings.
        m_flashItem.RT.localEulerAngles = new Vector3(0, 0, end ? -90 : 0);
        m_flashItem.gameObject.SetActive(true);
    }

    string m_string = string.Empty;
    int m_strIndex = -1;
    int m_fontIndex = -1;
    float m_delay = -1f;

    private void _processDelay(bool fromTouch)
    {

        bool playVoice = false;

        // Consumes the accumulated time in m_time steps, so one frame can reveal several
        // characters; m_delay 0.12 with m_time 0.05 reveals two and leaves 0.02.
        while (m_delay >= m_data.m_time)
        {
            m_fontIndex++;
            m_delay -= m_data.m_time;
            if (m_fontIndex >= m_string.Length)
            {
                _oneStringFinish(fromTouch);
                // Stops here because _oneStringFinish has already reset the string state or ended
                // the box.
                break;
            }
            else
            {
                playVoice = true;

                // A newline opens a new, empty line object instead of adding a character.
                if (m_string[m_fontIndex] == '\n')
                {
                    var item = createDDtext();
                    item.m_text.text = string.Empty;
                    m_items.Add(item);
                    m_itemsWidth.Add(0f);
                    FreshItemsPos();
                }
                else
                {
                    float width = 0;
                    CharacterInfo info;
                    m_font.GetCharacterInfo(m_string[m_fontIndex], out info, m_data.m_fontSize);
                    width = info.advance;
                    if (width <= 0)
                    {
                        // A zero or negative advance counts as one full font size of width.
                        width = m_data.m_fontSize;
                    }
                    // Wrapping happens per character: a character that would overflow RT's width
                    // starts a new line holding just that character.
                    if (m_itemsWidth[m_itemsWidth.Count - 1] + width > RT.rect.width)
                    {
                        var item = createDDtext();
                        item.m_text.text = m_string.Substring(m_fontIndex, 1);
                        m_items.Add(item);
                        m_itemsWidth.Add(width);
                        FreshItemsPos();
                    }
                    else
                    {
                        var item = m_items[m_items.Count - 1];
                        item.m_text.text += m_string.Substring(m_fontIndex, 1);
                        m_itemsWidth[m_itemsWidth.Count - 1] += width;
                        Vector2 pos = Vector2.zero;
                        _getPos(m_items.Count - 1, out pos);
                        // Only the last line moves, since its width change affects only its own
                        // horizontal alignment.
                        m_items[m_items.Count - 1].RT.anchoredPosition = pos;
                    }
                }
                
            }
        }

        // The voice is requested once per call that revealed at least one character.
        if (playVoice && !string.IsNullOrEmpty(m_data.m_voice))
        {
            SoundManager.Instance.LoadAndPlay(m_data.m_voice, 1, false);
        }
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (m_step == 1)
        {
            m_delay += Time.deltaTime;
            _processDelay(false);
        }
        else if (m_step > 1)
        {
            // Outside review mode, a wait state ends as if tapped once more than 5 s have
            // accumulated.
            if (m_ShowPanel == null || (!m_ShowPanel.isReview))
            {
                m_delay += Time.deltaTime;
                if (m_delay > 5f)
                {
                    _getTouch();
                }
            }
        }
    }
}
