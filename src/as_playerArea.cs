/*
 * Shows or hides four border images around a player area and can fade them out. SetData toggles
 * all four from m_showArea. StartFade, when m_showPanel is in review mode, starts a
 * FADE_TIME-second fade that Update applies to every border. Otherwise StartFade makes the borders
 * fully opaque at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class as_playerArea : RTBase
{
    public const float FADE_TIME = 2f;

    public Image m_top;
    public Image m_left;
    public Image m_right;
    public Image m_bottom;

    [HideInInspector]
    public StoryActionShowPanel m_showPanel;

    SE_PlayerInfo m_Data;

    public void SetData(SE_PlayerInfo data)
    {
        m_Data = data;
        m_top.gameObject.SetActive(m_Data.m_showArea);
        m_left.gameObject.SetActive(m_Data.m_showArea);
        m_right.gameObject.SetActive(m_Data.m_showArea);
        m_bottom.gameObject.SetActive(m_Data.m_showArea);
    }

    public void StartFade()
    {
        if (m_showPanel != null && m_showPanel.isReview)
        {
            m_fade = true;
            m_delay = FADE_TIME;
        }
        else
        {
            m_fade = false;
            // All four borders take m_top's colour with the new alpha, so they share one colour
            // after either path.
            Color col = m_top.color;
            col.a = 1f;
            m_top.color = col;
            m_left.color = col;
            m_right.color = col;
            m_bottom.color = col;
        }
    }
    bool m_fade = false;
    float m_delay = 0;

    private void Update()
    {
        if (m_fade)
        {
            m_delay -= Time.deltaTime;
            if (m_delay < 0)
            {
                m_delay = 0;
                m_fade = false;
            }
            Color col = m_top.color;
            // Alpha is the remaining time over FADE_TIME; 0.5 s left gives 0.25. The final step
            // clamps to 0, so the borders end fully transparent.
            col.a = m_delay / FADE_TIME;
            m_top.color = col;
            m_left.color = col;
            m_right.color = col;
            m_bottom.color = col;
        }
    }
}
