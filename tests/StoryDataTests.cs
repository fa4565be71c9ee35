/*
 * Round-trips story data through StoryData's binary format and checks what older or foreign bytes
 * do to loading. FullStory builds a story with every action type and distinct values in each
 * field, using the shared s_id counter for action headers and item ids. A save to the data folder
 * and a load back must give the same indented JSON. The other tests write a story with Bytes,
 * alter it, and read it back through a TextAsset.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;
using ET = storyBaseEffect.easeType;

public class StoryDataTests
{
    /// <summary>
    /// Shared by A and Item, and reset by FullStory so each build numbers from 1.
    /// </summary>
    static int s_id;

    // The common header of an action, each one different.
    static T A<T>(T a) where T : SE_BaseAction
    {
        a.actionUUID = ++s_id;
        // The flags cycle with the counter: id 2 sets only ispAction, 3 only waitEnd, 6 both, 1
        // neither, so both values of each flag get written.
        a.ispAction = s_id % 2 == 0;
        a.waitEnd = s_id % 3 == 0;
        a.desc = "desc " + s_id;
        a.otherInfo = "其他 " + s_id;
        return a;
    }

    // One effect of each type, with eases and repeats; values survive the hundredths.
    static List<storyBaseEffect> Effects()
    {
        // A queue holding a delay and an audio effect checks that effects nested in effects are
        // written and read.
        var queue = new storyQueueEffect { m_repeat = 2, m_easeType = ET.backInOut };
        queue.m_effectList.Add(new storyDelayEffect { time = 0.5 });
        queue.m_effectList.Add(new storyAudioEffect { name = "bg", loop = 3 });
        return new List<storyBaseEffect>
        {
            new storyMoveToEffect { time = 1.5, x = 12.5, y = -40, m_repeat = 3, m_easeType = ET.backIn },
            new storyRotateToEffect { time = 2, x = 10, y = 20, z = 90, m_easeType = ET.backOut },
            new storyScaleToEffect { time = 0.25, x = 2, y = 0.5, z = 1 },
            new storyFadeToEffect { time = 1, a = 0.25 },
            new storyColorToEffect { time = 1, color = new IColor(0.5f, 0.25f, 1, 0.75f) },
            queue,
            new storyLayerEffect { m_moveType = AcChangeLayer.EMoveType.MoveDown },
        };
    }

    static SE_selectionInfo Item(int flag)
    {
        // The uuid also advances the counter, so each item gets a different uuid.
        var item = new SE_selectionInfo
        {
            uuid = 1000 + ++s_id, m_path = "item" + flag, m_desc = "the item", m_pos = new FVector2(-120.5f, 300),
            m_size = new FVector2(80, 60), m_scale = new FVector2(1.5f, 2), m_rotate = new FVector3(0, 0, 45),
            m_9Sprite = true, m_itemState = SE_Config.itemState.state_info, m_info = "a hint", m_text = "选项",
            m_fontSize = 24, m_font = 2, m_fontColor = new IColor(1, 0.5f, 0, 1), m_fontAl = 4, m_flag = flag,
            m_effects = Effects(),
        };
        item.m_relations.Add(new SE_relationAlpha { m_maxDis = 500, m_maxAlpha = 0.25f, m_minDis = 100, m_minAlpha = 0.75f });
        item.m_relations.Add(new SE_relationDistance { m_minDis = 150, m_bObstacle = true });
        item.m_action.pActions.Add(A(new SE_actionVoiceStop()));
        // The item's own action takes its header after its nested stop action, so the nested one
        // has the smaller id.
        A(item.m_action);
        return item;
    }

    /// <summary>
    /// The quiz parts come in beside q so one helper can fill the same-named fields of the connect,
    /// single and multiple answer actions; items get flags 1 and 2 and the error item flag 0.
    /// </summary>
    static T Quiz<T>(T q, SE_FinishTime finish, SE_PlayerInfo player, List<SE_selectionInfo> items, List<SE_selectionInfo> errors) where T : SE_BaseAction
    {
        finish.m_type = SE_Config.FinishType.failed;
        finish.m_time = 30;
        player.m_path = "hero";
        player.m_pos = new FVector2(10, -20);
        player.m_size = new FVector2(64, 64);
        player.m_scale = new FVector2(0.5f, 0.5f);
        player.m_rotate = new FVector3(0, 0, 90);
        player.m_areaLT = new FVector2(-300, 400);
        player.m_areaRB = new FVector2(300, -400);
        player.m_areaMove = true;
        player.m_showArea = false;
        player.m_moveSpeed = 7.5f;
        items.Add(Item(1));
        items.Add(Item(2));
        errors.Add(Item(0));
        return A(q);
    }

    // A story holding every action type, nested lists and everything an action holds.
    static StoryData FullStory()
    {
        s_id = 0;
        // Nonzero ids and a Chinese description make a load that drops them show up in the JSON
        // comparison.
        var story = new StoryData { m_desc = "全部的动作", m_actionUUID = 77, m_objectUUID = 1234 };
        var text = A(new SE_actionShowText
        {
            uuid = 1001, m_onebyone = true, m_time = 1.5f, font = 1, m_fontAl = 3, m_size = new FVector2(400, 90),
            m_pos = new FVector2(-50.25f, 120), m_scale = new FVector3(1, 2, 1), m_rotate = new FVector3(0, 0, 30),
            m_fontSize = 36, m_fontColor = new IColor(0.5f, 0.5f, 0.25f, 1), m_text = "一个一个地", m_effects = Effects(),
        });
        // A compound child holding an image and a text child is put among the image action's
        // children, so child data nests two levels.
        var com = new com_child_data { uuid = 1003, pos = new FVector2(5, 5) };
        com.datas.Add(new image_child_data { uuid = 1004, path = "inner", size = new FVector2(20, 30) });
        com.datas.Add(new text_child_data { uuid = 1005, m_text = "孩子", fontSize = 18, fontColor = new IColor(0, 1, 0, 0.5f), m_fontAl = 2, font = 1 });
        var image = A(new SE_actionShowImage
        {
            uuid = 1002, m_path = "bg", m_pos = new FVector2(1, 2), m_size = new FVector2(1080, 1920), m_scale = new FVector2(1.25f, 1.25f),
            m_rotate = new FVector3(0, 180, 0), m_9sprite = true, m_onebyone = true, m_time = 2.5f, m_text = "on the image",
            m_fontSize = 20, m_fontColor = new IColor(1, 1, 1, 0.5f), m_font = 3, m_fontAl = 8, m_effects = Effects(),
            m_childObjects = new List<base_child_data> { new image_child_data { uuid = 1006, path = "star", rotate = new FVector3(0, 0, 15) }, com },
        });
        var dd = A(new SE_actionShowDDText { uuid = 1007, m_voice = "type", m_text = "first", m_time = 0.5f, m_effects = Effects() });
        dd.m_texts.AddRange(new[] { "第一段", "second part" });
        var connect = new SE_actionConnectText();
        var multiple = new SE_actionMutipleAnswer();
        var single = new SE_actionSingleAnswer();
        var select = A(new SE_actionSingleSelect());
        select.m_items.Add(Item(5));
        var title = A(new SE_actionTitle());
        title.m_bgImage.path = "title_bg";
        title.m_inerImage.path = "title_inner";
        title.m_inerImage.pos = new FVector2(0, 800);
        title.m_headIcon.path = "head";
        title.m_title.m_text = "标题";
        title.m_speeker.m_text = "speaker";
        title.m_speeker.fontColor = new IColor(0.25f, 0.5f, 0.75f, 1);
        var combin = A(new SE_actionCombin());
        combin.pActions.Add(A(new SE_actionDelay { delayTime = 0.75 }));
        combin.pActions.Add(A(new SE_actionObjectAni { uuid = 1001, effects = Effects() }));
        // combin comes first and holds a delay and an object animation, so actions nested in
        // actions are covered.
        story.ActionList.AddRange(new SE_BaseAction[]
        {
            combin,
            A(new SE_actionVoicePlay { voice = "bg", loop = 2, m_bg = true }),
            A(new SE_actionVoiceStop()),
            A(new SE_actionDelay { delayTime = 1.25 }),
            text, image, dd,
            A(new SE_actionObjectAni { uuid = 1002, effects = Effects() }),
            A(new SE_actionRemoveObject { m_removeType = SE_Config.RemoveType.remove_others, m_targets = new List<int> { 1001, 1007 } }),
            A(new SE_actionJump { targetUUID = 3 }),
            Quiz(connect, connect.m_finishTime, connect.m_player, connect.m_items, connect.m_errorItems),
            Quiz(single, single.m_finishTime, single.m_player, single.m_items, single.m_errorItems),
            Quiz(multiple, multiple.m_finishTime, multiple.m_player, multiple.m_items, multiple.m_errorItems),
            A(new SE_actionShakeScreen { m_shakeTime = 0.5f, m_shakeX = 10, m_shakeY = -5 }),
            A(new SE_actionFadeInOut { m_fadeType = SE_Config.EFadeType.fadeOutIn, m_fadeTime = 1.5f }),
            select,
            A(new SE_actionLoadPrefab { m_pfbName = "CamFunc", m_params = "3,4" }),
            title,
            A(new SE_actionChangeTitle { m_text = "新标题" }),
            A(new SE_actionHideTitle()),
            A(new SE_actionJumpStory { targetUUID = 9002, finishReturn = true }),
        });
        // These quiz parts are filled after the list is built; the list holds the same objects, so
        // the changes are saved too.
        connect.m_title.m_text = "连线";
        A(connect.m_errorAction).pActions.Add(A(new SE_actionHideTitle()));
        A(connect.m_rightAction).pActions.Add(A(new SE_actionJump { targetUUID = 1 }));
        A(multiple.m_rightAction);
        A(single.m_errorAction);
        return story;
    }

    /// <summary>
    /// Indented JSON of both stories serves as a deep comparison of every field Json.NET writes.
    /// </summary>
    static string Json(StoryData d) { return JsonConvert.SerializeObject(d, Formatting.Indented); }

    /// <summary>
    /// Writes the story in the same byte form that loadStory reads from a TextAsset.
    /// </summary>
    static byte[] Bytes(StoryData d)
    {
        var br = new BitRecover();
        d.writeBytes(br);
        return br.EndBytes();
    }

    [Fact]
    public void AStoryOfEveryActionTypeSavedInTheDataFolderLoadsBackTheSame()
    {
        TestGame.Open();
        // Save writes into this folder under the temporary data path, so it has to exist first.
        Directory.CreateDirectory(Path.Combine(TestGame.DataPath, SE_Config.StoryDataPath_InAssets));
        StoryData story = FullStory();
        // Every type from combin_actions up to count must appear, so a new action type fails here
        // until FullStory holds it.
        for (var t = SE_Config.ActionType.combin_actions; t < SE_Config.ActionType.count; t++)
            Assert.Contains(story.ActionList, a => a.actionType == t);

        story.Save("9001");
        StoryData back = StoryData.loadStory("9001");

        // Loading records the file's version and debug flag in statics; a fresh save carries the
        // current VERSION and the debug flag.
        Assert.Equal(StoryData.VERSION, StoryData.s_currentVersion);
        Assert.True(StoryData.s_currentDebug);
        Assert.Equal(Json(story), Json(back));
        // An unknown id and a null asset both give null rather than throwing.
        Assert.Null(StoryData.loadStory("9999"));
        Assert.Null(StoryData.loadStory((TextAsset)null));
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void OlderVersionsKeepTheDefaultsOfLaterFieldsAndAMarkerOutOfStepIsReported()
    {
        TestGame.Open();
        // An empty description keeps its field at 2 bytes, which the offset further down relies
        // on.
        var story = new StoryData { m_desc = "" };
        var title = new SE_actionTitle();
        // A non-default path shows whether the field is read: a version that lacks it must leave
        // the default.
        title.m_inerImage.path = "added in 1011";
        story.ActionList.Add(title);
        byte[] bytes = Bytes(story);
        // The version takes bytes 5 to 8 after the debug byte and marker; changing byte 8 alone
        // lowers it by one, so its low byte comes last.
        bytes[8] = 0xF2;                                  // version 1011 (0x3F3) read as 1010 (0x3F2)
        StoryData old = StoryData.loadStory(new TextAsset(bytes));
        Assert.Equal(1010, StoryData.s_currentVersion);
        // Read as 1010, the title skips the inner image path and keeps the empty default.
        Assert.Equal("", ((SE_actionTitle)old.ActionList[0]).m_inerImage.path);
        TestGame.AssertNoErrors();

        bytes = Bytes(story);
        // 1 + 4 + 4 + 2 + 4 + 4 + 4 = 23, the first byte after the action count, where the check
        // expects a marker.
        int marker = 1 + 4 + 4 + 2 + 4 + 4 + 4;           // debug, marker, version, desc, two ids, count
        bytes[marker] = 0;
        StoryData.loadStory(new TextAsset(bytes));
        // No AssertNoErrors here, since a logged error is the expected result.
        Assert.Contains("Error: CheckDebugFlag error:StoryData", TestGame.Log);
    }

    [Fact]
    public void AnActionTypeThisBuildDoesNotKnowEndsTheStoryWithTheActionsBeforeIt()
    {
        TestGame.Open();
        var story = new StoryData { m_desc = "" };
        story.ActionList.Add(new SE_actionShowText { m_text = "before" });
        // count is one past the last known type, standing for a type this build cannot read.
        story.ActionList.Add(new SE_BaseAction { actionType = SE_Config.ActionType.count });    // from a later build
        story.ActionList.Add(new SE_actionShowText { m_text = "after" });
        StoryData back = StoryData.loadStory(new TextAsset(Bytes(story)));
        var items = new List<SE_BaseAction>();
        // Only the action before the unknown one is loaded; the one after it is gone as well.
        back.GetAllItems(items);
        Assert.Equal("before", ((SE_actionShowText)Assert.Single(items)).m_text);
        // Saving the shortened story and loading it again keeps that single action.
        Assert.Single(StoryData.loadStory(new TextAsset(Bytes(back))).ActionList);
        TestGame.AssertNoErrors();
    }
}
