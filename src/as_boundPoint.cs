/*
 * Turns pointer drags on one of four corner handles into movement reports for the owning as_bound.
 * Awake and Start both set scale to the inverse of every ancestor's localScale multiplied
 * together, so screen-pixel deltas become local units. OnPointerDown records the press position.
 * Each OnDrag sends the doubled movement since the last event to m_parent.OnPointMove, with axes
 * negated according to the corner. OnPointerUp clears the recorded position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class as_boundPoint : RTBase, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    /// <summary>
    /// Corner number from 0 to 3 that picks which axes of the drag delta are negated; any other
    /// value makes OnDrag send nothing.
    /// </summary>
    public int index;
    public as_bound m_parent;

    bool inited;

    void Awake()
    {
        initScale();
    }
    Vector2 scale = Vector2.one;
    void initScale()
    {
        scale = Vector2.one;
        Transform parent = transform.parent;
        while (parent != null)
        {
            scale.x /= parent.localScale.x;
            scale.y /= parent.localScale.y;
            parent = parent.parent;
        }
    }

    void Start()
    {
        initScale();
    }

    Vector2 m_lastPoint = Vector2.zero;

    public virtual void OnDrag(PointerEventData eventData)
    {
        // Vector2.zero means no press is recorded. A press landing exactly on the screen origin is
        // treated the same way, so its drags are ignored.
        if (m_lastPoint.Equals(Vector2.zero))
        {
            return;
        }
        Vector2 delt = eventData.position - m_lastPoint;
        m_lastPoint = eventData.position;
        if (m_parent != null)
        {
            // The delta is doubled before scaling. For example, a 5 px rightward drag with no
            // parent scaling sends x = 10 from corner 1 and x = -10 from corner 0.
            delt = delt * 2;
            if (index == 0)
            {
                m_parent.OnPointMove(new Vector2(-delt.x * scale.x, delt.y * scale.y));
            }
            else if (index == 1)
            {
                m_parent.OnPointMove(new Vector2(delt.x * scale.x, delt.y * scale.y));
            }
            else if (index == 2)
            {
                m_parent.OnPointMove(new Vector2(delt.x * scale.x, -delt.y * scale.y));
            }
            else if (index == 3)
            {
                m_parent.OnPointMove(new Vector2(-delt.x * scale.x, -delt.y * scale.y));
            }
        }
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        m_lastPoint = eventData.position;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        m_lastPoint = Vector2.zero;
    }
}
