using UnityEngine;

/// <summary>
/// Holds only a free-text description string that can be set on a prefab.
/// </summary>
public class GamePfbDesc : MonoBehaviour {

    public string desc = string.Empty;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
