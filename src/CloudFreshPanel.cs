/*
 * Slides a left and a right UI piece between their anchor position and an offset of one own width
 * outward, using action queues run on each piece, and fires a caller's callback partway.
 * CloundClose places both pieces outward, runs the AcMoveTo(0.3f, 0, 0, 0) step, then calls back
 * after 0.1 s. CloundOpen starts both at (0, 0), moves them outward, then calls back and
 * deactivates the panel. Show chains both halves with a 0.5 s pause and calls back in between.
 * Only the left piece's queue carries callbacks, so it alone drives the callback and the
 * deactivation.
 */
using UnityEngine;
using System;

public class CloudFreshPanel : MonoBehaviour {


    /// <summary>
    /// 左边小车
    /// </summary>
    public UIBaseItem m_left;
    /// <summary>
    /// 右边小车
    /// </summary>
    public UIBaseItem m_right;

    private Action m_func;
    /// <summary>
    /// 关闭小车
    /// </summary>
    public void CloundClose(System.Action func)
    {
        m_left.RT.anchoredPosition = new Vector2(-m_left.RT.rect.width, 0);
        m_right.RT.anchoredPosition = new Vector2(m_right.RT.rect.width, 0);
        // The lambdas read m_func when they fire, not when they are queued, so calling any of
        // these three methods again before then replaces the callback the earlier run will invoke.
        m_func = func;
        AcQueue queue = new AcQueue();
        queue.addAction(new AcMoveTo(0.3f,0,0,0));
        queue.addAction(new AcDelayTime(0.1f));
        queue.addAction(new AcCallFuncOAction((GameObject target) =>
        {
            if (m_func != null)
            {
                m_func();
            }
        }));
        // Clearing the piece's running actions first keeps a queue from an earlier call from
        // continuing alongside this one.
        m_left.removeAllAction();
        m_left.runAction(queue);

        // The right piece runs the same move with no callback; its queue is independent of the
        // left one.
        queue = new AcQueue();
        queue.addAction(new AcMoveTo(0.3f, 0, 0, 0));
        m_right.removeAllAction();
        m_right.runAction(queue);
        
    }
    /// <summary>
    /// 开放小车
    /// </summary>
    public void CloundOpen(System.Action func)
    {
        m_left.RT.anchoredPosition = new Vector2(0, 0);
        m_right.RT.anchoredPosition = new Vector2(0, 0);
        m_func = func;
        AcQueue queue = new AcQueue();
        queue.addAction(new AcMoveTo(0.3f, new Vector2(-m_left.RT.rect.width, 0)));
        queue.addAction(new AcCallFuncOAction((GameObject target) =>
        {
            if (m_func != null)
            {
                m_func();
            }
            // Deactivation comes after the callback, from the left queue only.
            gameObject.SetActive(false);
        }));
        m_left.removeAllAction();
        m_left.runAction(queue);

        queue = new AcQueue();
        queue.addAction(new AcMoveTo(0.3f, new Vector2(m_right.RT.rect.width, 0)));
        m_right.removeAllAction();
        m_right.runAction(queue);
    }

    public void Show(System.Action func)
    {
        m_left.RT.anchoredPosition = new Vector2(-m_left.RT.rect.width, 0);
        m_right.RT.anchoredPosition = new Vector2(m_right.RT.rect.width, 0);
        m_func = func;
        AcQueue queue = new AcQueue();
        queue.addAction(new AcMoveTo(0.3f, 0, 0, 0));
        queue.addAction(new AcDelayTime(0.5f));
        queue.addAction(new AcCallFuncOAction((GameObject target) =>
        {
            if (m_func != null)
            {
                m_func();
            }
        }));
        queue.addAction(new AcMoveTo(0.3f, new Vector2(-m_left.RT.rect.width, 0)));
        queue.addAction(new AcCallFuncOAction((GameObject target) =>
        {
            gameObject.SetActive(false);
        }));
        m_left.removeAllAction();
        m_left.runAction(queue);

        queue = new AcQueue();
        queue.addAction(new AcMoveTo(0.3f, 0, 0, 0));
        queue.addAction(new AcDelayTime(0.5f));
        queue.addAction(new AcMoveTo(0.3f,new Vector2(m_right.RT.rect.width, 0)));
        m_right.removeAllAction();
        m_right.runAction(queue);
    }

}
