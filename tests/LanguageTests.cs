using System.Collections.Generic;
using System.IO;
using CxLanguage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Lang = CxLanguage.CxLanguage;

public class LanguageTests
{
    // A fresh player whose language singletons and pack folders are those of this test's data.
    static CxLanguage_Editor Open()
    {
        TestGame.Open();
        TestGame.SetStatic(typeof(Lang), "_instance", null);
        TestGame.SetStatic(typeof(CxLanguage_Editor), "_instance", null);
        TestGame.SetStatic(typeof(CxConfig), "langDirPath", Path.Combine(TestGame.DataPath, "CxLanguage/Resources/langs/"));
        TestGame.SetStatic(typeof(CxConfig), "langcsvPath", Path.Combine(TestGame.DataPath, "CxLanguage/lang.csv"));
        return CxLanguage_Editor.Instance;
    }

    [Fact]
    public void ChapterLabelsFollowTheStartMenuLanguageButton()
    {
        Open();
        GameConfig.s_splash = false;
        TestGame.Run(GameHost.BootScene, 4.5f);
        var panel = TestGame.Find<StartPanel>();
        panel.OnClickStart();
        panel.OnSelectSession();
        Text label = TestGame.Find<SessionSelectItem>().GetComponent<Text>();
        Assert.Equal("第一章", label.text);

        panel.OnLangClicked();
        panel.OnLangClicked();
        Assert.Equal("Chapter 1", label.text);
        Assert.Equal("English", panel.m_langText.text);
        Assert.Equal("Starting again clears your progress. Go on?", Lang.Instance.GetUIText("renew_notice"));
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
        int hello = ed.PublicCheckAdd("你好\n");
        Assert.Equal(CxConfig.autioIndexStart + 1, hello);
        Assert.Equal(hello, ed.PublicCheckAdd("你好\n"));
        int name = ed.PrivateChange(-1, "张三");
        Assert.Equal(hello + 1, name);
        Assert.Equal(name, ed.PrivateChange(name, "李四"));
        Assert.Equal(-1, ed.PublicCheckAdd(""));
        ed.CheckSave();

        Assert.True(Lang.Instance.LoadLangs(CxConfig.ELangs.zh));
        Assert.Equal("你好\\n", Lang.Instance.GetText(hello));
        Assert.Equal("李四", Lang.Instance.GetText(name));
        Assert.Equal("", Lang.Instance.GetText(name + 1));
        // A new session of the editor reads the packs back and goes on from the last id.
        TestGame.SetStatic(typeof(CxLanguage_Editor), "_instance", null);
        Assert.Equal("李四", CxLanguage_Editor.Instance.GetText(name));
        Assert.Equal(name + 1, CxLanguage_Editor.Instance.PublicCheckAdd("再见"));
        TestGame.AssertNoErrors();
    }
}
