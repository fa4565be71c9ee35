/*
 * Drives the story editor through a running game scene. Each test opens the StoryEditor scene with
 * the data folder cut down to the sample story, then works the panels the way a user would: it
 * sets their input fields and calls the handlers their buttons call, stepping frames with
 * TestGame.Frames so that rebuilt lists and stage objects appear before it checks them. Add,
 * Select and Shown all work on one action list panel. Add picks a type and returns the list's
 * current action, Select clicks that action's row, and Shown checks the property panel bound to
 * it. Each test ends with TestGame.AssertNoErrors.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using T = SE_Config.ActionType;

/// <summary>
/// The story editor (`host -- StoryEditor`): the story browser, the action list, the property panel
/// of each action type, preview and save, driven through the handlers its buttons call.
/// </summary>
public class EditorTests
{
    // The sample story shipped in src/Resources/Game/data.
    const string Sample = "90001";
    /// <summary>
    /// The description stored in the sample file. Tests compare the loaded story, the find result
    /// and the JSON export against it.
    /// </summary>
    const string SampleDesc = "A sample story: a line of text, then a pause";

    /// <summary>
    /// Gives the story's file on disk, for example "50001" becomes
    /// DataPath/Resources/Game/data/50001.bytes. Tests use it to check that a rename or delete
    /// really removed the old file.
    /// </summary>
    static string DataFile(string id) { return Path.Combine(TestGame.DataPath, "Resources", "Game", "data", id + ".bytes"); }

    static StorySelectPanel OpenEditor()
    {
        TestGame.Open();
        // Deletes every .bytes file except the sample before the scene starts. The browser then
        // lists only the sample, which is the starting state the first test asserts, and stories
        // left by earlier tests can't clash with the names used here.
        foreach (string f in System.IO.Directory.GetFiles(System.IO.Path.Combine(TestGame.DataPath, "Resources/Game/data"), "*.bytes"))
            if (System.IO.Path.GetFileNameWithoutExtension(f) != Sample) System.IO.File.Delete(f);    // the sample story alone
        // Runs the scene for a tenth of a second of frames so the browser panel exists before it
        // is looked up.
        TestGame.Run("StoryEditor", 0.1f);
        return TestGame.Find<StorySelectPanel>();
    }

    /// <summary>
    /// The confirm or refuse dialog, reached through the editor singleton rather than a scene
    /// search.
    /// </summary>
    static StoryMessagePanel Message { get { return StoryEditor.Instance._messagePanel; } }
    /// <summary>
    /// Reads the dialog's note text from its child named m_note; Find returns null and the call
    /// fails if that child is renamed.
    /// </summary>
    static string MessageText { get { return Message.transform.Find("m_note").GetComponent<Text>().text; } }

    static string[] Stories(StorySelectPanel select)
    {
        // Sorts the names so a comparison doesn't depend on the order in which the browser builds
        // its rows.
        return select.m_list.GetComponentsInChildren<StoryItem>().Select(i => i.m_name.text).OrderBy(n => n).ToArray();
    }

    /// <summary>A new story made in the browser and opened in the editor.</summary>
    static StoryEditorPanel EditNewStory(string id = "50001")
    {
        // Add is followed by Edit with no frames between, so the new story must already be the
        // browser's selection when OnAddClicked returns.
        StorySelectPanel select = OpenEditor();
        select.m_nameInput.text = id;
        select.m_descInput.text = "story " + id;
        select.OnAddClicked();
        select.OnEditClicked();
        TestGame.Frames(0.1f);
        return TestGame.Find<StoryEditorPanel>();
    }

    static SE_BaseAction Add(SE_ActionListPanel list, T type, string desc)
    {
        // The dropdown index is set to the ActionType's integer value, so the dropdown options
        // must follow the enum's order.
        list.m_drop.value = (int)type;
        list.m_descInput.text = desc;
        list.OnAddClicked();
        TestGame.Frames(0.05f);
        // Returns CurrentActionData, which the tests treat as the new action because the list
        // selects what it adds.
        return list.CurrentActionData;
    }

    static string[] Rows(SE_ActionListPanel list)
    {
        // Keeps the rows in display order, unlike Stories, because the move and insert checks
        // depend on that order.
        return list.m_list.GetComponentsInChildren<SE_ActionListItem>().Select(i => i.m_data.desc).ToArray();
    }

    static void Select(SE_ActionListPanel list, SE_BaseAction action)
    {
        // First throws if no row shown holds this action, so the action must be in the list
        // currently open and not in a nested one.
        list.m_list.GetComponentsInChildren<SE_ActionListItem>().First(i => i.m_data == action).OnClicked();
        TestGame.Frames(0.05f);
    }

    /// <summary>The panel shown for the selected action, filled from it.</summary>
    static P Shown<P>(SE_ActionListPanel list, SE_BaseAction action) where P : Pro_BaseAction
    {
        // Selecting the row is what swaps in and fills the property panel for the action's type.
        Select(list, action);
        P panel = TestGame.Find<P>();
        Assert.True(panel.gameObject.activeInHierarchy);
        // Checks that the panel is bound to this exact instance, not just to an equal one.
        Assert.Same(action, panel.m_baseData);
        return panel;
    }

    static StoryActionShowPanel Stage { get { return StoryEditorPanel.s_storyShowPanel; } }
    static Transform OnStage(string name)
    {
        // Searches the back, top and selection containers in that order and returns the first
        // child with that name. Stage objects are named by kind and uuid, for example "text_" plus
        // the action's uuid.
        foreach (Transform container in new[] { Stage.m_backContainer, Stage.m_topContainer, Stage.m_SelectionContent })
            if (container.Find(name) != null) return container.Find(name);
        return null;
    }

    [Fact]
    public void EditorOpensOnTheStoryListWhoseBrowserMakesRenamesFindsAndDeletesStories()
    {
        StorySelectPanel select = OpenEditor();
        Assert.True(select.gameObject.activeInHierarchy);
        Assert.False(TestGame.Find<StoryEditorPanel>().gameObject.activeSelf);
        // After OpenEditor the sample is the only story left.
        Assert.Equal(new[] { Sample }, Stories(select));

        select.m_nameInput.text = "50001";
        select.m_descInput.text = "first";
        select.OnAddClicked();
        TestGame.Frames(0.05f);
        // loadStory reads the file back, so adding a story writes it to disk at once.
        Assert.Equal("first", StoryData.loadStory("50001").m_desc);
        Assert.Equal(new[] { "50001", Sample }, Stories(select));
        Assert.True(select.btn_edit.activeSelf);
        // The inputs still hold "50001", so this adds the same name a second time.
        select.OnAddClicked();                    // the same name again is refused
        Assert.Contains("已经存在", MessageText);
        Message.OnSureClicked();

        select.m_nameInput.text = "50002";        // save under a new name and description
        select.m_descInput.text = "renamed";
        // Saving under a new name moves the story rather than copying it: the old file must be
        // gone.
        select.OnSaveClicked();
        TestGame.Frames(0.05f);
        Assert.False(File.Exists(DataFile("50001")));
        Assert.Equal("renamed", StoryData.loadStory("50002").m_desc);
        Assert.Equal(new[] { "50002", Sample }, Stories(select));
        // 50002 is still selected, so this tries to rename it onto the sample.
        select.m_nameInput.text = Sample;         // renaming onto another story is refused: both kept
        select.OnSaveClicked();
        Assert.Contains("已经存在", MessageText);
        Message.OnSureClicked();
        Assert.Equal(SampleDesc, StoryData.loadStory(Sample).m_desc);
        Assert.Equal("renamed", StoryData.loadStory("50002").m_desc);

        select.m_nameInput.text = Sample;         // find
        // Looks the story up by the name typed in and fills the description input from it.
        select.OnSelectClicked();
        Assert.Equal(SampleDesc, select.m_descInput.text);

        StoryItem item = select.m_list.GetComponentsInChildren<StoryItem>().First(i => i.m_name.text == "50002");
        // Deleting only opens a confirmation; the file stays until the dialog is confirmed.
        item.OnDelete();
        Assert.True(Message.gameObject.activeSelf);
        Message.OnCancelClicked();                // answered no: kept
        Assert.True(File.Exists(DataFile("50002")));
        item.OnDelete();
        Message.OnSureClicked();
        TestGame.Frames(0.05f);
        Assert.False(File.Exists(DataFile("50002")));
        Assert.Equal(new[] { Sample }, Stories(select));
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void BrowserOpensAStoryInTheEditorComesBackAndExportsEveryStoryToJson()
    {
        StorySelectPanel select = OpenEditor();
        select.m_nameInput.text = Sample;
        select.OnSelectClicked();
        // Edit opens the story found just before, loaded from its file.
        select.OnEditClicked();
        TestGame.Frames(0.05f);
        StoryEditorPanel editor = TestGame.Find<StoryEditorPanel>();
        Assert.True(editor.gameObject.activeSelf);
        Assert.False(select.gameObject.activeSelf);
        // The editor's ID label is "ID:" followed by the story name.
        Assert.Equal("ID:" + Sample, editor.m_storyID.text);
        // The sample holds two actions, described "greeting" and "pause".
        Assert.Equal(new[] { "greeting", "pause" }, Rows(editor.m_ActionListPanel));

        editor.OnReturn();
        // Leaving the editor asks for confirmation; confirming hides the editor and shows the
        // browser again.
        Message.OnSureClicked();
        Assert.False(editor.gameObject.activeSelf);
        Assert.True(select.gameObject.activeSelf);

        // The export folder is made before the export runs, so the test doesn't depend on whether
        // bytesToJson creates it.
        Directory.CreateDirectory(Path.Combine(TestGame.DataPath, "jsondata"));   // the project's export folder
        select.m_nameInput.text = "50001";
        select.m_descInput.text = "second";
        select.OnAddClicked();
        // The files are read only after 0.2 seconds of frames have run.
        select.bytesToJson();
        TestGame.Frames(0.2f);
        JObject sample = JObject.Parse(File.ReadAllText(Path.Combine(TestGame.DataPath, "jsondata", Sample + ".json")));
        Assert.Equal(SampleDesc, (string)sample["m_desc"]);
        // In the export each story has m_desc and an ActionList array, with each action's fields
        // under their own names.
        Assert.Equal("Hello", (string)sample["ActionList"][0]["m_text"]);
        Assert.Equal(1.0, (double)sample["ActionList"][1]["delayTime"]);
        Assert.Equal("second", (string)JObject.Parse(File.ReadAllText(Path.Combine(TestGame.DataPath, "jsondata", "50001.json")))["m_desc"]);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void ActionListAddsInsertsMovesRenamesDeletesAndGoesIntoNestedLists()
    {
        // A fresh story with an empty list, named 50001 by default.
        SE_ActionListPanel list = EditNewStory().m_ActionListPanel;
        SE_BaseAction delay = Add(list, T.play_delay, "wait");
        Assert.True(TestGame.Find<Pro_DelayAction>().gameObject.activeInHierarchy);   // selected: its panel shows
        list.m_descInput.text = "";
        list.m_drop.value = (int)T.show_text;
        // The description input is empty, so nothing is added and only the refusal message
        // appears.
        list.OnAddClicked();                      // no description: refused
        Assert.Equal("请输入动作描述", MessageText);
        Assert.Equal(new[] { "wait" }, Rows(list));
        SE_BaseAction text = Add(list, T.show_text, "hello");
        list.m_drop.value = (int)T.play_voice;
        list.m_descInput.text = "voice";
        // "hello" is selected, so the voice action goes between "wait" and "hello".
        list.OnInsertClicked();                   // before the selected one
        TestGame.Frames(0.05f);
        Assert.Equal(new[] { "wait", "voice", "hello" }, Rows(list));
        // Moving up swaps the action with the one before it: wait, voice, hello becomes wait,
        // hello, voice.
        list.OnItemUp(text);
        TestGame.Frames(0.05f);
        Assert.Equal(new[] { "wait", "hello", "voice" }, Rows(list));
        // The current action is still "voice", now last. Moving it down wraps it to index 0:
        // voice, wait, hello.
        list.OnItemDown(list.CurrentActionData); // the last one goes round to the top
        TestGame.Frames(0.05f);
        Assert.Equal(new[] { "voice", "wait", "hello" }, Rows(list));

        Select(list, delay);
        list.m_descInput.text = "pause";
        list.OnSaveClicked();
        Assert.Equal("pause", delay.desc);
        // After the moves the delay is row 1. Its label shows the new description behind a fixed
        // prefix, so the row label is refreshed on save.
        Assert.Contains("描述:pause", list.m_list.GetComponentsInChildren<SE_ActionListItem>()[1].m_name.text);
        // Delete acts on the selected action (the delay) and asks for confirmation first.
        list.OnDelClicked();
        Message.OnCancelClicked();                // answered no: kept
        Assert.Equal(3, Rows(list).Length);
        list.OnDelClicked();
        Message.OnSureClicked();
        TestGame.Frames(0.05f);
        Assert.Equal(new[] { "voice", "hello" }, Rows(list));

        var group = (SE_actionCombin)Add(list, T.combin_actions, "group");
        // Opening the group makes the list show the group's own actions: it starts empty and the
        // return button appears.
        TestGame.Find<Pro_CombinAction>().OnEditorAction();
        TestGame.Frames(0.05f);
        Assert.Empty(Rows(list));
        Assert.True(list.btn_return.activeSelf);
        // While the nested list is open, Add puts the action into group.pActions and not into the
        // story's list.
        Add(list, T.play_delay, "inner");
        Assert.Equal("inner", group.pActions.Single().desc);
        // Returning restores the outer list, reselects the group and refreshes its panel's action
        // count.
        list.OnReturnClicked();
        TestGame.Frames(0.05f);
        Assert.Equal(new[] { "voice", "hello", "group" }, Rows(list));
        Assert.Same(group, list.CurrentActionData);
        Assert.Equal("1个动作", TestGame.Find<Pro_CombinAction>().actionCount.text);
        Assert.False(list.btn_return.activeSelf);

        var answer = (SE_actionSingleAnswer)Add(list, T.single_answer, "choose");
        var choices = TestGame.Find<Pro_SingleAnswer>().m_PanelsList.GetComponentsInChildren<se_selectionsPanel>()[0];
        // OnAddClick makes a choice row in the first selections panel; OnEditActions then opens
        // that choice's own action list.
        choices.OnAddClick();
        choices.m_list.GetComponentInChildren<se_selectionItem>().OnEditActions();    // a choice's own actions
        TestGame.Frames(0.05f);
        Add(list, T.stop_voice, "hush");
        // The action added inside lands in the choice's m_action.pActions.
        Assert.Equal("hush", answer.m_items.Single().m_action.pActions.Single().desc);
        list.OnReturnClicked();
        TestGame.Frames(0.05f);
        // Four top-level actions (voice, hello, group, choose); the nested ones are not counted in
        // either the rows or the story's list.
        Assert.Equal(4, list.m_list.childCount);
        Assert.Equal(4, StoryEditor.Instance.EditData.ActionList.Count);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void ValuePanelsFillFromTheirActionAndSaveTheirFields()
    {
        SE_ActionListPanel list = EditNewStory().m_ActionListPanel;

        var delay = (SE_actionDelay)Add(list, T.play_delay, "delay");
        delay.delayTime = 1.5;
        var pDelay = Shown<Pro_DelayAction>(list, delay);
        // The panel is filled from the value set directly on the action before it was selected.
        Assert.Equal("1.5", pDelay.m_delay.text);
        pDelay.m_delay.text = "2.5";
        pDelay.OnSave();
        Assert.Equal(2.5, delay.delayTime);

        var voice = (SE_actionVoicePlay)Add(list, T.play_voice, "voice");
        voice.voice = "bg";
        voice.loop = 2;
        var pVoice = Shown<Pro_PlayVoice>(list, voice);
        // A new voice action starts with waitEnd on and m_bg off.
        Assert.Equal(("bg", "2", true, false), (pVoice.m_voice.text, pVoice.m_loops.text, pVoice.m_wait.isOn, pVoice.m_bg.isOn));
        pVoice.m_loops.text = "3";
        pVoice.m_wait.isOn = false;
        pVoice.OnSave();
        Assert.Equal((3, false), (voice.loop, voice.waitEnd));
        // An empty loop count keeps the stored 3, and the input is refilled with it.
        pVoice.m_loops.text = "";                 // no number: the stored count is kept, the rest saved
        pVoice.m_wait.isOn = true;
        pVoice.OnSave();
        Assert.Equal((3, true, "3"), (voice.loop, voice.waitEnd, pVoice.m_loops.text));
        // Turning on m_bg makes the save store -1 as the loop count.
        pVoice.m_bg.isOn = true;                  // background music: loops for ever, never waited on
        pVoice.OnSave();
        Assert.Equal((true, -1), (voice.m_bg, voice.loop));

        var shake = (SE_actionShakeScreen)Add(list, T.shake_screen, "shake");
        shake.m_shakeTime = 1;
        shake.m_shakeX = 5;
        var pShake = Shown<Pro_shakeScreen>(list, shake);
        Assert.Equal(("1", "5", "0"), (pShake.input_time.text, pShake.input_shakeX.text, pShake.input_shakeY.text));
        // A negative time is stored as positive: "-2" gives 2. The untouched X stays 5 and the Y
        // becomes 7.
        pShake.input_time.text = "-2";
        pShake.input_shakeY.text = "7";
        pShake.OnSave();
        Assert.Equal((2f, 5, 7), (shake.m_shakeTime, shake.m_shakeX, shake.m_shakeY));

        var fade = (SE_actionFadeInOut)Add(list, T.fade_inout, "fade");
        fade.m_fadeType = SE_Config.EFadeType.fadeOut;
        var pFade = Shown<Pro_fadeInOut>(list, fade);
        // fadeOut shows as dropdown index 1, and a new fade action's time shows as "1".
        Assert.Equal((1, "1"), (pFade.drop_type.value, pFade.input_time.text));
        // Index 3 is saved as fadeOutIn, and the time text is parsed to 0.5.
        pFade.drop_type.value = 3;
        pFade.input_time.text = "0.5";
        pFade.OnSave();
        Assert.Equal((SE_Config.EFadeType.fadeOutIn, 0.5f), (fade.m_fadeType, fade.m_fadeTime));

        var jump = (SE_actionJumpStory)Add(list, T.jump_story, "jump");
        jump.targetUUID = 40001;
        var pJump = Shown<Pro_ActionJumpStory>(list, jump);
        Assert.Equal("40001", pJump.m_targetId.text);
        // The target text is parsed as an integer: "90001" gives 90001.
        pJump.m_targetId.text = Sample;
        pJump.m_return.isOn = true;
        pJump.OnSaveClicked();
        Assert.Equal((90001, true), (jump.targetUUID, jump.finishReturn));

        var change = (SE_actionChangeTitle)Add(list, T.change_title, "title");
        change.m_text = "Old";
        var pChange = Shown<Pro_ChangeTitle>(list, change);
        Assert.Equal("Old", pChange.m_title.text);
        pChange.m_title.text = "New";
        pChange.OnSave();
        Assert.Equal("New", change.m_text);
        // The save also writes the title into the editor's language table under the action's
        // m_lanID.
        Assert.Equal("New", CxLanguage.CxLanguage_Editor.Instance.GetText(change.m_lanID));

        // The hide-title panel has no fields; this only checks that it shows and is bound to the
        // action.
        Shown<Pro_HideTitle>(list, Add(list, T.hide_title, "hide"));

        var group = (SE_actionCombin)Add(list, T.combin_actions, "group");
        // The count label shows the empty-list text for a group with no actions.
        Assert.Equal("动作列表为空", TestGame.Find<Pro_CombinAction>().actionCount.text);
        group.pActions.Add(new SE_actionDelay());
        group.pActions.Add(new SE_actionVoiceStop());
        // Actions added straight into pActions show in the label only after the panel is filled
        // again by reselecting.
        Assert.Equal("2个动作", Shown<Pro_CombinAction>(list, group).actionCount.text);

        var load = (SE_actionLoadPrefab)Add(list, T.load_prefab, "load");
        load.m_params = "3";
        var pLoad = Shown<Pro_LoadPrefabs>(list, load);
        // The target dropdown has two options and starts at 0, and m_params shows as typed.
        Assert.Equal((2, 0, "3"), (pLoad.m_target.options.Count, pLoad.m_target.value, pLoad.m_params.text));
        pLoad.m_target.value = 1;
        // Changing the target rewrites the note, which then starts with "count|".
        pLoad.OnValueChanged();
        Assert.StartsWith("count|", pLoad.m_note.text);
        pLoad.m_params.text = "4";
        pLoad.OnSave();
        // The save stores target 1 as the file name "CamFunc.prefab".
        Assert.Equal(("CamFunc.prefab", "4"), (load.m_pfbName, load.m_params));
        // Reselecting maps the stored file name back to index 1.
        Assert.Equal(1, Shown<Pro_LoadPrefabs>(list, load).m_target.value);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void ObjectPanelsPutTheirObjectOnTheStageAndSaveTheirFields()
    {
        SE_ActionListPanel list = EditNewStory().m_ActionListPanel;

        var text = (SE_actionShowText)Add(list, T.show_text, "text");
        text.m_text = "Hello";
        text.m_pos = new FVector2(10, 20);
        text.m_onebyone = true;
        var pText = Shown<Pro_ShowText>(list, text);
        // The title shows a fixed prefix plus the uuid. A new text action shows the default
        // per-character delay "0.1".
        Assert.Equal(("文本对象:" + text.uuid, "Hello", true, "0.1"), (pText.m_objectTitle.text, pText.m_text.text, pText.m_onebyone.isOn, pText.m_perFontTime.text));
        // The stage object is placed at m_pos through its anchored position.
        Assert.Equal(new Vector2(10, 20), OnStage("text_" + text.uuid).GetComponent<RectTransform>().anchoredPosition);
        // With m_onebyone on the text appears over time, so a second of frames runs before the
        // full text is checked.
        TestGame.Frames(1);
        Assert.Equal("Hello", OnStage("text_" + text.uuid).GetComponent<as_textItem>().m_text.text);
        pText.m_text.text = "Bye";
        pText.m_onebyone.isOn = false;
        pText.m_waitEnd.isOn = false;
        pText.OnSave();
        // With m_onebyone off the save stores 0 as the delay; waitEnd follows its toggle.
        Assert.Equal(("Bye", false, 0f, false), (text.m_text, text.m_onebyone, text.m_time, text.waitEnd));
        // Saving also refreshes the object already on the stage.
        Assert.Equal("Bye", OnStage("text_" + text.uuid).GetComponent<as_textItem>().m_text.text);
        pText.m_onebyone.isOn = true;             // a delay that is no number: the default
        // A delay that isn't a number falls back to 0.1.
        pText.m_perFontTime.text = "slow";
        pText.OnSave();
        Assert.Equal(0.1f, text.m_time);
        // The panel's show panel is put back afterwards because later actions use the same stage.
        pText.m_showPanel = null;                 // no show panel: the effect preview does nothing
        pText.m_effectPanel.OnEffectReview();
        pText.m_showPanel = Stage;

        var image = (SE_actionShowImage)Add(list, T.show_image, "image");
        image.m_text = "Caption";
        var pImage = Shown<Pro_ShowImage>(list, image);
        Assert.Equal(("图片对象:" + image.uuid, "Caption", "没有子组件"), (pImage.m_objectTitle.text, pImage.m_text.text, pImage.m_childCount.text));
        // Showing another action removes the previous action's objects from the stage.
        Assert.Null(OnStage("text_" + text.uuid));   // one action's objects at a time
        Assert.Equal("Caption", OnStage("image_" + image.uuid).GetComponent<as_imageItem>().m_text.text);
        pImage.m_text.text = "Picture";
        pImage.m_onebyone.isOn = true;
        pImage.m_perFontTime.text = "0.2";
        pImage.OnSave();
        Assert.Equal(("Picture", true, 0.2f), (image.m_text, image.m_onebyone, image.m_time));
        pImage.m_perFontTime.text = "fast";       // no number: the default delay
        pImage.OnSave();
        Assert.Equal(0.1f, image.m_time);
        // Saving an untouched image action stores m_onebyone off and a delay of 0.
        var plain = (SE_actionShowImage)Add(list, T.show_image, "plain");
        Shown<Pro_ShowImage>(list, plain).OnSave();
        Assert.Equal((false, 0f), (plain.m_onebyone, plain.m_time));

        var typed = (SE_actionShowDDText)Add(list, T.show_ddText, "typed");
        typed.m_texts.AddRange(new[] { "one", "two" });
        var pTyped = Shown<Pro_ShowDDText>(list, typed);
        // One row per stored text, in order.
        Assert.Equal(new[] { "one", "two" }, pTyped.m_list.GetComponentsInChildren<se_ddTextItem>().Select(r => r.m_text.text));
        Assert.NotNull(OnStage("ddtext_" + typed.uuid).GetComponent<as_ddTextItem>());
        // OnAddClick adds an empty third row, which is then typed into before saving.
        pTyped.OnAddClick();
        pTyped.m_list.GetComponentsInChildren<se_ddTextItem>()[2].m_text.text = "three";
        pTyped.m_time.text = "0.3";
        pTyped.OnSave();
        Assert.Equal(new[] { "one", "two", "three" }, typed.m_texts);
        // The save stores a language ID for each text, so the three texts give three IDs, and
        // parses the time.
        Assert.Equal((3, 0.3f), (typed.m_langIDs.Count, typed.m_time));

        var title = (SE_actionTitle)Add(list, T.create_title, "title");
        title.m_title.m_text = "Chapter";
        title.m_speeker.m_text = "Narrator";
        var pTitle = Shown<Pro_CreateTitle>(list, title);
        Assert.Equal(("Chapter", "Narrator"), (pTitle.m_title.text, pTitle.m_speeker.text));
        // Selecting a title action shows the stage's shared title item filled from it.
        Assert.True(Stage.m_titleItem.gameObject.activeSelf);
        Assert.Equal("Narrator", Stage.m_titleItem.m_speeker.m_text.text);
        pTitle.m_title.text = "Prologue";
        // Each edit-end handler pushes its field to the stage; OnSaved then writes both fields to
        // the action.
        pTitle.OnTitleEditEnd();
        pTitle.m_speeker.text = "Guide";
        pTitle.OnSpeekerEditEnd();
        pTitle.OnSaved();
        Assert.Equal(("Prologue", "Guide"), (title.m_title.m_text, title.m_speeker.m_text));
        Assert.Equal("Guide", Stage.m_titleItem.m_speeker.m_text.text);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void TargetPanelsListTheStorysObjectsAndActionsAndSaveTheChosenOnes()
    {
        SE_ActionListPanel list = EditNewStory().m_ActionListPanel;
        var text = (SE_actionShowText)Add(list, T.show_text, "text");
        var image = (SE_actionShowImage)Add(list, T.show_image, "image");

        var ani = (SE_actionObjectAni)Add(list, T.object_ani, "move");
        ani.uuid = image.uuid;
        var pAni = Shown<Pro_ObjectAni>(list, ani);
        // Option 0 is a prompt. The rest list the story's object actions in list order, labelled
        // by uuid and type.
        Assert.Equal(new[] { "请选择对象", "对象id:" + text.uuid + " 显示文字", "对象id:" + image.uuid + " 显示图片" }, pAni.m_target.options.Select(o => o.text));
        // ani.uuid was set to the image's uuid, so the image option (index 2) is preselected.
        Assert.Equal(2, pAni.m_target.value);
        Assert.NotNull(OnStage("image_" + image.uuid));
        pAni.m_target.value = 1;
        // Changing the target swaps the stage from the image's object to the text's.
        pAni.OnTargetIndexChanged();
        TestGame.Frames(0.05f);
        Assert.Null(OnStage("image_" + image.uuid));
        Assert.NotNull(OnStage("text_" + text.uuid));
        pAni.waitEnd.isOn = true;
        pAni.OnSaveClicked();
        Assert.Equal((text.uuid, true), (ani.uuid, ani.waitEnd));
        // Index 0 is the prompt. The save is refused and ani.uuid keeps the text's uuid.
        pAni.m_target.value = 0;                  // no object chosen: refused
        pAni.OnSaveClicked();
        Assert.Equal(text.uuid, ani.uuid);
        Assert.Equal("请选择有效的操作对象", StoryEditor.Instance.m_popText.text);

        var del = (SE_actionRemoveObject)Add(list, T.object_del, "remove");
        del.m_removeType = SE_Config.RemoveType.remove_select;
        del.m_targets.Add(text.uuid);
        var pDel = Shown<Pro_ObjectDel>(list, del);
        // One row per stored target, labelled the same way as the dropdown options.
        Assert.Equal(new[] { "对象id:" + text.uuid + " 显示文字" }, pDel.m_list.GetComponentsInChildren<se_removeItem>().Select(r => r.m_text.text));
        Assert.True(pDel.m_removeSelect.isOn);
        // Index 2 is the image, in the same order as the animation panel's list.
        pDel.m_target.value = 2;
        pDel.OnAddClicked();
        pDel.m_removeOthers.isOn = true;
        pDel.OnSaveClicked();
        Assert.Equal(new[] { text.uuid, image.uuid }, del.m_targets);
        Assert.Equal(SE_Config.RemoveType.remove_others, del.m_removeType);
        // Removing a row changes m_targets at once, with no save.
        pDel.m_list.GetComponentsInChildren<se_removeItem>()[0].OnRemove();
        Assert.Equal(new[] { image.uuid }, del.m_targets);
        pDel.m_removeAll.isOn = true;
        // Choosing remove-all hides the target picker.
        Assert.False(pDel.m_targetObj.activeSelf);

        var jump = (SE_actionJump)Add(list, T.jump_action, "jump");
        var pJump = Shown<Pro_ActionJump>(list, jump);
        Assert.Equal(6, pJump.m_target.options.Count);   // the prompt and the five main actions
        pJump.m_target.value = 2;
        pJump.OnSaveClicked();
        // Index 2 is the second action, the image, so the jump stores its actionUUID.
        Assert.Equal(image.actionUUID, jump.targetUUID);
        // Reselecting maps the stored actionUUID back to index 2.
        Assert.Equal(2, Shown<Pro_ActionJump>(list, jump).m_target.value);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void ChoicePanelsPutTheirChoicesOnTheStageAndSaveWhatIsTyped()
    {
        SE_ActionListPanel list = EditNewStory().m_ActionListPanel;
        // Single-select choices appear on the stage under "button_"; the other three types use
        // "selection_".
        Choices<Pro_ConnectText>(list, T.connect_text, a => ((SE_actionConnectText)a).m_items, "selection_", p => p.OnSave());
        Choices<Pro_SingleAnswer>(list, T.single_answer, a => ((SE_actionSingleAnswer)a).m_items, "selection_", p => p.OnSave());
        Choices<Pro_MutipleAnswer>(list, T.mutiple_answer, a => ((SE_actionMutipleAnswer)a).m_items, "selection_", p => p.OnSave());
        Choices<Pro_SingleSelect>(list, T.single_select, a => ((SE_actionSingleSelect)a).m_items, "button_", p => p.OnSave());
        TestGame.AssertNoErrors();
    }

    static void Choices<P>(SE_ActionListPanel list, T type, System.Func<SE_BaseAction, List<SE_selectionInfo>> items, string stageName, System.Action<P> save) where P : Pro_BaseAction
    {
        SE_BaseAction action = Add(list, type, type.ToString());
        // The uuid comes from the story's ObjectId, and the choice is added straight to the item
        // list so the panel builds its row from the data.
        var choice = new SE_selectionInfo { uuid = StoryEditor.Instance.EditData.ObjectId(), m_text = "Yes" };
        items(action).Add(choice);
        P panel = Shown<P>(list, action);
        se_selectionItem row = panel.GetComponentsInChildren<se_selectionsPanel>()[0].m_list.GetComponentInChildren<se_selectionItem>();
        Assert.Equal("Yes", row.m_text.text);
        Assert.NotNull(OnStage(stageName + choice.uuid));
        row.m_text.text = "No";
        save(panel);
        Assert.Equal("No", items(action).Single().m_text);
        // The save gives the choice a language ID other than -1.
        Assert.NotEqual(-1, choice.m_lanID);
    }

    [Fact]
    public void PreviewPlaysAllOrFromTheCurrentActionStopsAndRefusesEditsMeanwhile()
    {
        StoryEditorPanel editor = EditNewStory();
        SE_ActionListPanel list = editor.m_ActionListPanel;
        var hi = (SE_actionShowText)Add(list, T.show_text, "hi");
        hi.m_text = "Hi";
        ((SE_actionDelay)Add(list, T.play_delay, "wait")).delayTime = 1;
        var bye = (SE_actionShowText)Add(list, T.show_text, "bye");
        bye.m_text = "Bye";
        ((SE_actionDelay)Add(list, T.play_delay, "wait again")).delayTime = 1;

        editor.OnReviewAll();
        Assert.True(Stage.isReview && StoryEditor.Instance.Review);
        Assert.Equal((false, false, true), (editor.btn_reviewAll.activeSelf, editor.btn_reviewCurrent.activeSelf, editor.btn_reviewStop.activeSelf));
        // At 0.5 seconds "hi" is shown and "bye" still waits behind the first delay.
        TestGame.Frames(0.5f);
        Assert.NotNull(OnStage("text_" + hi.uuid));
        Assert.Null(OnStage("text_" + bye.uuid));
        // A copy of the list taken before the refused edits, compared with the list afterwards.
        var actions = StoryEditor.Instance.EditData.ActionList.ToArray();
        list.m_descInput.text = "more";
        foreach (System.Action edit in new System.Action[] { list.OnAddClicked, list.OnInsertClicked, list.OnDelClicked,
            list.OnSaveClicked, () => list.OnItemUp(hi), () => list.OnItemDown(hi), TestGame.Find<Pro_CombinAction>().OnEditorAction })
        {
            // The popup text is cleared before each call, so a message left by an earlier call
            // can't pass the check.
            StoryEditor.Instance.m_popText.text = "";
            edit();                               // no edit while previewing
            Assert.Equal("预览模式不允许进行这项操作", StoryEditor.Instance.m_popText.text);
        }
        Assert.Equal(actions, StoryEditor.Instance.EditData.ActionList);
        Assert.Equal("wait again", actions[3].desc);
        // Delete is refused before its confirmation dialog opens.
        Assert.False(Message.gameObject.activeSelf);
        // 1.5 seconds in, past the first delay, so "bye" is shown.
        TestGame.Frames(1);
        Assert.NotNull(OnStage("text_" + bye.uuid));
        // 2.5 seconds in, past both delays, so the preview ends and the editor buttons return.
        TestGame.Frames(1);                       // the end: back in edit
        Assert.False(Stage.isReview || StoryEditor.Instance.Review);
        Assert.True(editor.btn_reviewAll.activeSelf && !editor.btn_reviewStop.activeSelf);

        Select(list, bye);
        // Preview from the selected action skips the ones before it: "bye" shows but "hi" doesn't.
        editor.OnReviewCurrent();
        TestGame.Frames(0.1f);
        Assert.True(Stage.isReview);
        Assert.NotNull(OnStage("text_" + bye.uuid));
        Assert.Null(OnStage("text_" + hi.uuid));
        editor.StopView();
        TestGame.Frames(0.1f);
        Assert.False(Stage.isReview || StoryEditor.Instance.Review);
        // Stopping clears the stage's back container.
        Assert.Equal(0, Stage.m_backContainer.childCount);
        // The description input still holds "more", so this add succeeds and makes five actions.
        list.OnAddClicked();
        Assert.Equal(5, StoryEditor.Instance.EditData.ActionList.Count);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void SaveWritesTheStoryThatTheBrowserAndTheGameReadBack()
    {
        StoryEditorPanel editor = EditNewStory("50001");
        SE_ActionListPanel list = editor.m_ActionListPanel;
        Add(list, T.show_text, "line");
        Pro_ShowText text = TestGame.Find<Pro_ShowText>();
        text.m_text.text = "Saved";
        text.OnSave();
        var group = (SE_actionCombin)Add(list, T.combin_actions, "group");
        group.pActions.Add(new SE_actionDelay { delayTime = 2, desc = "inner" });
        // The save writes the nested group along with the top-level actions.
        editor.OnSaveClicked();
        Assert.Equal("保存成功", StoryEditor.Instance.m_popText.text);

        StoryData saved = StoryData.loadStory("50001");
        Assert.Equal(("story 50001", 2), (saved.m_desc, saved.ActionList.Count));
        Assert.Equal("Saved", ((SE_actionShowText)saved.ActionList[0]).m_text);
        Assert.Equal(2.0, ((SE_actionDelay)((SE_actionCombin)saved.ActionList[1]).pActions[0]).delayTime);

        editor.OnReturn();
        Message.OnSureClicked();
        StorySelectPanel select = TestGame.Find<StorySelectPanel>();
        select.m_nameInput.text = "50001";
        select.OnSelectClicked();
        select.OnEditClicked();
        TestGame.Frames(0.05f);
        // The list panel object is reused, and its rows come from the file read again.
        Assert.Equal(new[] { "line", "group" }, Rows(list));   // the browser reads the file again

        // StartTestStory sets static test-mode fields; the test resets them afterwards so later
        // tests don't start in test mode.
        GameManager.Instance.StartTestStory("50001");
        Assert.True(GameConfig.s_bTestGame);
        Assert.Equal("Saved", ((SE_actionShowText)GameConfig.s_testData.ActionList[0]).m_text);
        GameConfig.s_bTestGame = false;
        GameConfig.s_testData = null;
        TestGame.AssertNoErrors();
    }
}
