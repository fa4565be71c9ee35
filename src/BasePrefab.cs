/*
 * Destroys its own game object when EV_SEStopReview fires, then unregisters that listener.
 */
using UnityEngine;

public class BasePrefab : RTBase {
    void Awake()
    {
        EventDispatcher.AddListener(EventName.EV_SEStopReview, EV_SEStopReview);
    }

    void EV_SEStopReview()
    {
        DestroyObject(gameObject);
        EventDispatcher.RemoveListener(EventName.EV_SEStopReview, EV_SEStopReview);
    }
}
