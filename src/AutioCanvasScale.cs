/*
 * On screens taller than 1.85 times their width, sets the attached CanvasScaler to scale by width
 * alone.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutioCanvasScale : MonoBehaviour {

	void Awake()
    {
        CanvasScaler csc = gameObject.GetComponent<CanvasScaler>();
        if (csc != null)
        {
            if ((float)Screen.height / Screen.width > 1.85f)
            {
                csc.matchWidthOrHeight = 0;
            }
        }
    }
}
