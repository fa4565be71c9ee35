/*
 * Keeps this rectangle from sitting closer than minDis to the panel's player by moving the
 * rectangle itself. When the player is added, or on each frame the player has moved, the
 * rectangle's outline is brought into the player's parent space and its nearest distance to the
 * player is measured. If that distance is positive but below minDis, the rectangle's
 * anchoredPosition is pushed outward along the line from the player. There is no inside test, so
 * only the outline distance counts.
 */
using UnityEngine;
using UnityEngine.UI;

public class relation_distance : RTBase
{
    public StoryActionShowPanel m_showPanel;
    private SE_relationDistance m_data;
    private Vector2[] m_points;

    private void Awake()
    {
        EventDispatcher.AddListener(EventName.EV_SEPlayerAdd, EV_SEPlayerAdd);
    }


    private void OnDestroy()
    {
        EventDispatcher.RemoveListener(EventName.EV_SEPlayerAdd, EV_SEPlayerAdd);
    }

    private void EV_SEPlayerAdd()
    {
        if (m_showPanel != null && m_showPanel.m_player != null)
        {
            _processDistance();
        }
    }

    public void SetData(SE_relationDistance data)
    {
        m_data = data;
    }

    private void Update()
    {
        if (m_showPanel != null && 
            m_showPanel.m_player != null &&
            m_showPanel.PlayerMoved)
        {
            _processDistance();
        }
    }

    private void _processDistance()
    {
        //unity是以pivot为锚点
        if (m_points == null)
        {
            // Corners are relative to the pivot and cached from the first size seen; the last
            // point closes the outline.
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
            // Converts into the player's parent space so the distance is measured against the
            // player's anchoredPosition.
            Vector2 worldPoint = RT.TransformPoint(m_points[i]);
            all[i] = m_showPanel.m_player.ParentRT.InverseTransformPoint(worldPoint);
        }

        Vector2 insec;
        float distance = CxMath2D.ptopointset(all,
                                              m_showPanel.m_player.RT.anchoredPosition,
                                              out insec);
        // No push when the player is at or beyond minDis, or on the outline itself.
        if (distance < m_data.m_minDis && distance > 0)
        {
            // Scales the offset from the player to the rectangle's anchored position by
            // minDis/distance: distance 25 and minDis 50 turn an offset of (30,0) into (60,0). The
            // offset is taken to the anchor, not to the nearest edge point.
            Vector2 newPos = m_showPanel.m_player.RT.anchoredPosition +
                             (RT.anchoredPosition - m_showPanel.m_player.RT.anchoredPosition) * m_data.m_minDis / distance;
            RT.anchoredPosition = newPos;
        }
    }


}
