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
    const string SampleDesc = "A sample story: a line of text, then a pause";

    static string DataFile(string id) { return Path.Combine(TestGame.DataPath, "Resources", "Game", "data", id + ".bytes"); }

    static StorySelectPanel OpenEditor()
    {
        TestGame.Open();
        TestGame.Run("StoryEditor", 0.1f);
        return TestGame.Find<StorySelectPanel>();
    }

    static StoryMessagePanel Message { get { return StoryEditor.Instance._messagePanel; } }
    static string MessageText { get { return Message.transform.Find("m_note").GetComponent<Text>().text; } }

    static string[] Stories(StorySelectPanel select)
    {
        return select.m_list.GetComponentsInChildren<StoryItem>().Select(i => i.m_name.text).OrderBy(n => n).ToArray();
    }

    /// <summary>A new story made in the browser and opened in the editor.</summary>
    static StoryEditorPanel EditNewStory(string id = "50001")
    {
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
        list.m_drop.value = (int)type;
        list.m_descInput.text = desc;
        list.OnAddClicked();
        TestGame.Frames(0.05f);
        return list.CurrentActionData;
    }

    static string[] Rows(SE_ActionListPanel list)
    {
        return list.m_list.GetComponentsInChildren<SE_ActionListItem>().Select(i => i.m_data.desc).ToArray();
    }

    static void Select(SE_ActionListPanel list, SE_BaseAction action)
    {
        list.m_list.GetComponentsInChildren<SE_ActionListItem>().First(i => i.m_data == action).OnClicked();
        TestGame.Frames(0.05f);
    }

    /// <summary>The panel shown for the selected action, filled from it.</summary>
    static P Shown<P>(SE_ActionListPanel list, SE_BaseAction action) where P : Pro_BaseAction
    {
        Select(list, action);
        P panel = TestGame.Find<P>();
        Assert.True(panel.gameObject.activeInHierarchy);
        Assert.Same(action, panel.m_baseData);
        return panel;
    }

    static StoryActionShowPanel Stage { get { return StoryEditorPanel.s_storyShowPanel; } }
    static Transform OnStage(string name)
    {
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
        Assert.Equal(new[] { Sample }, Stories(select));

        select.m_nameInput.text = "50001";
        select.m_descInput.text = "first";
        select.OnAddClicked();
        TestGame.Frames(0.05f);
        Assert.Equal("first", StoryData.loadStory("50001").m_desc);
        Assert.Equal(new[] { "50001", Sample }, Stories(select));
        Assert.True(select.btn_edit.activeSelf);
        select.OnAddClicked();                    // the same name again is refused
        Assert.Contains("已经存在", MessageText);
        Message.OnSureClicked();

        select.m_nameInput.text = "50002";        // save under a new name and description
        select.m_descInput.text = "renamed";
        select.OnSaveClicked();
        TestGame.Frames(0.05f);
        Assert.False(File.Exists(DataFile("50001")));
        Assert.Equal("renamed", StoryData.loadStory("50002").m_desc);
        Assert.Equal(new[] { "50002", Sample }, Stories(select));

        select.m_nameInput.text = Sample;         // find
        select.OnSelectClicked();
        Assert.Equal(SampleDesc, select.m_descInput.text);

        StoryItem item = select.m_list.GetComponentsInChildren<StoryItem>().First(i => i.m_name.text == "50002");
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
        select.OnEditClicked();
        TestGame.Frames(0.05f);
        StoryEditorPanel editor = TestGame.Find<StoryEditorPanel>();
        Assert.True(editor.gameObject.activeSelf);
        Assert.False(select.gameObject.activeSelf);
        Assert.Equal("ID:" + Sample, editor.m_storyID.text);
        Assert.Equal(new[] { "greeting", "pause" }, Rows(editor.m_ActionListPanel));

        editor.OnReturn();
        Message.OnSureClicked();
        Assert.False(editor.gameObject.activeSelf);
        Assert.True(select.gameObject.activeSelf);

        Directory.CreateDirectory(Path.Combine(TestGame.DataPath, "jsondata"));   // the project's export folder
        select.m_nameInput.text = "50001";
        select.m_descInput.text = "second";
        select.OnAddClicked();
        select.bytesToJson();
        TestGame.Frames(0.2f);
        JObject sample = JObject.Parse(File.ReadAllText(Path.Combine(TestGame.DataPath, "jsondata", Sample + ".json")));
        Assert.Equal(SampleDesc, (string)sample["m_desc"]);
        Assert.Equal("Hello", (string)sample["ActionList"][0]["m_text"]);
        Assert.Equal(1.0, (double)sample["ActionList"][1]["delayTime"]);
        Assert.Equal("second", (string)JObject.Parse(File.ReadAllText(Path.Combine(TestGame.DataPath, "jsondata", "50001.json")))["m_desc"]);
        TestGame.AssertNoErrors();
    }
}
