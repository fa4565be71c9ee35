/*
 * Records the current scene and loads scenes by their enum name through Unity's SceneManager.
 */
using UnityEngine;

public class SceneManager
{
    public enum SceneName
    {
        none,
        SplashScene,
        StartScene,
        GameScene
    }

    public static SceneName s_currentScene = SceneName.none;

    public static void StartScene(SceneName name)
    {
        // A request for the scene already recorded as current loads nothing.
        if (s_currentScene != name )
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(name.ToString());
        }
    }
}
