/*
 * Fades the registered images and texts according to how far the panel's player is from this
 * object's rectangle. The rectangle's outline is recomputed in the player's parent space when the
 * player-added event fires or when the player has moved, so the alpha stays fixed between moves.
 * An inside test gives the minimum alpha, and otherwise alpha ramps linearly between the minimum
 * and maximum distances. SetData has to run before the first event or move, because the processing
 * reads m_data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class relation_alpha : RTBase
{
    public StoryActionShowPanel m_showPanel;
    List<UnityEngine.UI.RawImage> m_images = new List<UnityEngine.UI.RawImage>();
    List<UnityEngine.UI.Text> m_texts = new List<UnityEngine.UI.Text>();
    private SE_relationAlpha m_data;
    /// <summary>
    /// Local corner points computed once from the size seen on first use and reused; later size
    /// changes do not update them.
    /// </summary>
    private Vector2[] m_points;

    private void Awake()
    {
        EventDispatcher.AddListener(EventName.EV_SEPlayerAdd, EV_SEPlayerAdd);
    }


    private void OnDestroy()
    {
        // Pairs with the listener added in Awake so that the dispatcher no longer calls back into
        // a destroyed component.
        EventDispatcher.RemoveListener(EventName.EV_SEPlayerAdd, EV_SEPlayerAdd);
    }

    private void EV_SEPlayerAdd()
    {
        if (m_showPanel != null && m_showPanel.m_player != null)
        {
            _processAlpha();
        }
    }

    public void AddImageTarget(RawImage target)
    {
        m_images.Add(target);
    }

    public void AddTextTarget(Text target)
    {
        m_texts.Add(target);
    }

    public void SetData(SE_relationAlpha data)
    {
        m_data = data;
    }

    private void Update()
    {
        if (m_showPanel != null && 
            m_showPanel.m_player != null &&
            m_showPanel.PlayerMoved)
        {
            _processAlpha();
        }
    }

    private void _processAlpha()
    {
        //unity是以pivot为锚点
        if (m_points == null)
        {
            // Five points with the last repeating the first, so the outline is closed for the
            // polygon routines.
            m_points = new Vector2[5];
            m_points[0] = new Vector2(-RT.rect.width / 2, RT.rect.height / 2);
            m_points[1] = new Vector2(-RT.rect.width / 2, -RT.rect.height / 2);
            m_points[2] = new Vector2(RT.rect.width / 2, -RT.rect.height / 2);
            m_points[3] = new Vector2(RT.rect.width / 2, RT.rect.height / 2);
            m_points[4] = new Vector2(-RT.rect.width / 2, RT.rect.height / 2);
        }

        //转换坐标系顶点
        Vector2[] all = new Vector2[5];
        for (int i = 0; i < 5; i++)
        {
            // Each corner goes from local to world and then into the player's parent space, where
            // the player's anchoredPosition is read.
            Vector2 worldPoint = RT.TransformPoint(m_points[i]);
            all[i] = m_showPanel.m_player.ParentRT.InverseTransformPoint(worldPoint);
        }

        //是否在区域内
        if (CxMath2D.insidepolygon(all, m_showPanel.m_player.RT.anchoredPosition) < 2)
        {
            _setAlpha(m_data.m_minAlpha);
        }
        else
        {
            Vector2 insec;
            float distance = CxMath2D.ptopointset(all, 
                                                  m_showPanel.m_player.RT.anchoredPosition, 
                                                  out insec);
            if (distance >= m_data.m_maxDis)
            {
                _setAlpha(m_data.m_maxAlpha);
            }
            else if (distance <= m_data.m_minDis)
            {
                _setAlpha(m_data.m_minAlpha);
            }
            else
            {
                // Linear ramp example: minDis 100, maxDis 300, minAlpha 0.2, maxAlpha 1 and
                // distance 200 give 0.2 + 0.5 × 0.8 = 0.6.
                _setAlpha(m_data.m_minAlpha + 
                          ((distance - m_data.m_minDis) / (m_data.m_maxDis - m_data.m_minDis)) * 
                          (m_data.m_maxAlpha - m_data.m_minAlpha));
            }
        }
    }

    /// <summary>
    /// Changes only the alpha channel and keeps each target's RGB colour.
    /// </summary>
    private void _setAlpha(float a)
    {
        for (int i = 0; i < m_images.Count; i++)
        {
            Color r = m_images[i].color;
            r.a = a;
            m_images[i].color = r;
        }

        for (int i = 0; i < m_texts.Count; i++)
        {
            Color r = m_texts[i].color;
            r.a = a;
            m_texts[i].color = r;
        }
    }
}
