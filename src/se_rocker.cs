/*
 * Positions a joystick knob and derives its direction. OnDrog converts a world point into this
 * rectangle's local space, clamps it to a circle of radius maxDisTance, moves the knob there and
 * stores the offset in m_dict. m_move turns on only once the offset reaches m_minDisTance, so
 * small drags near the centre count as idle. Init recentres the knob.
 */
using UnityEngine;

public class se_rocker : RTBase
{
    public RectTransform m_center;
    public RectTransform m_point;
    public bool m_move;
    public int maxDisTance = 144;
    public int m_minDisTance = 50;
    public Vector2 m_dict = Vector2.zero;


    // Use this for initialization
    public void Init()
    {
        m_point.anchoredPosition = Vector2.zero;
        m_dict = Vector2.zero;
        m_move = false;
    }

    public void OnDrog(Vector2 point)
    {
        //world-local
        Vector2 finalPoint = RT.InverseTransformPoint(point);

        //处理超出
        if (Vector2.Distance(finalPoint, Vector2.zero) > maxDisTance)
        {
            // The line through the centre and the dragged point crosses the circle twice, and the
            // crossing nearer the dragged point is kept: dragging to (288,0) with radius 144 gives
            // (144,0).
            CxMath2D.LINESEG seg = new CxMath2D.LINESEG(Vector2.zero, finalPoint);
            CxMath2D.LINE line = new CxMath2D.LINE(seg);

            Vector2 p1 = Vector2.zero;
            Vector2 p2 = Vector2.zero;
            CxMath2D.clpoint(Vector2.zero, maxDisTance, line.a, line.b, line.c, ref p1, ref p2);

            if (Vector2.Distance(p1, finalPoint) < Vector2.Distance(p2, finalPoint))
            {
                m_dict = p1;
            }
            else
            {
                m_dict = p2;
            }
        }
        else
        {
            m_dict = finalPoint;
        }

        m_point.anchoredPosition = m_dict;
        // With a minimum of 50, an offset of (30,40) has length 50 and sets m_move to true.
        m_move = Vector2.Distance(m_dict, Vector2.zero) >= m_minDisTance;
    }
}
