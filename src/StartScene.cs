using UnityEngine;
using UnityEngine.UI;

public class StartScene : MonoBehaviour {
    public AudioClip m_bg;
    // Use this for initialization
    void Awake()
    {
        // Opening this scene directly triggers a redirect to the splash screen, and the rest of
        // setup is skipped.
        if (SceneManager.s_currentScene == SceneManager.SceneName.none)
        {
            SceneManager.StartScene(SceneManager.SceneName.SplashScene);
            enabled = false;
            return;
        }
        SceneManager.s_currentScene = SceneManager.SceneName.StartScene;
        // Removes the game's panels, so a story left by going home does not play on under the menu.
        PanelManager.Instance.RemoveAllPanel(PanelConfig.E_PanelLayer.layer_count);
    }
	void Start () {
        // Game data is initialized before the panel, so the panel sees tables ready when it reads
        // them.
        GameManager.Instance.InitGameData();
        StartPanel.Show();
        if(GameConfig.s_debug)
        {
            DebugPanel.Show();
        }
        SoundManager.Instance.PlayBGSound(m_bg, "bg");
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
