/*
 * Checks the language system: the start menu's language button, the editor's text packs and their
 * CSV round trip, text ids given to story strings and swapped in at playback, and the fallbacks
 * when tables, packs or ids are missing. Each test begins with Open, which clears the CxLanguage
 * and CxLanguage_Editor singletons and points CxConfig's pack folder and CSV path into the test's
 * data. The Instance getters then build fresh singletons over that data. xUnit makes a new class
 * instance per test and calls Dispose after each, which puts the singletons and
 * StoryData.s_currentVersion back.
 */
using System.Collections.Generic;
using System.IO;
using CxLanguage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Lang = CxLanguage.CxLanguage;

public class LanguageTests : System.IDisposable
{
    // The language singletons and the story version are process-wide: leave them as at a first start.
    public void Dispose()
    {
        TestGame.SetStatic(typeof(Lang), "_instance", null);
        TestGame.SetStatic(typeof(CxLanguage_Editor), "_instance", null);
        // Zero, as at a first start; the playback test below sets it to choose whether story texts
        // are replaced.
        StoryData.s_currentVersion = 0;
    }

    // A fresh player whose language singletons and pack folders are those of this test's data.
    static CxLanguage_Editor Open()
    {
        TestGame.Open();
        // The singletons are cleared after TestGame.Open and before the paths change, so the
        // Instance call below builds them over the new folders.
        TestGame.SetStatic(typeof(Lang), "_instance", null);
        TestGame.SetStatic(typeof(CxLanguage_Editor), "_instance", null);
        TestGame.SetStatic(typeof(CxConfig), "langDirPath", Path.Combine(TestGame.DataPath, "CxLanguage/Resources/langs/"));
        TestGame.SetStatic(typeof(CxConfig), "langcsvPath", Path.Combine(TestGame.DataPath, "CxLanguage/lang.csv"));
        // Returns the editor singleton; the tests read CxLanguage.Instance separately as the
        // game-side reader.
        return CxLanguage_Editor.Instance;
    }

    [Fact]
    public void ChapterLabelsFollowTheStartMenuLanguageButton()
    {
        Open();
        // 8.5 s of the boot scene carries the player to the start menu, where StartPanel is found.
        TestGame.Run(GameHost.BootScene, 8.5f);
        var panel = TestGame.Find<StartPanel>();
        panel.OnClickStart();
        panel.OnSelectSession();
        Text label = TestGame.Find<SessionSelectItem>().GetComponent<Text>();
        // The first language, zh, gives the chapter label of the session table.
        Assert.Equal("第一章", label.text);

        // Two clicks step from zh to zh_tw to en, the order of the pack columns, and the label
        // changes without reopening the list.
        panel.OnLangClicked();
        panel.OnLangClicked();
        Assert.Equal("Chapter 1", label.text);
        Assert.Equal("English", panel.m_langText.text);
        Assert.Equal("Starting again clears your progress. Go on?", Lang.Instance.GetUIText("renew_notice"));
        // The chosen language is saved with the player data as its index, 2 for en.
        Assert.Contains("\"languageType\":2", PlayerPrefs.GetString("_player_data"));

        panel.OnLangClicked();    // past the last language: back to the first
        Assert.Equal(CxConfig.ELangs.zh, Lang.Instance.LangType);
        Assert.Equal("第一章", label.text);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void EditorSavesPacksThatTheGameReads()
    {
        var ed = Open();
        TestGame.Run("StoryEditor", 0.1f);
        int hello = ed.PublicCheckAdd("你好\n");
        // New public texts take ids from autioIndexStart + 1 on, and adding the same text again
        // returns the existing id instead of a new one.
        Assert.Equal(CxConfig.autioIndexStart + 1, hello);
        Assert.Equal(hello, ed.PublicCheckAdd("你好\n"));
        // With −1 PrivateChange makes a new private id; with an existing id it replaces the text
        // and returns the same id.
        int name = ed.PrivateChange(-1, "张三");
        Assert.Equal(name, ed.PrivateChange(name, "李四"));
        ed.CheckSave();
        Assert.True(Lang.Instance.LoadLangs(CxConfig.ELangs.zh));
        // The newline comes back from the saved pack as the two characters backslash and n.
        Assert.Equal("你好\\n", Lang.Instance.GetText(hello));
        Assert.Equal("李四", Lang.Instance.GetText(name));

        // The editor's language button: the editor reads the packs again and edits the next language.
        var select = TestGame.Find<StorySelectPanel>();
        select.OnLangClicked();
        Assert.Equal("繁体中文", select.m_langText.text);
        // The public text has no zh_tw translation yet, so the editor gives an empty string.
        Assert.Equal("", ed.GetText(hello));
        ed.PrivateChange(name, "李四（繁）");
        ed.CheckSave();
        // CheckSave wrote the pack of the language being edited, here zh_tw.
        Assert.True(Lang.Instance.LoadLangs(CxConfig.ELangs.zh_tw));
        Assert.Equal("李四（繁）", Lang.Instance.GetText(name));
        // Two more clicks go to en and then back to zh, where the first saved name returns.
        select.OnLangClicked();
        select.OnLangClicked();
        Assert.Equal(CxConfig.ELangs.zh, ed.LangType);
        Assert.Equal("李四", ed.GetText(name));
        Assert.Equal(name + 1, ed.PublicCheckAdd("再见"));    // the ids go on from the packs' counter
        ed.PrivateChange(name, "王五");    // an edit not yet saved when the language changes
        select.OnLangClicked();
        select.OnLangClicked();
        // Three clicks make a full round back to zh, and the unsaved edit and the new text survive
        // the packs being read again.
        select.OnLangClicked();
        Assert.Equal("王五", ed.GetText(name));
        Assert.Equal("再见", ed.GetText(name + 1));
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void StoryTextsAreRegisteredAndPlayedInAnotherLanguage()
    {
        var ed = Open();
        var name = new text_child_data { m_text = "张三" };
        var image = new SE_actionShowImage();
        image.m_childObjects.Add(name);
        var select = new SE_actionSingleSelect();
        select.m_items.Add(new SE_selectionInfo { m_text = "是", m_info = "好" });
        var story = new StoryData();
        // The story mixes a leading delay, a plain text, an image with a named child and an empty
        // caption, and a selection with text and info.
        story.ActionList.AddRange(new SE_BaseAction[] { new SE_actionDelay { delayTime = 10 }, new SE_actionShowText { m_text = "你好" }, image, select });

        var all = new getAllString();
        all.StartFresh(story, "900");
        // getAllString walks the actions in order and collects every text field, empty ones too:
        // the image caption is the empty third entry.
        Assert.Equal(new List<string> { "你好", "张三", "", "是", "好" }, all.m_strings);
        // getLanguage registers each non-empty string: ids run from 10001 to 10004 in walk order,
        // and the empty caption keeps −1.
        new getLanguage(ed).StartFresh(story, "900");
        int hello = ((SE_actionShowText)story.ActionList[1]).m_lanID;
        Assert.Equal(new[] { 10001, 10002, -1, 10003, 10004 }, new[] { hello, name.m_lanID, image.m_lanID, select.m_items[0].m_lanID, select.m_items[0].m_infoLangID });
        // English for hello goes straight into en's public table, while the name goes through
        // PrivateChange with an explicit language.
        ed.m_pubDates[(int)CxConfig.ELangs.en][hello] = "Hello";
        ed.PrivateChange(name.m_lanID, "Zhang San", CxConfig.ELangs.en);
        ed.CheckSave();

        // The story starts with a delay, so its texts are in place before any of them plays.
        Lang.Instance.LangType = CxConfig.ELangs.en;
        var panel = Object.Instantiate(GameHost.BuildPrefab("StoryActionShowPanel", new[] { typeof(StoryActionShowPanel) })).GetComponent<StoryActionShowPanel>();
        // StartRead sets the read mode used at playback, and s_currentVersion then decides whether
        // texts are looked up by id.
        StoryData.StartRead(StoryData.ReadType._storyData);
        StoryData.s_currentVersion = StoryData.VERSION;       // as read from a story of version 1011: kept
        panel.StartReview(story, 0);
        // At VERSION the stored texts stay as they are.
        Assert.Equal("你好", ((SE_actionShowText)story.ActionList[1]).m_text);
        StoryData.s_currentVersion = StoryData.V_language;    // as read from a story of version 1012
        panel.StartReview(story, 0);
        // At V_language every text with an id is replaced by the current language's text.
        Assert.Equal("Hello", ((SE_actionShowText)story.ActionList[1]).m_text);
        Assert.Equal("Zhang San", name.m_text);
        Assert.Equal("", select.m_items[0].m_text);    // not translated
        TestGame.AssertNoErrors();
    }

    // A walker that marks the story changed, as freshStory expects of its subclasses.
    class Exclaim : freshStory
    {
        /// <summary>
        /// Appends ! to each text child the walk meets; setting m_changed makes StartFresh save the
        /// story.
        /// </summary>
        protected override void _processItem(text_child_data item) { item.m_text += "!"; m_changed = true; }
    }

    [Fact]
    public void FreshStorySavesTheStoryItChanged()
    {
        Open();
        var story = new StoryData { m_desc = "" };
        var image = new SE_actionShowImage();
        image.m_childObjects.Add(new text_child_data { m_text = "张三" });
        var group = new SE_actionCombin();
        // The image sits inside an SE_actionCombin, so the walk has to enter grouped actions to
        // reach the name.
        group.AddAction(image);
        story.ActionList.Add(group);
        // Created first, because the changed story is saved under this folder and loaded back by
        // its id.
        Directory.CreateDirectory(Path.Combine(TestGame.DataPath, "Resources/Game/data"));

        new Exclaim().StartFresh(story, "900");
        var saved = (SE_actionShowImage)((SE_actionCombin)StoryData.loadStory("900").ActionList[0]).ActionAt(0);
        Assert.Equal("张三!", ((text_child_data)saved.m_childObjects[0]).m_text);
        // A null story logs an error and writes nothing, so no 901 file appears.
        new freshStory().StartFresh(null, "901");
        Assert.Contains("Error: freshBase load story failed", TestGame.Log);
        Assert.False(File.Exists(Path.Combine(TestGame.DataPath, "Resources/Game/data/901.bytes")));
    }

    [Fact]
    public void CsvExportedEditedAndImportedAgainMakesThePacks()
    {
        var ed = Open();
        // The text holds quotes and a comma, the two cases CSV quoting has to handle.
        int said = ed.PublicCheckAdd("他说\"好\",走");
        int name = ed.PrivateChange(-1, "张三");
        ed.ExportToCSV();
        string csv = File.ReadAllText(CxConfig.langcsvPath);
        // The header comes first, then one row per id: 0 marks a public text and 1 a private one;
        // a field with quotes or commas is wrapped in quotes with each inner quote doubled;
        // untranslated cells are empty.
        Assert.Equal("id,共有0，独占1,zh,zh_tw,en\n10001,0,\"他说\"\"好\"\",走\",,\n10002,1,张三,,\n", csv);

        // Fills the zh_tw and en cells of the name row before importing.
        File.WriteAllText(CxConfig.langcsvPath, csv.Replace("张三,,", "张三,張三,Zhang San"));
        ed.ImportFromCSV();
        // After the import the id counter goes on from the highest imported id.
        Assert.Equal(name + 1, ed.PublicCheckAdd("新"));
        Lang.Instance.LangType = CxConfig.ELangs.en;
        Assert.Equal("Zhang San", Lang.Instance.GetText(name));
        Lang.Instance.LangType = CxConfig.ELangs.zh;
        Assert.Equal("他说\"好\",走", Lang.Instance.GetText(said));
        var rows = new Export_CSV();
        rows.StartWrite();
        rows.AppendLine(new List<string> { "1", "a,b" });
        // The plain field stays bare, while the field with a comma is quoted.
        Assert.Equal("1,\"a,b\"\n", rows.EndWrite());
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void MissingTablesPacksAndIdsGiveNoText()
    {
        var ed = Open();
        // Deletes the UI text table and the English pack; the session texts and the other packs
        // remain.
        File.Delete(Path.Combine(TestGame.DataPath, "Resources/Game/table/language_ui.csv"));
        File.Delete(Path.Combine(CxConfig.langDirPath, "en.bytes"));
        Lang.Instance.LoadUILangs();
        Assert.Contains("load language_ui failed:Game/table/language_ui", TestGame.Log);
        // Without the UI table the UI lookup gives null, while session names still come from their
        // own table.
        Assert.Null(Lang.Instance.GetUIText("renew_notice"));
        Assert.Equal("第一章", Lang.Instance.GetSessionText("1"));

        // Without its pack the UI still turns to English, but the story texts stay in the last language.
        Lang.Instance.UseNextLanguage();
        Lang.Instance.UseNextLanguage();
        Assert.Equal("Chapter 1", Lang.Instance.GetSessionText("1"));
        // LangType stays at zh_tw because loading the en pack fails, as the next line shows.
        Assert.Equal(CxConfig.ELangs.zh_tw, Lang.Instance.LangType);
        Assert.False(Lang.Instance.LoadLangs(CxConfig.ELangs.en));

        int hello = ed.PublicCheckAdd("你好");
        ed.ImportFromCSV();    // no CSV: the texts stay
        Assert.Equal("你好", ed.GetText(hello));
        // An id with no text gives an empty string, both in the editor and, for an unsaved id, in
        // the game reader.
        Assert.Equal("", ed.GetText(hello + 1));
        Assert.Equal("", Lang.Instance.GetText(hello));
        TestGame.AssertNoErrors();
    }
}
