/*
 * Starts a color cross-fade to one color, alpha included and ignoring time scale, on every Graphic
 * in the target and its children. The Graphics run the fade; the base time action only times the
 * step.
 */
using UnityEngine;
using UnityEngine.UI;


public class AcColorTo : AcTimeAction
{
    protected Color m_start;
    protected Color m_end;

    public AcColorTo(float duration, Color a)
        : base(duration)
    {
        m_end = a;
    }

    public override void runWidthTarget(GameObject target)
    {
        base.runWidthTarget(target);
        Graphic[] comps = target.GetComponentsInChildren<Graphic>();
        for (int i = 0; i < comps.Length; ++i)
        {
            comps[i].CrossFadeColor(m_end, m_duration, true, true);
        }
    }
}
