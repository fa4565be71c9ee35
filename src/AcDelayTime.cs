/*
 * A step that changes nothing and only lasts its duration, for pauses in a queue.
 */
using UnityEngine;


public class AcDelayTime : AcTimeAction
{
    public AcDelayTime(float duration)
        : base(duration)
    {
    }
}
