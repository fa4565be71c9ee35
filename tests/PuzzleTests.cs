using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PuzzleTests
{
    // Saves the story into the temporary data folder, loads it back and plays it on a story panel.
    static StoryActionShowPanel Play(params SE_BaseAction[] actions)
    {
        TestGame.Open();
        var story = new StoryData { m_desc = "puzzle" };
        story.ActionList.AddRange(actions);
        Directory.CreateDirectory(Path.Combine(TestGame.DataPath, "Resources/Game/data"));
        story.Save("9001");
        GameObject go = Object.Instantiate(GameHost.BuildPrefab("StoryActionShowPanel", GameHost.FieldScripts["GamePanel.pfb_storyShowPanel"]));
        var panel = go.GetComponent<StoryActionShowPanel>();
        panel.StartReview(StoryData.loadStory("9001"), 0);
        return panel;
    }

    // Holds the rocker tilted fully toward dir for the given time.
    static void Walk(StoryActionShowPanel panel, Vector2 dir, float seconds)
    {
        panel.m_touchPanel.OnPointerDown(new PointerEventData(null) { position = Vector2.zero });
        panel.m_touchPanel.OnDrag(new PointerEventData(null) { position = dir * 300 });
        TestGame.Frames(seconds);
        panel.m_touchPanel.OnPointerUp(new PointerEventData(null));
    }

    static SE_actionCombin Branch(string desc)
    {
        var c = new SE_actionCombin();
        c.pActions.Add(new SE_actionDelay { desc = desc, delayTime = 100 });
        return c;
    }

    static SE_selectionInfo Item(int uuid, string text, float x, float y, SE_Config.itemState state = SE_Config.itemState.state_enable)
    {
        return new SE_selectionInfo { uuid = uuid, m_text = text, m_pos = new FVector2(x, y), m_size = new FVector2(60, 60), m_itemState = state };
    }

    static SE_PlayerInfo Player()
    {
        return new SE_PlayerInfo { m_pos = FVector2.zero, m_size = new FVector2(60, 60) };
    }

    [Fact]
    public void ConnectTextTakesTheRightItemsInOrder()
    {
        var action = new SE_actionConnectText { desc = "connect", m_player = Player(), m_errorAction = Branch("error"), m_rightAction = Branch("right") };
        action.m_title.uuid = 1001;
        action.m_items.Add(Item(1002, "A", 200, 0));
        action.m_items.Add(Item(1003, "B", -200, 0));
        action.m_errorItems.Add(Item(1004, "C", 0, 200));
        StoryActionShowPanel panel = Play(action, new SE_actionDelay { desc = "after", delayTime = 100 });
        TestGame.Frames(0.1f);
        Walk(panel, new Vector2(1, 0), 1);
        TestGame.Frames(0.1f);
        File.WriteAllText("/tmp/p6.log", TestGame.Log);
        Assert.Equal("A", TestGame.Find<as_loopTitleItem>().m_text.text);
        Walk(panel, new Vector2(-1, 0), 2);
        TestGame.Frames(0.1f);
        File.WriteAllText("/tmp/p6b.log", TestGame.Log);
        Assert.Contains("Action Start==>desc:right", TestGame.Log);
        TestGame.AssertNoErrors();
    }
}
