/*
 * When no scene has been recorded yet, loading this scene directly redirects to the splash scene;
 * otherwise all panels are cleared, and the game panel and game UI are shown.
 */
using UnityEngine;

public class GameScene : MonoBehaviour
{
    void Awake()
    {
        if (SceneManager.s_currentScene == SceneManager.SceneName.none)
        {
            SceneManager.StartScene(SceneManager.SceneName.SplashScene);
            return;
        }
        SceneManager.s_currentScene = SceneManager.SceneName.GameScene;
        PanelManager.Instance.RemoveAllPanel(PanelConfig.E_PanelLayer.layer_count);
    }
	// Use this for initialization
	void Start () {
        GamePanel.Show();
        GameUI.Show();
	}
}
