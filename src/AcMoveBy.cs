/*
 * Moves the target by a fixed offset over the action's duration. UI objects move through
 * RectTransform.anchoredPosition with z ignored; others move through Transform.localPosition. The
 * start is captured when the action starts, each update places the target at start plus progress
 * times offset, and onRepeat moves the start forward so repeated runs keep going in the same
 * direction.
 */
using UnityEngine;


public class AcMoveBy : AcTimeAction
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

    public AcMoveBy(float duration, float x, float y, float z = 0f)
        : base(duration)
    {
        m_endX = x;
        m_endY = y;
        m_endZ = z;
    }

    public AcMoveBy(float duration, Vector3 pos)
        : base(duration)
    {
        m_endX = pos.x;
        m_endY = pos.y;
        m_endZ = pos.z;
    }

    public override void runWidthTarget(GameObject target)
    {
        base.runWidthTarget(target);

        // A RectTransform marks a UI element and sets the 2D mode that every later update uses.
        m_RT = m_target.GetComponent<RectTransform>();
        if (m_RT == null)
        {
            m_T = m_target.GetComponent<Transform>();
            m_startX = m_T.localPosition.x;
            m_startY = m_T.localPosition.y;
            m_startZ = m_T.localPosition.z;
            m_b2D = false;
        }
        else
        {
            m_startX = m_RT.anchoredPosition.x;
            m_startY = m_RT.anchoredPosition.y;
            m_startZ = 0;
            m_b2D = true;
        }

    }

    protected override void onRepeat()
    {
        base.onRepeat();

        // Example: start x 10 and offset 30. The first run ends at 40; here the start becomes 40
        // and the target is placed there, so the next run goes to 70.
        m_startX += m_endX;
        m_startY += m_endY;
        m_startZ += m_endZ;
        if (m_b2D)
        {
            m_RT.anchoredPosition = new Vector2(m_startX, m_startY);
        }
        else
        {
            m_T.localPosition = new Vector3(m_startX, m_startY, m_startZ);
        }
    }

    protected override void updateAction()
    {
        base.updateAction();
        if (m_b2D)
        {
            // m_percent comes from the base time action. With start x 10, offset 30 and progress
            // 0.5, x is 25.
            m_RT.anchoredPosition = new Vector2(m_startX + m_percent * m_endX, m_startY + m_percent * m_endY);
        }
        else
        {
            m_T.localPosition = new Vector3(m_startX + m_percent * m_endX, m_startY + m_percent * m_endY, m_startZ + m_percent * m_endZ);
        }
    }
}
