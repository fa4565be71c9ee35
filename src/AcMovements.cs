/*
 * Tween actions that change a target's local rotation or local scale over time, built on
 * AcTimeAction. runWidthTarget must be called first: it caches the target Transform and reads the
 * start values that later frames interpolate from. Each frame, AcTimeAction.updateAction advances
 * m_percent from elapsed time, calls onRepeat when a loop completes and optionally eases the
 * percent. The subclass then writes its start value plus that percent of its change to the
 * Transform. The By variants add a fixed amount per loop and fold it into the start on each
 * repeat, while the To variants interpolate toward fixed end values.
 */
using UnityEngine;

public class AcRotateBy : AcTimeAction
{
    // x y z都是增加量
    protected Transform m_tragetTransform;
    protected float m_startX;
    protected float m_startY;
    protected float m_startZ;
    protected float m_endX;
    protected float m_endY;
    protected float m_endZ;

    public AcRotateBy(float duration, float x, float y, float z) : base(duration)
    {
        m_endX = x;
        m_endY = y;
        m_endZ = z;
    }

    public override void runWidthTarget(GameObject target)
    {
        base.runWidthTarget(target);
        m_tragetTransform = target.GetComponent<Transform>();

        m_startX = m_tragetTransform.localEulerAngles.x;
        m_startY = m_tragetTransform.localEulerAngles.y;
        m_startZ = m_tragetTransform.localEulerAngles.z;
    }

    protected override void onRepeat()
    {
        base.onRepeat();

        // Folding the increment into the start lets the next loop continue where this one ended:
        // with a y start of 0 and an increment of 90, the second loop turns from 90 to 180 rather
        // than replaying 0 to 90. This runs inside base.updateAction, so the rotation written
        // afterwards in updateAction already uses the new start.
        m_startX += m_endX;
        m_startY += m_endY;
        m_startZ += m_endZ;
        m_tragetTransform.localRotation = Quaternion.Euler(m_startX, m_startY, m_startZ);
    }

    protected override void updateAction()
    {
        base.updateAction();

        m_tragetTransform.localRotation = Quaternion.Euler(m_startX + m_percent * m_endX, m_startY + m_percent * m_endY, m_startZ + m_percent * m_endZ);
    }
}

public class AcRotateTo : AcTimeAction
{
    protected Transform m_tragetTransform;
    protected float m_startX;
    protected float m_startY;
    protected float m_startZ;
    protected float m_endX;
    protected float m_endY;
    protected float m_endZ;

    public AcRotateTo(float duration, float x, float y, float z) : base(duration)
    {
        m_endX = x;
        m_endY = y;
        m_endZ = z;
    }

    public override void runWidthTarget(GameObject target)
    {
        base.runWidthTarget(target);
        m_tragetTransform = target.GetComponent<Transform>();

        // localEulerAngles reports each axis in 0 to 360. When the goal is below 180, a start
        // above 180 is shifted down by 360 so the tween turns the short way: a start of 350 and an
        // end of 10 becomes -10 to 10, a 20 degree turn rather than 340.
        m_startX = m_tragetTransform.localEulerAngles.x;
        if (m_endX < 180f)
        {
            m_startX = (m_startX > 180f) ? m_startX - 360f : m_startX;
        }
        m_startY = m_tragetTransform.localEulerAngles.y;
        if (m_endY < 180f)
        {
            m_startY = (m_startY > 180f) ? m_startY - 360f : m_startY;
        }
        m_startZ = m_tragetTransform.localEulerAngles.z;
        if (m_endZ < 180f)
        {
            m_startZ = (m_startZ > 180f) ? m_startZ - 360f : m_startZ;
        }
    }

    protected override void updateAction()
    {
        base.updateAction();

        // There is no onRepeat override here, so every loop replays the same sweep from the
        // captured start to the fixed end.
        m_tragetTransform.localRotation = Quaternion.Euler(m_startX + m_percent * (m_endX - m_startX), m_startY + m_percent * (m_endY - m_startY), m_startZ + m_percent * (m_endZ - m_startZ));
    }
}

public class AcScaleBy : AcTimeAction
{
    protected Transform m_tragetTransform;
    protected float m_startX;
    protected float m_startY;
    protected float m_startZ;
    protected float m_endX;
    protected float m_endY;
    protected float m_endZ;

    public AcScaleBy(float duration, float x, float y, float z)
        : base(duration)
    {
        m_endX = x;
        m_endY = y;
        m_endZ = z;
    }

    protected override void onRepeat()
    {
        base.onRepeat();

        // As in AcRotateBy, each completed loop adds the increment to the start scale, so a loop
        // from 1 to 1.5 with an x increment of 0.5 is followed by one from 1.5 to 2.
        m_startX += m_endX;
        m_startY += m_endY;
        m_startZ += m_endZ;
        m_tragetTransform.localScale = new Vector3(m_startX, m_startY, m_startZ);
    }

    public override void runWidthTarget(GameObject target)
    {
        base.runWidthTarget(target);
        m_tragetTransform = target.GetComponent<Transform>();
        m_startX = m_tragetTransform.localScale.x;
        m_startY = m_tragetTransform.localScale.y;
        m_startZ = m_tragetTransform.localScale.z;
    }

    protected override void updateAction()
    {
        base.updateAction();
        m_tragetTransform.localScale = new Vector3(m_startX + m_percent * m_endX, m_startY + m_percent * m_endY, m_startZ + m_percent * m_endZ);
    }
}

public class AcScaleTo : AcTimeAction
{
    protected Transform m_tragetTransform;
    protected float m_startX;
    protected float m_startY;
    protected float m_startZ;
    protected float m_endX;
    protected float m_endY;
    protected float m_endZ;

    /// <summary>
    /// z defaults to 1, so a call that gives only x and y drives z toward 1 instead of leaving it
    /// unchanged.
    /// </summary>
    public AcScaleTo(float duration, float x, float y, float z = 1f)
        : base(duration)
    {
        m_endX = x;
        m_endY = y;
        m_endZ = z;
    }

    public override void runWidthTarget(GameObject target)
    {
        base.runWidthTarget(target);
        m_tragetTransform = target.GetComponent<Transform>();
        m_startX = m_tragetTransform.localScale.x;
        m_startY = m_tragetTransform.localScale.y;
        m_startZ = m_tragetTransform.localScale.z;
    }

    protected override void updateAction()
    {
        base.updateAction();
        m_tragetTransform.localScale = new Vector3(m_startX + m_percent * (m_endX - m_startX), m_startY + m_percent * (m_endY - m_startY), m_startZ + m_percent * (m_endZ - m_startZ));
    }
}


public class AcTimeAction : AcAction
{
    protected float m_duration;
    protected float m_delta;
    protected float m_percent;
    protected AcEase.BaseEase m_Ease;

    AcTimeAction()
    {
        m_duration      = 0f;
        m_delta         = 0f;
        m_percent       = 0f;
    }

    /// <summary>
    /// A zero duration becomes a tiny positive one so that m_delta / m_duration has a nonzero
    /// divisor.
    /// </summary>
    protected AcTimeAction(float duration)
    {
        m_duration      = duration;
        if(m_duration == 0f)
        {
            m_duration  = 0.0001f;
        }
        m_delta         = 0f;
        m_percent       = 0f;
    }

    public AcTimeAction SetEase(AcEase.BaseEase e)
    {
        m_Ease      = e;
        return this;
    }

    public override void recover()
    {
        base.recover();
        m_delta     = 0f;
        m_percent   = 0f;
    }

    protected override void updateAction()
    {
        base.updateAction();

        m_delta     += Time.deltaTime;
        // m_percent is recomputed from m_delta every frame, so the ease applied at the end never
        // compounds. Example: with a duration of 1 and m_delta reaching 2.5 in one frame with
        // loops to spare, the percent is 2.5, onRepeat runs once and m_delta drops to 1.5, then
        // the while loop runs onRepeat again, leaving m_delta at 0.5 and the percent at 0.5.
        m_percent   = m_duration == 0f ? 1f : m_delta / m_duration;
        if(m_percent >= 1f)
        {
            m_loops ++;
            // m_loops and m_MaxLoops are inherited from AcAction. When the count reaches the
            // maximum, the percent is clamped to 1 before easing and no onRepeat runs.
            if(m_loops == m_MaxLoops)
            {
                m_percent = 1f;
            }
            else
            {
                // 执行重复函数
                onRepeat();
                if(m_duration != 0f)
                {
                    // 开始新一轮计时
                    m_delta -= m_duration;
                    while (m_delta > m_duration)
                    {
                        m_loops ++;
                        if(m_loops == m_MaxLoops)
                        {
                            m_percent = 1f;
                            EasePercent();
                            return;
                        }
                        onRepeat();
                        m_delta -= m_duration;
                    }
                    m_percent = m_delta / m_duration;
                }
            }
        }
        EasePercent();
    }

    void EasePercent()
    {
        if(m_Ease != null)
        {
            m_percent   = m_Ease.ProcessPercent(m_percent);
        }
    }

    protected virtual void onRepeat()
    {

    }

    /// <summary>
    /// After a repeat, whole durations are subtracted from m_delta. This therefore turns true on
    /// the frame m_loops reaches m_MaxLoops, when m_delta is left unreduced.
    /// </summary>
    public override bool finish()
    {
        return m_delta >= m_duration;
    }
}
