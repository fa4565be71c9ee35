using UnityEngine;

/// <summary>
/// No behaviour of its own; the cameras are driven by UGuiEffectManager.
/// </summary>
public class UGuiEffectCamera : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
