/*
 * Drives the start menu that opens after the splash, with progress stored as JSON in PlayerPrefs,
 * and checks where each button handler leads: a notice, a chapter list, a language change or a
 * story in the GameScene. Setup actions edit the game data under TestGame.DataPath or the saved
 * progress before the scene loads, so the menu reads them on start. AssertPlays is the shared
 * check that a story started and that its chapter and story indices were saved.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// The start menu (StartPanel, NoticePanel, SessionSelectItem), progress (GameManager, PlayerData)
/// and the debug panel, each through the handler its button calls. A story's playback belongs to
/// the game scene: a click here runs only until the GameScene is open with its panels.
/// </summary>
public class StartMenuTests
{
    /// <summary>
    /// The folder holding the tables and story files that the setups edit.
    /// </summary>
    static string Game { get { return Path.Combine(TestGame.DataPath, "Resources", "Game"); } }

    /// <summary>The start menu as the splash leaves it; `setup` first changes the temporary data or progress.</summary>
    static StartPanel Menu(Action setup = null, bool fresh = true)
    {
        if (fresh) TestGame.Open();
        setup?.Invoke();
        // The language singleton is cleared and reloaded so it picks up whatever the setup wrote,
        // such as an added language pack.
        TestGame.SetStatic(typeof(CxLanguage.CxLanguage), "_instance", null);
        CxLanguage.CxLanguage.Instance.LoadUILangs();
        // Test mode is switched off and the current scene set to the splash, so the StartScene
        // opens as it would after a normal launch.
        GameConfig.s_bTestGame = false;
        SceneManager.s_currentScene = SceneManager.SceneName.SplashScene;
        TestGame.Run("StartScene", 0.1f);
        return PanelManager.Instance.GetPanel<StartPanel>(StartPanel.panelName);
    }

    /// <summary>
    /// Writes only the two progress indices; when read back, other PlayerData fields keep their
    /// defaults.
    /// </summary>
    static void Save(int session, int story) { PlayerPrefs.SetString("_player_data", "{\"sessionIndex\":" + session + ",\"storyIndex\":" + story + "}"); }

    /// <summary>
    /// Reads the progress straight from PlayerPrefs, so the checks see what was saved.
    /// </summary>
    static PlayerData Saved { get { return JsonConvert.DeserializeObject<PlayerData>(PlayerPrefs.GetString("_player_data")); } }

    /// <summary>A click that starts a story: two frames load the GameScene and show its panels.</summary>
    static void Click(Action handler) { handler(); TestGame.Frames(2 / 30f); }

    static void AssertPlays(int id, int session, int story)
    {
        // The checks cover the scene, the game panel, normal mode, the story id and the saved
        // indices as a (chapter, story) pair.
        Assert.Equal(SceneManager.SceneName.GameScene, SceneManager.s_currentScene);
        Assert.True(PanelManager.Instance.IsPanelShow(GamePanel.panelName));
        Assert.False(GameConfig.s_bTestGame);
        Assert.Equal(id, GameManager.Instance.m_currentStoryData.id);
        Assert.Equal((session, story), (Saved.sessionIndex, Saved.storyIndex));
    }

    [Fact]
    public void NewGameAsksThroughTheNoticeWhenThereIsProgress()
    {
        StartPanel menu = Menu(() => Save(1, 0));
        // With saved progress, the start click swaps the press-to-start part for the mode choice
        // and shows Continue.
        Assert.True(menu.m_ClickStart.activeSelf);
        menu.OnClickStart();
        Assert.True(menu.m_ModeSelect.activeSelf);
        Assert.False(menu.m_ClickStart.activeSelf);
        Assert.True(menu.btn_continue.gameObject.activeSelf);

        menu.OnNewGame();
        var notice = PanelManager.Instance.GetPanel<NoticePanel>(NoticePanel.panelName);
        Assert.Equal("重新开始会清除进度，确定吗？", notice.m_note.text);
        // Cancel keeps the menu and the progress: the chapter index stays 1.
        notice.OnCancel();
        TestGame.Frames(0.1f);
        Assert.False(PanelManager.Instance.IsPanelShow(NoticePanel.panelName));
        Assert.Equal(SceneManager.SceneName.StartScene, SceneManager.s_currentScene);
        Assert.Equal(1, Saved.sessionIndex);

        menu.OnNewGame();
        // Confirming restarts at chapter 0, story 0, whose id is 10001.
        Click(PanelManager.Instance.GetPanel<NoticePanel>(NoticePanel.panelName).OnOk);
        AssertPlays(10001, 0, 0);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void ContinueResumesProgressSavedInAnEarlierRun()
    {
        StartPanel menu = Menu();
        Assert.False(menu.btn_continue.gameObject.activeSelf);
        Click(menu.OnNewGame);     // no progress: no question
        AssertPlays(10001, 0, 0);
        // Finishing a story moves to the next one and saves it at once: 10002 at story index 1.
        GameManager.Instance.StoryFinished();
        Assert.Equal((10002, 0, 1), (GameManager.Instance.m_currentStoryData.id, Saved.sessionIndex, Saved.storyIndex));

        string data = TestGame.DataPath, persistent = Application.persistentDataPath;
        // The game host is reinstalled on the same paths and the PlayerData cache cleared, so
        // progress is read from storage as in a new run; fresh is false, so TestGame.Open is not
        // called again.
        menu = Menu(() => { GameHost.Install(data, persistent); TestGame.SetStatic(typeof(PlayerData), "_data", null); }, false);
        Assert.True(menu.btn_continue.gameObject.activeSelf);
        Click(menu.OnContinueClicked);
        AssertPlays(10002, 0, 1);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void ChapterListGoesUpToTheSavedChapterAndAnItemStartsIt()
    {
        StartPanel menu = Menu(() => Save(1, 0));
        menu.OnClickStart();
        menu.OnSelectSession();
        TestGame.Frames(0.1f);
        Assert.True(menu.m_SectionSelect.activeSelf);
        Assert.False(menu.m_ModeSelect.activeSelf);
        // With progress at chapter 1, the list holds the chapters up to and including it.
        Assert.Equal(new[] { "第一章", "第二章" }, Array.ConvertAll(menu.m_sessionList.GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text));

        // Ten title clicks leave the list as it was.
        for (int i = 0; i < 10; i++) menu.OnSessionsSelectTitle();
        TestGame.Frames(0.1f);
        Assert.Equal(2, menu.m_sessionList.childCount);
        menu.OnSessionsSelectTitle();     // the 11th click: every loaded chapter (the 6th is over the cap)
        TestGame.Frames(0.1f);
        Assert.Equal(3, menu.m_sessionList.childCount);

        // Going back to the mode choice and reopening the list rebuilds it with the saved limit
        // again, two chapters.
        menu.ReturnModelPanel();
        Assert.True(menu.m_ModeSelect.activeSelf);
        Assert.False(menu.m_SectionSelect.activeSelf);
        menu.OnSelectSession();
        TestGame.Frames(0.1f);
        Assert.Equal(2, menu.m_sessionList.childCount);

        // The second item starts chapter index 1 at its first story, 20001, and saves that as the
        // progress.
        Click(menu.m_sessionList.GetChild(1).GetComponent<SessionSelectItem>().OnClick);
        AssertPlays(20001, 1, 0);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void MakerStoryPlaysInTestModeAndReturnsToTheModeChoice()
    {
        StartPanel menu = Menu(() => Save(1, 0));
        menu.OnClickStart();
        // The maker's story loads in test mode after one frame.
        menu.OnMakerClicked();
        TestGame.Frames(1 / 30f);
        Assert.Equal(SceneManager.SceneName.GameScene, SceneManager.s_currentScene);
        Assert.True(GameConfig.s_bTestGame);
        Assert.Equal("The maker's story", GameConfig.s_testData.m_desc);

        TestGame.Frames(2 / 30f);     // the story starts (with a pause); its end goes back
        // Ending the review goes back to the mode choice, and the test-mode story leaves the saved
        // (1, 0) untouched.
        TestGame.Find<StoryActionShowPanel>().StopReview(true);
        TestGame.Frames(2 / 30f);
        menu = PanelManager.Instance.GetPanel<StartPanel>(StartPanel.panelName);
        Assert.Equal(SceneManager.SceneName.StartScene, SceneManager.s_currentScene);
        Assert.True(menu.m_ModeSelect.activeSelf);
        Assert.False(menu.m_ClickStart.activeSelf);
        Assert.Equal((1, 0), (Saved.sessionIndex, Saved.storyIndex));
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void LanguageButtonStepsTheLanguageAndSavesIt()
    {
        // an empty content pack for the next language, so that it can be chosen
        StartPanel menu = Menu(() =>
        {
            Directory.CreateDirectory(Path.Combine(TestGame.DataPath, "CxLanguage", "Resources", "langs"));
            File.WriteAllBytes(Path.Combine(TestGame.DataPath, "CxLanguage", "Resources", "langs", "zh_tw.bytes"), new byte[12]);
        });
        // One click steps to the next language, shows its name, saves its type in the progress and
        // switches the UI texts.
        menu.OnLangClicked();
        Assert.Equal("繁体中文", menu.m_langText.text);
        Assert.Equal((int)CxLanguage.CxConfig.ELangs.zh_tw, Saved.languageType);
        Assert.Equal("重新開始會清除進度，確定嗎？", CxLanguage.CxLanguage.Instance.GetUIText("renew_notice"));
        // The language singleton is cleared again so later tests do not start in this language.
        TestGame.SetStatic(typeof(CxLanguage.CxLanguage), "_instance", null);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void StoriesGoOnPastAMissingFileAndAnEmptyChapterToTheEnd()
    {
        StartPanel menu = Menu(() =>
        {
            // The first story's file is deleted, and every row of data.csv starting with "20001"
            // is dropped, leaving chapter index 1 without stories.
            File.Delete(Path.Combine(Game, "data", "10001.bytes"));
            string table = Path.Combine(Game, "table", "data.csv");
            File.WriteAllLines(table, Array.FindAll(File.ReadAllLines(table), l => !l.StartsWith("20001")));
        });
        Click(menu.OnNewGame);
        // A story whose file cannot be loaded is logged and skipped, so New game plays 10002 as
        // (0, 1).
        Assert.Contains("加载剧情数据失败: id = 10001", TestGame.Log);
        AssertPlays(10002, 0, 1);

        GameManager.Instance.StoryFinished();
        // A chapter with no stories is logged and skipped, which moves play on to chapter index 2.
        Assert.Contains("story count is 0,session = 2", TestGame.Log);
        Assert.Equal((30001, 2, 0), (GameManager.Instance.m_currentStoryData.id, Saved.sessionIndex, Saved.storyIndex));

        GameManager.Instance.StoryFinished();     // the last one
        TestGame.Frames(2 / 30f);
        Assert.Equal(SceneManager.SceneName.StartScene, SceneManager.s_currentScene);
        // Finishing the last story marks the game finished, resets the indices to (0, 0) and hides
        // Continue.
        Assert.True(Saved.finished);
        Assert.Equal((0, 0), (Saved.sessionIndex, Saved.storyIndex));
        menu = PanelManager.Instance.GetPanel<StartPanel>(StartPanel.panelName);
        Assert.False(menu.btn_continue.gameObject.activeSelf);
        menu.OnSelectSession();
        // Once the game is finished, all three chapters are listed.
        Assert.Equal(3, menu.m_sessionList.childCount);
    }

    [Fact]
    public void DebugPanelListsTheTablesAndStartsTheChosenStory()
    {
        Menu();
        var debug = PanelManager.Instance.GetPanel<DebugPanel>(DebugPanel.panelName);
        // The chapter choice is filled from the tables, and the story choice holds the selected
        // chapter's stories with their ids.
        Assert.Equal(new[] { "Chapter 1", "Chapter 2", "Chapter 3" }, debug.m_section.options.ConvertAll(o => o.text));
        Assert.Equal(new[] { "剧情 1  (10001)", "剧情 2  (10002)" }, debug.m_story.options.ConvertAll(o => o.text));
        TestGame.Frames(0.1f);
        // After 0.1 s the counter shows 30.00, matching the test's 1/30 s frames.
        Assert.Equal("FPS = 30.00", debug.btn_debug.GetComponent<FpsDisplay>().m_text.text);

        // Index 2 selects the third chapter, whose one story, 30001, plays in normal mode and is
        // saved as (2, 0).
        debug.m_section.value = 2;
        debug.OnSectionSelect();
        Assert.Equal(new[] { "剧情 1  (30001)" }, debug.m_story.options.ConvertAll(o => o.text));
        Click(debug.OnStartStoryBuySection);
        AssertPlays(30001, 2, 0);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void DebugPanelPlaysATypedStoryInTestModeOnlyWhenItHasAFile()
    {
        Menu(() => Save(1, 0));
        var debug = PanelManager.Instance.GetPanel<DebugPanel>(DebugPanel.panelName);
        // An empty id and an id with no story file leave the menu in place.
        foreach (string id in new[] { "", "99999" })
        {
            debug.m_storyID.text = id;
            Click(debug.OnStartStoryClicked);
            Assert.Equal(SceneManager.SceneName.StartScene, SceneManager.s_currentScene);
        }
        debug.m_storyID.text = "20001";
        // A typed id that has a file plays in test mode with its description and leaves the
        // progress at (1, 0).
        debug.OnStartStoryClicked();
        TestGame.Frames(1 / 30f);
        Assert.Equal(SceneManager.SceneName.GameScene, SceneManager.s_currentScene);
        Assert.True(GameConfig.s_bTestGame);
        Assert.Equal("Chapter 2, story 1", GameConfig.s_testData.m_desc);
        Assert.Equal((1, 0), (Saved.sessionIndex, Saved.storyIndex));
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void AnEmptyChapterTableListsNothingAndStartsNothing()
    {
        // A session table with only its header line has no chapters: the list is empty, New game
        // stays in the StartScene and no story data is set.
        StartPanel menu = Menu(() => File.WriteAllText(Path.Combine(Game, "table", "session.csv"), "id,name,desc\n"));
        menu.OnSelectSession();
        Assert.Equal(0, menu.m_sessionList.childCount);
        Click(menu.OnNewGame);
        Assert.Equal(SceneManager.SceneName.StartScene, SceneManager.s_currentScene);
        Assert.Null(GameManager.Instance.m_currentStoryData);
    }
}
