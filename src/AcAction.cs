/*
 * Base class for a small action system that works on a GameObject. A caller starts an action with
 * runWidthTarget, calls update once per frame, and polls finish to learn when it is done. update
 * does nothing while Active is false; otherwise it hands over to updateAction, which subclasses
 * override. recover resets the loop count so that a container such as AcQueue can start the action
 * again.
 */
using UnityEngine;


public class AcAction
{
    public AcAction()
    {
        m_MaxLoops = 1;
        m_loops = 0;
    }

    /// <summary>
    /// Returns this so the call can be chained after a constructor. AcQueue checks its
    /// finished-loop count against this value with ==, so with 0 or less the count never matches
    /// and the queue keeps repeating.
    /// </summary>
    public AcAction setRepeat(int times)
    {
        m_MaxLoops = times;
        m_loops = 0;
        return this;
    }

    public bool Active
    {
        get { return m_active; }
        set { m_active = value; }
    }


    public virtual void runWidthTarget(GameObject target)
    {
        m_target = target;
        // m_item is null when the target has no UIBaseItem.
        m_item = m_target.GetComponent<UIBaseItem>();
    }

    public void update()
    {
        if (!m_active) return;
        updateAction();
    }

    protected virtual void updateAction()
    {

    }

    public virtual void recover()
    {
        m_loops = 0;
    }

    /// <summary>
    /// The base class never reports done, so a queue holding a plain AcAction never moves past it.
    /// </summary>
    public virtual bool finish()
    {
        return false;
    }

    /// <summary>
    /// Builds a two-step queue: tag 1 first scales x up and y down by offset around normal, then
    /// the reverse; any other tag uses the opposite order. Example: normal (1,1), offset 0.05 and
    /// tag 1 give (1.05, 0.95) and then (0.95, 1.05), each over time.
    /// </summary>
    public static AcAction createBSAction(Vector3 normal, int tag, float offset = 0.05f, float time = 1)
    {
        AcQueue queue = new AcQueue();
        if (tag == 1)
        {
            queue.addAction(new AcScaleTo(time, normal.x + offset, normal.y - offset, 1));
            queue.addAction(new AcScaleTo(time, normal.x - offset, normal.y + offset, 1));
        }
        else
        {
            queue.addAction(new AcScaleTo(time, normal.x - offset, normal.y + offset, 1));
            queue.addAction(new AcScaleTo(time, normal.x + offset, normal.y - offset, 1));
        }
        return queue;
    }


    protected GameObject m_target;
    protected UIBaseItem m_item;
    protected int m_loops;
    protected bool m_active = true;


    protected int m_MaxLoops = 1;
    public int actionTag;
}
