/*
 * Runs child actions one after another on the same target and repeats the whole list as many times
 * as setRepeat asks. runWidthTarget starts the first child. Each update advances only the current
 * child; once it reports done, the queue recovers it and starts the next one. After the last child
 * the loop count rises, and the queue either reports done or wraps to the first child.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class AcQueue : AcAction
{
    protected bool m_finish;
    protected int m_index;

    protected List<AcAction> m_actions;

    public AcQueue()
    {
        m_finish = false;
        m_index = 0;
        m_actions = new List<AcAction>();
    }

    public int ActionCount
    {
        get { return m_actions.Count; }
    }

    public AcQueue addAction(AcAction action)
    {
        m_actions.Add(action);
        return this;
    }

    /// <summary>
    /// Resets the queue and every child so the whole queue can run again from the first child.
    /// </summary>
    public override void recover()
    {
        base.recover();
        foreach (var v in m_actions)
        {
            v.recover();
        }
        m_finish = false;
        m_index = 0;
    }

    public override void runWidthTarget(GameObject target)
    {
        base.runWidthTarget(target);

        if (m_actions.Count > 0)
        {
            m_finish = false;
            m_index = 0;
            m_actions[m_index].runWidthTarget(target);
        }

    }

    protected override void updateAction()
    {
        base.updateAction();

        if (!m_finish)
        {
            m_actions[m_index].update();
            if (m_actions[m_index].finish())
            {
                // Recovering resets the child's own loop state so it can be started again on a
                // later pass.
                m_actions[m_index].recover();
                m_index++;
                if (m_index >= m_actions.Count)
                {
                    // Example with two children and setRepeat(2): children 0 and 1, count 1, wrap,
                    // children 0 and 1, count 2, done. The last child is not restarted.
                    m_loops++;
                    if (m_loops == m_MaxLoops)
                    {
                        m_finish = true;
                        return;
                    }
                    m_index = 0;                    
                }
                // The next child starts in the same update in which the previous one finished, but
                // it first advances on the next update.
                m_actions[m_index].runWidthTarget(m_target);
            }
        }
    }

    protected virtual void onRepeat()
    {

    }

    public override bool finish()
    {
        return m_finish;
    }
}
