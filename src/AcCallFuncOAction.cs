/*
 * Calls the given callback with the target when started and is done at once, so a queue can run
 * code between steps. A null callback is skipped.
 */
using UnityEngine;
using System;    


public class  AcCallFuncOAction: AcAction
{
    private Action<GameObject> m_func;
    
    public AcCallFuncOAction( Action<GameObject> ac)
    {
        m_func = ac;
    }
    
    public override void runWidthTarget(GameObject target)
    {
        base.runWidthTarget(target);        
        if(m_func!=null)
            m_func.Invoke(target);
    }
    
    public override bool finish ()
    {
        return true;
    }
}
