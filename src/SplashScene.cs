/*
 * Plays the splash sequence. Both items start hidden while the UI language strings load. The image
 * then fades in, waits two seconds and fades out. If GameConfig.s_splash is set, the text item
 * runs the same fade and the start scene loads after it; otherwise the start scene loads right
 * after the image.
 */
using UnityEngine;

public class SplashScene : MonoBehaviour
{
    public UIBaseItem m_image;
    public UIBaseItem m_text;

    // Use this for initialization
    void Awake ()
	{
        // Recording this scene makes s_currentScene non-none, so the Awake checks in the game
        // scene no longer redirect here.
        SceneManager.s_currentScene = SceneManager.SceneName.SplashScene;
        m_text.gameObject.SetActive(false);
        m_image.gameObject.SetActive(false);
        CxLanguage.CxLanguage.Instance.LoadUILangs();
    }

    void Start()
    {
        m_image.gameObject.SetActive(true);
        // Alpha is reset first so that the fade-in starts from fully transparent.
        m_image.setAlpha(0);
        m_image.runAction(
            new AcQueue()
                .addAction(new AcFadeTo(1.0f, 1.0f))
                .addAction(new AcDelayTime(2.0f))
                .addAction(new AcFadeTo(1.0f, 0))
                .addAction(new AcCallFuncOAction((GameObject sender) =>
                    {
                        // The flag is read when the image sequence ends, not when it starts.
                        if (GameConfig.s_splash)
                        {
                            showText();
                        }
                        else
                        {
                            next();
                        }
                    })
                    )
            );
    }

    void showText()
    {
        m_text.gameObject.SetActive(true);
        m_text.setAlpha(0);
        m_text.runAction(
            new AcQueue()
                .addAction(new AcFadeTo(1.0f, 1.0f))
                .addAction(new AcDelayTime(2.0f))
                .addAction(new AcFadeTo(1.0f, 0))
                .addAction(new AcCallFuncOAction((GameObject sender) =>
                {
                    next();
                })
            )
        );
    }

    // Update is called once per frame
    void Update () {
	
	}

    void next()
    {
        SceneManager.StartScene(SceneManager.SceneName.StartScene);
    }

}
