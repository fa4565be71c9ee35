using UnityEngine;

public class ChainRotation : MonoBehaviour {
    public int myrota = -1;
	// Use this for initialization
	void Start () {
        // Angle is 10 to 79 degrees; myrota sets direction, so -1 tilts clockwise.
        int angle = Random.Range(10, 80) * myrota;
        transform.localRotation = Quaternion.Euler(0,0,angle);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
