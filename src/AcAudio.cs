/*
 * Plays a clip through SoundManager when the action starts and reports done at once, so a queue
 * moves on at its next update. A null clip plays nothing.
 */
using UnityEngine;
    
public class AcAudio : AcAction
{
    protected AudioClip m_clip;
    protected int m_loop;
    
    public AcAudio(AudioClip clip,int loop)
    {
        m_clip = clip;
        m_loop = loop;
    }    
    
    public override void runWidthTarget(GameObject target)
    {
        base.runWidthTarget(target);        
        if(m_clip!=null)
            SoundManager.Instance.PlayVoice(m_clip,m_loop,false);        
    }	
        
    public override bool finish ()
    {
        return true;
    }
}
