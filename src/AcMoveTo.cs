/*
 * Moves the target to a fixed position over the action's duration, from where it stood when the
 * action started. UI objects move through RectTransform.anchoredPosition with z ignored; others
 * move through Transform.localPosition.
 */
using UnityEngine;


public class AcMoveTo : AcTimeAction
{
    protected Transform m_T;
    protected RectTransform m_RT;

    protected float m_startX;
    protected float m_startY;
    protected float m_startZ;

    protected float m_endX;
    protected float m_endY;
    protected float m_endZ;

    protected bool m_b2D = true;

    public AcMoveTo(float duration, float x, float y, float z = 0)
        : base(duration)
    {
        m_endX = x;
        m_endY = y;
        m_endZ = z;
    }

    public AcMoveTo(float duration, Vector3 pos)
        : base(duration)
    {
        m_endX = pos.x;
        m_endY = pos.y;
        m_endZ = pos.z;
    }

    public override void runWidthTarget(GameObject target)
    {
        base.runWidthTarget(target);
        // The start is read on every start, so a restarted run begins from the current position
        // and not from where the first run began.
        m_RT = target.GetComponent<RectTransform>();
        if (m_RT != null)
        {
            m_b2D = true;

            m_startX = m_RT.anchoredPosition.x;
            m_startY = m_RT.anchoredPosition.y;
            m_startZ = 0f;
        }
        else
        {
            m_T = target.GetComponent<Transform>();
            m_startX = m_T.localPosition.x;
            m_startY = m_T.localPosition.y;
            m_startZ = m_T.localPosition.z;
            m_b2D = false;
        }
    }

    protected override void updateAction()
    {
        base.updateAction();
        if (m_b2D)
        {
            // Linear from start to end by the base progress: start x 10, end 40 and progress 0.5
            // give 25, and progress 1 lands exactly on the end.
            m_RT.anchoredPosition = new Vector2(m_startX + m_percent * (m_endX - m_startX), m_startY + m_percent * (m_endY - m_startY));
        }
        else
        {
            m_T.localPosition = new Vector3(m_startX + m_percent * (m_endX - m_startX), m_startY + m_percent * (m_endY - m_startY), m_startZ + m_percent * (m_endZ - m_startZ));
        }
    }
}
