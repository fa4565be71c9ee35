/*
 * Drives the game from boot through the splash's timed fades into the start scene, then checks
 * what the start scene sets up: capped tables, panels on their layers, the debug panel and
 * background sound. Each test first calls TestGame.Open for a fresh game.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void SplashFadesTheImageThenTheTextThenOpensTheStartScene()
    {
        TestGame.Open();
        // With the splash on, the boot scene goes to the splash scene, and 0.1 s of frames is
        // enough to reach it.
        GameConfig.s_splash = true;
        TestGame.Run(GameHost.BootScene, 0.1f);
        var splash = TestGame.Find<SplashScene>();
        Assert.Equal(SceneManager.SceneName.SplashScene, SceneManager.s_currentScene);
        RawImage image = splash.m_image.GetComponent<RawImage>();
        Assert.True(splash.m_image.gameObject.activeSelf);
        Assert.False(splash.m_text.gameObject.activeSelf);

        TestGame.Frames(0.5f);    // fading in over 1 s
        Assert.InRange(image.crossFadeAlpha, 0.4f, 0.6f);
        TestGame.Frames(0.5f);
        Assert.Equal(1f, image.crossFadeAlpha, 2);
        // Total 2.9 s: the 2 s hold after the 1 s fade-in runs to 3 s, so the image is still fully
        // shown.
        TestGame.Frames(1.9f);    // held 2 s
        Assert.Equal(1f, image.crossFadeAlpha, 2);
        Assert.False(splash.m_text.gameObject.activeSelf);
        // Total 4.1 s passes the fade-out that ends at 4 s.
        TestGame.Frames(1.2f);    // faded out over 1 s, then the text
        Assert.Equal(0f, image.crossFadeAlpha, 2);
        Assert.True(splash.m_text.gameObject.activeSelf);

        TestGame.Frames(4.1f);    // the text does the same, then the start scene opens
        Assert.Equal(SceneManager.SceneName.StartScene, SceneManager.s_currentScene);
        // Unity's overloaded equality reports a destroyed object as null.
        Assert.True(splash == null);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void StartSceneLoadsTheTablesUnderTheCapAndShowsItsPanelsOnTheirLayers()
    {
        TestGame.Open();
        SceneManager.s_currentScene = SceneManager.SceneName.SplashScene;
        GameConfig.s_limited = true;
        TestGame.Run("StartScene", 0.2f);

        Assert.Equal(new[] { 1, 2, 3 }, TableData.s_sessionList.ConvertAll(s => s.id));
        Assert.False(TableData.s_storyDict.ContainsKey(60001));
        Assert.Equal(2, TableData.s_sessionDict[1].storyList.Count);
        Assert.True(PanelManager.Instance.IsPanelShow(StartPanel.panelName));
        Assert.Equal("layer_sceneUI", PanelManager.Instance.GetPanel(StartPanel.panelName).transform.parent.parent.name);
        // The debug panel shows exactly when s_debug is set.
        Assert.Equal(GameConfig.s_debug, PanelManager.Instance.IsPanelShow(DebugPanel.panelName));
        Assert.True(SoundManager.Instance.IsBgSoundPlaying());
        TestGame.AssertNoErrors();
    }
}
