using UnityEngine;

public class _startGame : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Hands control straight to the splash scene; this object does nothing else.
        SceneManager.StartScene(SceneManager.SceneName.SplashScene);
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
