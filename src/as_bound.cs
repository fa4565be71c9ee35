/*
 * Holds the frame of resize handles around an item and passes a handle's move to the owning item,
 * unless the move would bring either side below 10 units.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class as_bound : RTBase
{
    public List<as_boundPoint> points;
    public as_baseItem m_parent;

    public void OnPointMove(Vector2 dis)
    {
        Vector2 size = RT.rect.size;
        // For example, width 12 with dis.x of -3 gives 9, so the move is ignored.
        if(size.x+dis.x<10 || size.y+dis.y<10)
        {
            return;
        }
        if (m_parent != null)
        {
            m_parent.OnBoundPointMove(dis);
        }
    }
}
