/*
 * Plays small stories through the real game flow and checks what appears on the stage and when.
 * Save writes a story into the temporary data folder and numbers its actions 1, 2, 3 in order, the
 * numbers that jump targets refer to. Play opens a fresh game and calls Start, which saves the
 * story as 90001, starts it in test mode and returns the StoryActionShowPanel after 0.1 s. Items
 * are found by name in the panel's back container, named from the action's uuid as in text_1001.
 * Time moves only through TestGame.Frames, so each check is read at a known time since the story
 * began.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Story playback: GameScene with GamePanel and GameUI, and the story actions that
/// StoryActionShowPanel plays, on stories saved with StoryData.Save into the temporary data folder.
/// </summary>
public class PlaybackTests
{
    static void Save(string id, params SE_BaseAction[] actions)
    {
        Directory.CreateDirectory(Path.Combine(TestGame.DataPath, "Resources/Game/data"));
        var story = new StoryData { m_desc = id };
        story.ActionList.AddRange(actions);
        // Jump targets use these 1-based positions: in a list of seven actions, targetUUID 6 is
        // the sixth.
        for (int i = 0; i < actions.Length; i++) actions[i].actionUUID = i + 1;
        story.Save(id);
    }

    // A 2x3 grey PNG under Resources/Game/image.
    static void Png(string path)
    {
        string file = Path.Combine(TestGame.DataPath, "Resources/Game/image", path + ".png");
        // Subfolders such as ani_walk are made, so a folder of numbered frames can be written.
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAADCAAAAACcgYFdAAAAC0lEQVR4nGNggAIAAAkAAftSuKkAAAAASUVORK5CYII="));
    }

    /// <summary>Plays a story in test mode, as the maker's and the debug panel's buttons do.</summary>
    static StoryActionShowPanel Play(params SE_BaseAction[] actions)
    {
        TestGame.Open();
        return Start(actions);
    }

    /// <summary>
    /// Split from Play so files can be written between TestGame.Open and the start, as the image
    /// and jump-story tests do.
    /// </summary>
    static StoryActionShowPanel Start(params SE_BaseAction[] actions)
    {
        Save("90001", actions);
        SceneManager.s_currentScene = SceneManager.SceneName.StartScene;
        GameManager.Instance.StartTestStory("90001");
        // After 0.1 s the game scene and its panel exist, and the leading actions that do not wait
        // have already run.
        TestGame.Frames(0.1f);
        return TestGame.Find<StoryActionShowPanel>();
    }

    static T Item<T>(StoryActionShowPanel panel, string name) where T : Component
    {
        Transform t = panel.m_backContainer.Find(name);
        // Returns null when no item of that name is on the stage, so a test can check that a step
        // has not run yet.
        return t == null ? null : t.GetComponent<T>();
    }

    static SE_actionShowText Text(int uuid, string text, float x = 0, float y = 0)
    {
        // waitEnd is false, so the story goes straight on to the next action and several texts can
        // appear in the same frame.
        return new SE_actionShowText { uuid = uuid, m_text = text, m_pos = new FVector2(x, y), waitEnd = false };
    }

    static SE_actionDelay Delay(double seconds) { return new SE_actionDelay { delayTime = seconds }; }

    [Fact]
    public void GameSceneShowsItsPanelsPlaysTheTestStoryAndGoesBackToTheStartScene()
    {
        // A text at (10, 20), then a 1 s delay as the last action.
        var panel = Play(Text(1001, "Hello", 10, 20), Delay(1));
        Assert.Equal(SceneManager.SceneName.GameScene, SceneManager.s_currentScene);
        // Each panel sits two levels under its layer object.
        Assert.Equal("layer_gameUI", PanelManager.Instance.GetPanel(GamePanel.panelName).transform.parent.parent.name);
        Assert.Equal("layer_sceneUI", PanelManager.Instance.GetPanel(GameUI.panelName).transform.parent.parent.name);
        Assert.True(panel.isReview);
        var text = Item<as_textItem>(panel, "text_1001");
        Assert.Equal("Hello", text.m_text.text);
        Assert.Equal(new Vector2(10, 20), text.RT.anchoredPosition);

        TestGame.Frames(1);    // the delay ends the story: test mode goes back to the start scene
        Assert.False(panel.isReview);
        // Unity's overloaded == reports the destroyed item as null, so the item went with the
        // story's end.
        Assert.True(text == null);
        Assert.False(GameConfig.s_bTestGame);
        Assert.Equal(SceneManager.SceneName.StartScene, SceneManager.s_currentScene);
        Assert.True(PanelManager.Instance.IsPanelShow(StartPanel.panelName));
        Assert.False(PanelManager.Instance.IsPanelShow(GameUI.panelName));
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void AStoryEndPlaysTheNextStoryThenTheNextChapterAndAfterTheLastOneTheStartScene()
    {
        TestGame.Open();
        // Each story shows its own id and ends after 0.5 s.
        foreach (string id in new[] { "10001", "10002", "20001", "30001" }) Save(id, Text(1001, id), Delay(0.5));
        SceneManager.s_currentScene = SceneManager.SceneName.SplashScene;
        TestGame.Run("StartScene", 0.1f);
        GameManager.Instance.SetSessionByIndex(0);
        GameManager.Instance.SetStoryByIndex(0);
        // Starts from the start scene with the first chapter and its first story selected.
        GameManager.Instance.StartStory();
        TestGame.Frames(0.1f);
        var panel = TestGame.Find<StoryActionShowPanel>();
        Assert.False(PanelManager.Instance.IsPanelShow(StartPanel.panelName));
        Assert.Equal("10001", Item<as_textItem>(panel, "text_1001").m_text.text);

        TestGame.Frames(0.6f);    // the next story of the chapter, in the same panel
        Assert.Equal("10002", Item<as_textItem>(panel, "text_1001").m_text.text);
        // sessionIndex and storyIndex follow the story that is playing.
        Assert.Equal(new[] { 0, 1 }, new[] { PlayerData.Data.sessionIndex, PlayerData.Data.storyIndex });
        TestGame.Frames(0.5f);    // the first story of the next chapter
        Assert.Equal("20001", Item<as_textItem>(panel, "text_1001").m_text.text);
        Assert.Equal(new[] { 1, 0 }, new[] { PlayerData.Data.sessionIndex, PlayerData.Data.storyIndex });
        // The progress is saved as JSON in PlayerPrefs under _player_data.
        Assert.Contains("\"sessionIndex\":1", PlayerPrefs.GetString("_player_data"));
        TestGame.Frames(1);       // after the last story: finished, progress back to the start
        Assert.Equal(SceneManager.SceneName.StartScene, SceneManager.s_currentScene);
        Assert.True(PlayerData.Data.finished);
        // After the last story the player is marked finished, and both indices go back to 0.
        Assert.Equal(new[] { 0, 0 }, new[] { PlayerData.Data.sessionIndex, PlayerData.Data.storyIndex });
        TestGame.AssertNoErrors();
    }

    static SE_actionShowDDText DDText(params string[] texts)
    {
        // Types at 0.1 s a character with the bg sound; the line positions checked below follow
        // from the font size 30.
        var dd = new SE_actionShowDDText { uuid = 1002, m_time = 0.1f, m_voice = "bg", m_fontAl = 4, m_fontSize = 30 };
        dd.m_texts.AddRange(texts);
        return dd;
    }

    static string Lines(as_ddTextItem dd)
    {
        // Joins the text of each ddtext line under the item with |, one line per segment between
        // line breaks.
        return string.Join("|", dd.GetComponentsInChildren<ddtext>().Select(d => d.m_text.text));
    }

    [Fact]
    public void TypewriterTypesWithItsSoundWaitsForATapAfterEachTextAndGoesOn()
    {
        // The second text holds a line break escaped as backslash and n in the data.
        var panel = Play(DDText("ab", "cd\\ne"), Text(1001, "next"));
        var ui = TestGame.Find<GameUI>();
        var dd = Item<as_ddTextItem>(panel, "ddtext_1002");
        // The fast-text toggle shows while the typewriter runs and hides once it is done.
        Assert.True(ui.m_fast.gameObject.activeSelf);
        TestGame.Frames(0.1f);
        Assert.Equal("a", Lines(dd));
        Assert.Contains("plays bg", TestGame.Log);
        TestGame.Frames(0.4f);    // the first text typed: a marker waits for a tap
        // By 0.5 s both characters of the first text are out, and nothing more is typed until a
        // tap, even a second later.
        Assert.Equal("ab", Lines(dd));
        Assert.True(dd.m_flashItem.gameObject.activeSelf);
        TestGame.Frames(1);
        Assert.Equal("ab", Lines(dd));

        // A tap hides the marker and starts the second text, which continues the same lines.
        panel.m_touchPanel.OnPointerClick(null);
        TestGame.Frames(0.1f);
        Assert.False(dd.m_flashItem.gameObject.activeSelf);
        Assert.Equal("abc", Lines(dd));
        TestGame.Frames(0.5f);    // a new line at the line break, both centred in the 300x80 box
        Assert.Equal("abcd|e", Lines(dd));
        var lines = dd.GetComponentsInChildren<ddtext>();
        // At size 30, "abcd" is 120 wide and two lines are 60 high in the 300×80 box: x = (300 −
        // 120) / 2 = 90 and y = −(80 − 60) / 2 = −10; "e" is 30 wide, so x = 135, one line lower
        // at −40.
        Assert.Equal(new Vector2((300 - 120) / 2, -(80 - 60) / 2), lines[0].RT.anchoredPosition);
        Assert.Equal(new Vector2((300 - 30) / 2, -30 - (80 - 60) / 2), lines[1].RT.anchoredPosition);
        Assert.Equal(270, Math.Round(dd.m_flashItem.RT.localEulerAngles.z));
        // The next text has not appeared, because the typewriter still waits for its last tap.
        Assert.Null(Item<as_textItem>(panel, "text_1001"));

        panel.m_touchPanel.OnPointerClick(null);    // the last tap goes on to the next action
        Assert.NotNull(Item<as_textItem>(panel, "text_1001"));
        Assert.False(ui.m_fast.gameObject.activeSelf);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void GameUIAsksBeforeGoingHomeAndSavesTheFastTextSettingThatATapThenUses()
    {
        var panel = Play(DDText("abc", "de"), Text(1001, "next"), Delay(5));
        // GameUI.Show returns the GameUI already on screen instead of a new one.
        GameUI ui = GameUI.Show();
        Assert.Same(TestGame.Find<GameUI>(), ui);
        // Home asks first through SurePanel; Home_Exit closes it, and the story stays.
        ui.OnHomeClicked();
        Assert.True(ui.SurePanel.activeSelf);
        ui.Home_Exit();
        Assert.False(ui.SurePanel.activeSelf);

        // OnFastDDText reads the toggle's value, stores it in the player data and saves it.
        ui.m_fast.isOn = true;
        ui.OnFastDDText();
        Assert.True(PlayerData.Data.fastDDText);
        Assert.Contains("\"fastDDText\":true", PlayerPrefs.GetString("_player_data"));
        TestGame.Frames(0.1f);
        var dd = Item<as_ddTextItem>(panel, "ddtext_1002");
        Assert.Equal("a", Lines(dd));
        panel.m_touchPanel.OnPointerClick(null);    // fast: one tap shows every text
        Assert.Equal("abcde", Lines(dd));
        panel.m_touchPanel.OnPointerClick(null);
        Assert.NotNull(Item<as_textItem>(panel, "text_1001"));

        ui.Home_Home();    // the start scene, and the story does not play on under its menu
        TestGame.Frames(0.1f);
        Assert.Equal(SceneManager.SceneName.StartScene, SceneManager.s_currentScene);
        // The panel was destroyed along with the game scene.
        Assert.True(panel == null);
        Assert.False(PanelManager.Instance.IsPanelShow(GamePanel.panelName));
        TestGame.AssertNoErrors();
    }

    static storyMoveToEffect MoveTo(double time, double x, double y) { return new storyMoveToEffect { time = time, x = x, y = y }; }

    [Fact]
    public void TextShowsAtOnceOrOneCharacterAfterAnotherAndWaitsForItsTypingAndEffects()
    {
        // Four characters at 0.2 s each make 0.8 s of typing; size 40 and red go onto the Text at
        // once.
        var typed = new SE_actionShowText { uuid = 1002, m_text = "abcd", m_onebyone = true, m_time = 0.2f, m_fontSize = 40, m_fontColor = new IColor(1, 0, 0, 1) };
        var moved = new SE_actionShowText { uuid = 1003, m_text = "go" };
        moved.m_effects.Add(MoveTo(1, 100, 50));
        var panel = Play(Text(1001, "a\\nb"), typed, moved, Text(1004, "end"), Delay(1));
        // An escaped line break in a plain text becomes a real newline.
        Assert.Equal("a\nb", Item<as_textItem>(panel, "text_1001").m_text.text);
        var text = Item<as_textItem>(panel, "text_1002");
        Assert.Equal("", text.m_text.text);
        Assert.Equal(40, text.m_text.fontSize);
        Assert.Equal(Color.red, text.m_text.color);
        // At 0.55 s two characters are out, at 0.2 and 0.4 s, and text 1003 waits, because this
        // text's typing holds the story.
        TestGame.Frames(0.45f);
        Assert.Equal("ab", text.m_text.text);
        Assert.Null(Item<as_textItem>(panel, "text_1003"));

        TestGame.Frames(0.4f);    // typed in 0.8 s, then the next text moves for 1 s
        Assert.Equal("abcd", text.m_text.text);
        var go = Item<as_textItem>(panel, "text_1003");
        TestGame.Frames(0.5f);
        // Half of the 1 s move: x is about 50, give or take the frame in which the move began.
        Assert.InRange(go.RT.anchoredPosition.x, 40, 60);
        // Text 1004 waits, because the move effect holds its text.
        Assert.Null(Item<as_textItem>(panel, "text_1004"));
        TestGame.Frames(0.6f);
        Assert.Equal(new Vector2(100, 50), go.RT.anchoredPosition);
        Assert.NotNull(Item<as_textItem>(panel, "text_1004"));
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void ImageShowsItsTextureOrItsFramesWithItsChildObjectsAndEffects()
    {
        // A 400×300 image with a caption and three children: an image, a text, and a box that
        // holds a text.
        var image = new SE_actionShowImage { uuid = 1001, m_path = "bg1", m_text = "caption", m_size = new FVector2(400, 300) };
        image.m_childObjects.Add(new image_child_data { uuid = 1101, path = "bg1", pos = new FVector2(10, -20) });
        image.m_childObjects.Add(new text_child_data { uuid = 1102, m_text = "child" });
        var box = new com_child_data { uuid = 1103, size = new FVector2(200, 100) };
        // The inner text reaches 150 + 50 = 200 below the box top, and that sets the height of the
        // box content.
        box.datas.Add(new text_child_data { uuid = 1104, m_text = "inner", pos = new FVector2(0, -150), size = new FVector2(100, 50) });
        image.m_childObjects.Add(box);
        // ani_walk has no PNG of its own but a folder of frames 1 to 3, so it plays as frames;
        // waitEnd holds the story through its 1 s fade.
        var frames = new SE_actionShowImage { uuid = 1002, m_path = "ani_walk", waitEnd = true };
        frames.m_effects.Add(new storyFadeToEffect { time = 1, a = 0.2 });
        TestGame.Open();
        Png("bg1");
        for (int i = 1; i <= 3; i++) Png("ani_walk/" + i);
        // image_1003 names a picture that does not exist.
        var panel = Start(image, frames, new SE_actionShowImage { uuid = 1003, m_path = "none" }, Delay(1));
        var shown = Item<as_imageItem>(panel, "image_1001");
        Assert.Equal("bg1", shown.GetComponentInChildren<RawImage>().texture.name);
        Assert.Equal("caption", shown.m_text.text);
        Assert.Equal(new Vector2(400, 300), shown.RT.sizeDelta);
        var child = shown.RT.Find("child_1101").GetComponent<as_imageItem>();
        Assert.Equal("bg1", child.GetComponentInChildren<RawImage>().texture.name);
        Assert.Equal(new Vector2(10, -20), child.RT.anchoredPosition);
        Assert.Equal("child", shown.RT.Find("child_1102").GetComponent<as_textItem>().m_text.text);
        var com = shown.RT.Find("child_1103").GetComponent<as_comItem>();
        Assert.Equal("inner", com.m_content.Find("child_1104").GetComponent<as_textItem>().m_text.text);
        Assert.Equal(new Vector2(200, 220), com.m_content.sizeDelta);    // down to the lowest child and 20 more

        var walk = Item<as_imageItem>(panel, "image_1002");
        RawImage frame = walk.GetComponentInChildren<RawImage>();
        Assert.Equal("1", frame.texture.name);
        TestGame.Frames(0.4f);    // a frame each third of a second, while the image fades for 1 s
        Assert.Equal("2", frame.texture.name);
        // About 0.4 to 0.5 s into a fade from 1 to 0.2, the alpha 1 − 0.8 × t lies between 0.6 and
        // 0.8.
        Assert.InRange(frame.crossFadeAlpha, 0.6f, 0.8f);
        Assert.Null(Item<as_imageItem>(panel, "image_1003"));
        TestGame.Frames(0.7f);
        // More than three thirds of a second have passed in each full second, so the cycle of
        // three frames has wrapped back to frame 1.
        Assert.Equal("1", frame.texture.name);
        Assert.Equal(0.2f, frame.crossFadeAlpha, 2);
        var missing = Item<as_imageItem>(panel, "image_1003").GetComponentInChildren<RawImage>();
        Assert.Null(missing.texture);
        // The missing picture leaves the RawImage with no texture and fully transparent.
        Assert.Equal(0, missing.color.a);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void VoicePlaysForItsLoopsOrAsBackgroundAndStopVoiceStopsAll()
    {
        // A 2 s clip played twice and waited for, a text, the clip as background, the clip again
        // without waiting, then stop_voice after 0.5 s.
        var panel = Play(new SE_actionVoicePlay { voice = "bg", loop = 2 }, Text(1001, "after"),
            new SE_actionVoicePlay { voice = "bg", m_bg = true }, new SE_actionVoicePlay { voice = "bg", loop = 0, waitEnd = false },
            Delay(0.5), new SE_actionVoiceStop(), Delay(1));
        Assert.Contains("SoundManager: plays bg", TestGame.Log);
        // Playing a set number of loops logs no looped play.
        Assert.DoesNotContain("in a loop", TestGame.Log);
        TestGame.Frames(3.8f);    // the 2 s clip twice
        Assert.Null(Item<as_textItem>(panel, "text_1001"));
        TestGame.Frames(0.3f);
        // The text comes just after the second play ends, at about 4 s.
        Assert.NotNull(Item<as_textItem>(panel, "text_1001"));
        Assert.True(SoundManager.Instance.IsBgSoundPlaying());
        var sources = SoundManager.Instance.GetComponents<AudioSource>();
        // Two sources play at once: the background and the play that is not waited for.
        Assert.Equal(2, sources.Count(a => a.isPlaying));
        TestGame.Frames(0.5f);    // stop_voice
        Assert.False(SoundManager.Instance.IsBgSoundPlaying());
        // The stop ends the background as well.
        Assert.DoesNotContain(sources, a => a.isPlaying);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void ObjectAniRunsEffectsOnAShownItemAndObjectDelRemovesAllListedOrAllButListed()
    {
        // waitEnd holds the story until the move on item 1001 ends.
        var ani = new SE_actionObjectAni { uuid = 1001, waitEnd = true };
        ani.effects.Add(MoveTo(0.5, 30, 40));
        // remove_others removes every item not listed, remove_select removes the listed ones, and
        // remove_all clears the stage.
        var keep = new SE_actionRemoveObject { m_removeType = SE_Config.RemoveType.remove_others };
        keep.m_targets.AddRange(new[] { 1001, 1002 });
        var listed = new SE_actionRemoveObject { m_removeType = SE_Config.RemoveType.remove_select };
        listed.m_targets.Add(1001);
        var panel = Play(Text(1001, "a"), Text(1002, "b"), Text(1003, "c"), ani, Delay(0.1), keep, Delay(0.1), listed, Delay(0.1),
            new SE_actionRemoveObject { m_removeType = SE_Config.RemoveType.remove_all }, Delay(1));
        var a = Item<as_textItem>(panel, "text_1001");
        TestGame.Frames(0.5f);
        // Text 1001 moved to (30, 40) over 0.5 s, and the removals start only after that.
        Assert.Equal(new Vector2(30, 40), a.RT.anchoredPosition);
        Assert.NotNull(Item<as_textItem>(panel, "text_1003"));
        TestGame.Frames(0.1f);    // all but the listed ones
        Assert.Equal(new[] { "text_1001", "text_1002" }, Names(panel));
        TestGame.Frames(0.1f);    // the listed one
        Assert.Equal(new[] { "text_1002" }, Names(panel));
        TestGame.Frames(0.1f);    // all
        Assert.Empty(Names(panel));
        TestGame.AssertNoErrors();
    }

    static string[] Names(StoryActionShowPanel panel)
    {
        // Names come in sibling order, the order in which the items were added.
        return panel.m_backContainer.Cast<Transform>().Select(t => t.name).ToArray();
    }

    [Fact]
    public void CombinedActionsRunInOrderAheadOfTheListAndJumpActionGoesToItsTarget()
    {
        // The combined action runs its own list in order, text 1002, a 0.5 s delay and text 1003,
        // before the jump that follows it.
        var combin = new SE_actionCombin();
        combin.AddAction(Text(1002, "in"));
        combin.AddAction(Delay(0.5));
        combin.AddAction(Text(1003, "in too"));
        // targetUUID 6 is the sixth saved action, Text(1006), so 1004 and 1005 are skipped.
        var jump = new SE_actionJump { targetUUID = 6 };
        var panel = Play(Text(1001, "first"), combin, jump, Text(1004, "skipped"), Text(1005, "skipped too"), Text(1006, "target"), Delay(1));
        // At 0.1 s the combined action is still in its delay.
        Assert.Equal(new[] { "text_1001", "text_1002" }, Names(panel));
        TestGame.Frames(0.5f);
        Assert.Equal(new[] { "text_1001", "text_1002", "text_1003", "text_1006" }, Names(panel));
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void JumpStoryPlaysTheOtherStoryAndWithReturnComesBackAfterTheJump()
    {
        TestGame.Open();
        Save("90002", Text(1002, "other"), Delay(0.5));
        Save("90003", Text(1003, "third"), Delay(0.5));
        // finishReturn brings the story back to the action after the jump, Text(1004); the second
        // jump has no return, so Text(1005) is never reached.
        var panel = Start(Text(1001, "first"), new SE_actionJumpStory { targetUUID = 90002, finishReturn = true }, Text(1004, "back"),
            Delay(0.5), new SE_actionJumpStory { targetUUID = 90003 }, Text(1005, "never"));
        // The jump replaces the stage with the other story's items.
        Assert.Equal(new[] { "text_1002" }, Names(panel));
        TestGame.Frames(0.6f);    // back to the step after the jump
        Assert.Equal(new[] { "text_1004" }, Names(panel));
        // Coming back keeps test mode on.
        Assert.True(GameConfig.s_bTestGame);
        TestGame.Frames(0.6f);
        Assert.Equal(new[] { "text_1003" }, Names(panel));
        TestGame.Frames(0.6f);    // no return: the test story ends with the other one
        Assert.Equal(SceneManager.SceneName.StartScene, SceneManager.s_currentScene);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void ShakeMovesTheStageForItsTimeAndFadesCoverItWithBlack()
    {
        // A 0.2 s shake of 8 by 5, a text, a 1 s fade-in, a 0.3 s wait and a 0.5 s fade-out.
        var panel = Play(new SE_actionShakeScreen { m_shakeTime = 0.2f, m_shakeX = 8, m_shakeY = 5 }, Text(1001, "after shake"),
            new SE_actionFadeInOut { m_fadeType = SE_Config.EFadeType.fadeIn, m_fadeTime = 1 }, Delay(0.3),
            new SE_actionFadeInOut { m_fadeType = SE_Config.EFadeType.fadeOut, m_fadeTime = 0.5f }, Delay(1));
        TestGame.Frames(0.1f);
        Vector2 at = panel.m_rootContainer.anchoredPosition;
        // During the shake the root container is pushed by the full 8 and 5, in either direction.
        Assert.Equal(8, Mathf.Abs(at.x), 1);
        Assert.Equal(5, Mathf.Abs(at.y), 1);
        Assert.Null(Item<as_textItem>(panel, "text_1001"));
        TestGame.Frames(0.3f);    // jolts of 0.05 s for 0.2 s
        Assert.NotNull(Item<as_textItem>(panel, "text_1001"));
        // After the shake the root is back at zero.
        Assert.Equal(Vector2.zero, panel.m_rootContainer.anchoredPosition);
        Image black = panel.m_FadeImage.GetComponent<Image>();
        Assert.True(black.gameObject.activeSelf);
        Assert.InRange(black.crossFadeAlpha, 0.6f, 0.95f);    // fading in from black over 1 s
        TestGame.Frames(0.9f);    // faded in: the cover hides
        Assert.False(black.gameObject.activeSelf);
        TestGame.Frames(0.5f);    // fading out to black over 0.5 s
        Assert.InRange(black.crossFadeAlpha, 0.2f, 0.8f);
        TestGame.Frames(0.4f);
        // The fade-out ends on full black and leaves the cover shown.
        Assert.Equal(1, black.crossFadeAlpha, 2);
        Assert.True(black.gameObject.activeSelf);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void TitleIsCreatedTypedChangedAndHidden()
    {
        var title = new SE_actionTitle();
        title.m_title.m_text = "Title";
        title.m_speeker.m_text = "Ann";
        title.m_headIcon.path = "head";
        // The title has a text, a speaker and a head icon path, and is followed by a title change
        // and a hide, each after 0.5 s.
        var panel = Play(title, Delay(0.5), new SE_actionChangeTitle { m_text = "New" }, Delay(0.5), new SE_actionHideTitle(), Delay(1));
        as_titleItem item = panel.m_titleItem;
        Assert.True(item.gameObject.activeSelf);
        Assert.Equal("Ann", item.m_speeker.m_text.text);
        Assert.Equal(new Vector2(-414, 840), item.m_head.RT.anchoredPosition);
        Assert.False(item.m_inerImage.gameObject.activeSelf);
        TestGame.Frames(0.12f);    // 0.05 s a character
        Assert.Equal("Ti", item.m_title.m_text.text);
        TestGame.Frames(0.5f);
        Assert.Equal("New", item.m_title.m_text.text);
        TestGame.Frames(0.5f);
        // The hide deactivates the title item; the panel keeps it.
        Assert.False(item.gameObject.activeSelf);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void LoadPrefabStartsTheCamFuncGameWithItsParametersAndGoesOnWhenItIsWon()
    {
        // The parameters are read as a count, then a target and a speed for each clock, then
        // m_timeDis: two clocks, (150, 1) and (300, 1.5), then 10.
        var panel = Play(new SE_actionLoadPrefab { m_pfbName = "CamFunc.prefab", m_params = "2|150|1|300|1.5|10" }, Text(1001, "won"), Delay(1));
        var game = panel.m_backContainer.GetComponentInChildren<CamFunc>();
        // The parameters are kept on GameManager, where the prefab takes them when it is made, as
        // the culture check below shows.
        Assert.Equal("2|150|1|300|1.5|10", GameManager.Instance.GamePfbPrames);
        Assert.Equal(new[] { 150, 300 }, game.m_times);
        Assert.Equal(new[] { 1f, 1.5f }, game.m_timeScale);
        Assert.Equal(10, game.m_timeDis);
        // The story's touch panel is off while the game runs.
        Assert.False(panel.m_touchPanel.gameObject.activeSelf);
        Assert.True(game.m_startPanel.activeSelf);

        game.StartGame();
        var items = game.m_itemsContainer.GetComponentsInChildren<CamFuncItem>();
        // The target 150 is shown as 01:50.
        Assert.Equal("01:50", items[0].txt_target.text);
        TestGame.Frames(1.5f);    // the first clock reaches 1.50 in 1.5 s, the second, 1.5 times as fast, 3.00 in 2 s
        items[0].OnClicked();
        TestGame.Frames(0.5f);
        items[1].OnClicked();
        // Stopping each clock at its target wins the game.
        Assert.True(game.m_winPanel.activeSelf);
        Assert.Null(Item<as_textItem>(panel, "text_1001"));
        GameObject prefab = game.gameObject;
        // OnWinOk lets the story go on at once, while the prefab stays on the stage until the
        // story ends.
        game.OnWinOk();
        Assert.NotNull(Item<as_textItem>(panel, "text_1001"));
        TestGame.Frames(0.5f);
        Assert.False(prefab == null);
        TestGame.Frames(0.6f);    // the story's end takes the prefab away
        Assert.True(prefab == null);

        var inspector = GameHost.BuildPrefab("CamFunc", new[] { typeof(CamFunc) }).GetComponent<CamFunc>();
        inspector.m_times.AddRange(new[] { 100, 100 });    // what an inspector may hold
        inspector.m_timeScale.AddRange(new[] { 2f, 2f });
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");    // a decimal comma
        try
        {
            // The parameters are parsed without regard to culture, so 1.5 still reads as 1.5 under
            // a decimal comma, and they replace the inspector's 2, 2.
            Assert.Equal(new[] { 1f, 1.5f }, UnityEngine.Object.Instantiate(inspector).m_timeScale);
            GameManager.Instance.GamePfbPrames = "2|150|1";    // not the format: the inspector's values stay
            Assert.Equal(new[] { 100, 100 }, UnityEngine.Object.Instantiate(inspector).m_times);
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void AGameAfterAFailedLoadPrefabEndsAloneAndTheNextGameWaitsForItsOwnWin()
    {
        // A one-clock game: count 1, target 150, speed 1, then 10.
        var camFunc = new SE_actionLoadPrefab { m_pfbName = "CamFunc.prefab", m_params = "1|150|1|10" };
        // The failed load is followed by the same game twice.
        var panel = Play(new SE_actionLoadPrefab { m_pfbName = "none.prefab" }, camFunc, camFunc, Text(1001, "after"), Delay(1));
        // Winning the first game starts the second, which waits for its own win, so the text after
        // it stays hidden.
        panel.m_backContainer.GetComponentInChildren<CamFunc>().OnWinOk();
        TestGame.Frames(0.1f);
        Assert.NotNull(panel.m_backContainer.GetComponentInChildren<CamFunc>());
        Assert.Null(Item<as_textItem>(panel, "text_1001"));
    }

    [Fact]
    public void StepsWhoseTargetIsMissingAreSkippedAndTheStoryGoesOn()
    {
        // Each early step points at something missing: item 1999, action 99, story 90999 and a
        // prefab; Text(1001) has an empty string.
        var panel = Play(new SE_actionObjectAni { uuid = 1999, waitEnd = true }, new SE_actionJump { targetUUID = 99 }, Text(1001, ""),
            new SE_actionJumpStory { targetUUID = 90999, finishReturn = true }, new SE_actionLoadPrefab { m_pfbName = "none.prefab" },
            Text(1002, "reached"), Delay(1));
        // Only text_1002 is on the stage: the story went past every missing target and reached it,
        // and the empty text left no item.
        Assert.Equal(new[] { "text_1002" }, Names(panel));
        // The missing story and the missing prefab are each logged as an error.
        Assert.Contains("Error: ====>SE_actionJumpStory failed,story load failed:90999", TestGame.Log);
        Assert.Contains("Error: load prefab failed:none.prefab", TestGame.Log);
    }
}
