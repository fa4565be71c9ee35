/*
 * Starts a CrossFadeAlpha to one alpha, ignoring time scale, on every Graphic in the target and
 * its children. The Graphics run the fade while the base time action times the step.
 */
using UnityEngine;
using UnityEngine.UI;

public class AcFadeTo : AcTimeAction
{
    protected float m_start;
    protected float m_end;

    public AcFadeTo(float duration, float a)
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
            comps[i].CrossFadeAlpha(m_end,m_duration,true);           
        }
    }

    protected override void updateAction()
    {
        base.updateAction();
    }
}
