/*
 * Moves the target by one step, or all the way, within its parent's child order when started, then
 * reports done at once. In a UI canvas later siblings draw on top, so MoveUp and MoveToTop bring
 * the target forward. A target without a parent is left alone.
 */
using UnityEngine;


public class AcChangeLayer : AcAction
{

    public enum EMoveType
    {
        MoveUp = 0,
        MoveDown,
        MoveToTop,
        MoveToBotton,
        Count
    };

    public EMoveType m_moveType = EMoveType.MoveToTop;

    public AcChangeLayer(EMoveType moveType)
    {
        m_moveType = moveType;
    }

    public override void runWidthTarget(GameObject target)
    {
        base.runWidthTarget(target);
        Transform tf = target.GetComponent<Transform>();
        if (tf == null)
        {
            tf = target.GetComponent<RectTransform>();
        }
        if (tf != null && tf.parent!=null)
        {
            // Example with 4 children and the target at index 1: MoveUp sets 2, MoveDown sets 0,
            // MoveToTop sets 3 and MoveToBotton sets 0. The index checks skip moves that would
            // leave the range 0 to tcount-1 or change nothing.
            int tcount = tf.parent.childCount;
            int index = tf.GetSiblingIndex();
            // Count, or any other value, matches no case and leaves the order as it is.
            switch (m_moveType)
            {
                case EMoveType.MoveDown:
                    {
                        if (index > 0)
                        {
                            tf.SetSiblingIndex(index - 1);
                        }
                        break;
                    }
                case EMoveType.MoveUp:
                    {
                        if (index < tcount - 1)
                        {
                            tf.SetSiblingIndex(index + 1);
                        }
                        break;
                    }
                case EMoveType.MoveToBotton:
                    {
                        if (index > 0)
                        {
                            tf.SetSiblingIndex(0);
                        }
                        break;
                    }
                case EMoveType.MoveToTop:
                    {
                        if (index < tcount - 1)
                        {
                            tf.SetSiblingIndex(tcount - 1);
                        }
                        break;
                    }
            }
        }
    }

    public override bool finish()
    {
        return true;
    }
}
