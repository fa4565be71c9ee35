/*
 * Runs the story player end to end for puzzle steps. Each test builds actions in memory, and Play
 * saves them as story "9001", loads them back and starts review on a new panel. Walk then sends
 * press, drag and release events to the touch panel, so the rocker moves the player over the
 * frames that TestGame runs. Results are read from the panel's objects, and from the log through
 * Playing, which cuts out the desc of the latest action start. Item, Wall, Branch and Connect
 * build the selection infos and branch actions that the tests vary, while TestGame and the static
 * as_baseItem.useBound hold the state shared between tests.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The puzzle steps at play: stories saved with StoryData.Save into the test's data folder, played
/// through StoryActionShowPanel.StartReview, the player walked by the rocker of the touch panel.
/// </summary>
public class PuzzleTests
{
    /// <summary>
    /// The order matters: the game is opened and the UI language texts are loaded before anything
    /// is built. The story goes through a real save and loadStory round trip rather than being
    /// handed to the panel directly. The 0.1 s of frames at the end lets the first action start
    /// before the test looks at the panel.
    /// </summary>
    static StoryActionShowPanel Play(params SE_BaseAction[] actions)
    {
        TestGame.Open();
        // The field is static, so setting it on every Play keeps a value left by one test from
        // reaching the next.
        as_baseItem.useBound = false;   // as at a start of the game: only the editor turns it on
        CxLanguage.CxLanguage.Instance.LoadUILangs();
        var story = new StoryData { m_desc = "puzzle" };
        story.ActionList.AddRange(actions);
        // The data folder under TestGame.DataPath is created before Save is called.
        Directory.CreateDirectory(Path.Combine(TestGame.DataPath, "Resources/Game/data"));
        // Every call writes the same id, so a second Play in one test replaces the story that the
        // first one saved.
        story.Save("9001");
        // Each call instantiates a fresh panel from the field script stored for the story panel
        // prefab, so earlier panels play no part in the next run.
        GameObject go = Object.Instantiate(GameHost.BuildPrefab("StoryActionShowPanel", GameHost.FieldScripts["GamePanel.pfb_storyShowPanel"]));
        var panel = go.GetComponent<StoryActionShowPanel>();
        // Index 0 starts review at the first action of the list.
        panel.StartReview(StoryData.loadStory("9001"), 0);
        TestGame.Frames(0.1f);
        return panel;
    }

    // Holds the rocker tilted fully (and past its rim) toward dir for the given time.
    static void Walk(StoryActionShowPanel panel, float x, float y, float seconds)
    {
        panel.m_touchPanel.OnPointerDown(new PointerEventData(null) { position = Vector2.zero });
        // The drag is the direction times 300 from a press at the origin. For (1, 0) it lands at
        // (300, 0), and for (1, -1) at (300, -300), so every Walk asks for a full tilt in that
        // direction.
        panel.m_touchPanel.OnDrag(new PointerEventData(null) { position = new Vector2(x, y) * 300 });
        TestGame.Frames(seconds);
        // The release stops the rocker, so later Frames calls move nothing until the next Walk;
        // the test at 205–214 depends on this.
        panel.m_touchPanel.OnPointerUp(new PointerEventData(null));
    }

    // The step that plays now, as the panel logs it.
    static string Playing()
    {
        string log = TestGame.Log;
        // The marker "Action Start==>desc:" is 20 characters long, and LastIndexOf picks the
        // latest entry. If the log holds no entry, at becomes 19 and the cut starts inside
        // unrelated text.
        int at = log.LastIndexOf("Action Start==>desc:") + 20;
        // The desc runs up to the next "   type:". If none follows, the computed length is
        // negative and Substring throws.
        return log.Substring(at, log.IndexOf("   type:", at) - at);
    }

    /// <summary>
    /// Splitting yields one more piece than there are matches. For example, "xaxa" split on "a"
    /// gives three pieces, so the count is 2.
    /// </summary>
    static int Count(string text, string part) { return text.Split(part).Length - 1; }

    /// <summary>
    /// The delay's desc is what Playing reports while the branch runs. The default of 100 s keeps a
    /// branch showing for the rest of a test, while a 0.5 s branch ends before the tests' 0.6 s
    /// waits are over.
    /// </summary>
    static SE_actionCombin Branch(string desc, double seconds = 100)
    {
        var c = new SE_actionCombin();
        c.pActions.Add(new SE_actionDelay { desc = desc, delayTime = seconds });
        return c;
    }

    static SE_selectionInfo Item(int uuid, string text, float x, float y, SE_Config.itemState state = SE_Config.itemState.state_enable)
    {
        // Every item is 60 by 60 and centred at (x, y), with state_enable unless a state is given.
        // Tests later find the item's object by this uuid.
        return new SE_selectionInfo { uuid = uuid, m_text = text, m_pos = new FVector2(x, y), m_size = new FVector2(60, 60), m_itemState = state };
    }

    // A decoration that stops the player and hides what lies behind it.
    static SE_selectionInfo Wall(int uuid, float x, float y, float w, float h)
    {
        // The wall starts as a disabled item with empty text and is then resized. The distance
        // relation marked as an obstacle is what makes it stop the player.
        SE_selectionInfo wall = Item(uuid, "", x, y, SE_Config.itemState.state_disable);
        wall.m_size = new FVector2(w, h);
        wall.m_relations.Add(new SE_relationDistance { m_minDis = 10, m_bObstacle = true });
        return wall;
    }

    static SE_actionConnectText Connect(params SE_selectionInfo[] errorItems)
    {
        // The error branch lasts 0.5 s and the right branch 100 s. A sits at +200 and B at -200 on
        // either side of the player's start, and taking A first, then B, is the order that
        // succeeds.
        var action = new SE_actionConnectText { desc = "connect", m_errorAction = Branch("error", 0.5), m_rightAction = Branch("right") };
        action.m_player.m_size = new FVector2(60, 60);
        action.m_title.uuid = 1001;
        action.m_items.Add(Item(1002, "A", 200, 0));
        action.m_items.Add(Item(1003, "B", -200, 0));
        // Any extra items passed in become the step's error items, placed after A and B.
        action.m_errorItems.AddRange(errorItems);
        return action;
    }

    /// <summary>
    /// A null result is how the tests tell that an item is gone, because it was taken or because
    /// its step ended.
    /// </summary>
    static as_selectionItem Selection(StoryActionShowPanel panel, int uuid) { return panel.SelectObject<as_selectionItem>(uuid); }

    [Fact]
    public void ConnectTextTakesTheRightItemsInOrder()
    {
        StoryActionShowPanel panel = Play(Connect());
        Assert.NotNull(panel.m_player);
        Walk(panel, 1, 0, 1);      // 30 frames of 5 units: onto A at 200
        // The extra 0.1 s lets the title catch up with the item just taken.
        TestGame.Frames(0.1f);
        Assert.Equal("A", TestGame.Find<as_loopTitleItem>().m_text.text);
        // A taken item leaves the scene, while the step keeps playing until B is taken as well.
        Assert.Null(Selection(panel, 1002));
        Assert.Equal("connect", Playing());

        Walk(panel, -1, 0, 2);     // back over the start onto B at -200
        TestGame.Frames(0.1f);
        Assert.Equal("right", Playing());
        // Once the step ends, both the player and the last item are gone.
        Assert.True(panel.m_player == null && Selection(panel, 1003) == null);
        // Each test ends by checking that TestGame logged no errors along the way.
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void ConnectTextOutOfOrderOrOnAWrongItemRunsTheErrorActionThenTheStepAgain()
    {
        // C sits straight above the start at (0, 200), as an error item.
        StoryActionShowPanel panel = Play(Connect(Item(1004, "C", 0, 200)));
        // 30 frames at 5 units is 150 units to the left, which reaches B at -200.
        Walk(panel, -1, 0, 1);     // B first
        // 2 s is 300 units, which takes the player from -150 to 150, onto A.
        Walk(panel, 1, 0, 2);      // then A: out of order
        Assert.Equal("error", Playing());
        // 0.6 s outlasts the error branch's 0.5 s delay, so the step plays again.
        TestGame.Frames(0.6f);
        Assert.Equal("connect", Playing());
        // A restart clears the letters collected so far.
        Assert.Equal("", TestGame.Find<as_loopTitleItem>().m_text.text);

        Walk(panel, 0, 1, 1);      // onto the wrong item C
        Assert.Equal("error", Playing());
        TestGame.Frames(0.6f);
        // There are three starts: the first one and one restart after each of the two errors.
        Assert.Equal(3, Count(TestGame.Log, "Action Start==>desc:connect"));
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void SingleAnswerRunsTheActionOfTheRightItemTouchedAndTheErrorActionOnAWrongOne()
    {
        // There is no right action here, and each right item carries its own branch instead.
        var action = new SE_actionSingleAnswer { desc = "single", m_errorAction = Branch("error", 0.5) };
        action.m_items.Add(Item(1002, "A", 200, 0));
        action.m_items.Add(Item(1003, "B", -200, 0));
        action.m_items[0].m_action = Branch("took A");
        action.m_items[1].m_action = Branch("took B");
        action.m_errorItems.Add(Item(1004, "C", 0, 200));
        StoryActionShowPanel panel = Play(action);

        Walk(panel, 0, 1, 1);
        Assert.Equal("error", Playing());
        TestGame.Frames(0.6f);
        // After the error branch, the same step plays again, with the player able to walk from the
        // start.
        Assert.Equal("single", Playing());
        Walk(panel, -1, 0, 1);
        Assert.Equal("took B", Playing());
        // A was never touched, yet it is gone once the step has moved on to B's branch.
        Assert.Null(Selection(panel, 1002));
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void MutipleAnswerTakesTheRightItemsInAnyOrderAndFailsOnceAFullSetHoldsAWrongOne()
    {
        var action = new SE_actionMutipleAnswer { desc = "multiple", m_errorAction = Branch("error", 0.5), m_rightAction = Branch("right") };
        action.m_player.m_size = new FVector2(60, 60);
        action.m_title.uuid = 1001;
        action.m_items.Add(Item(1002, "A", 200, 0));
        action.m_items.Add(Item(1003, "B", -200, 0));
        action.m_errorItems.Add(Item(1004, "C", 0, 200));
        StoryActionShowPanel panel = Play(action);

        Walk(panel, 0, 1, 1);      // C: a wrong pick counts, but the set is not full yet
        Assert.Equal("multiple", Playing());
        Assert.Equal("C", TestGame.Find<as_loopTitleItem>().m_text.text);
        // The pick list now holds C and A. The step has two right items, so two picks make a full
        // set, and because it holds C the set is wrong.
        Walk(panel, 1, -1, 1.4f);  // then A fills the set: wrong
        Assert.Equal("error", Playing());

        TestGame.Frames(0.6f);
        // This walk reaches B at -200 only if the restart put the player back at the start with an
        // empty set.
        Walk(panel, -1, 0, 1);     // B, then A: right in any order
        Assert.Equal("B", TestGame.Find<as_loopTitleItem>().m_text.text);
        // 2.5 s is 375 units from -150, which passes the start and reaches A at 200.
        Walk(panel, 1, 0, 2.5f);
        Assert.Equal("right", Playing());
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void SingleSelectShowsButtonsAndAClickGoesOnWithItsAction()
    {
        var action = new SE_actionSingleSelect { desc = "select" };
        action.m_items.Add(Item(1002, "Yes", 0, 100));
        action.m_items.Add(Item(1003, "No", 0, -100));
        action.m_items[0].m_action = Branch("yes");
        StoryActionShowPanel panel = Play(action, new SE_actionDelay { desc = "after", delayTime = 100 });
        // With buttons there is no player, so the touch panel is hidden for this step.
        Assert.False(panel.m_touchPanel.gameObject.activeSelf);
        as_buttonItem no = panel.SelectObject<as_buttonItem>(1003);
        Assert.Equal("No", no.m_text.text);
        // The button stands at the item's m_pos.
        Assert.Equal(new Vector2(0, -100), no.RT.anchoredPosition);

        no.OnClicked();            // no action of its own: the story goes on
        TestGame.Frames(0.1f);
        Assert.Equal("after", Playing());
        // Both buttons are gone once the click ends the step; the comparison with null relies on
        // Unity's check for destroyed objects.
        Assert.True(no == null && panel.SelectObject<as_buttonItem>(1002) == null);

        // Play rewrites story 9001 with the select step only, so Yes is tested on a fresh panel.
        panel = Play(action);
        panel.SelectObject<as_buttonItem>(1002).OnClicked();
        // No frames are run first: the click starts Yes's branch at once.
        Assert.Equal("yes", Playing());
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void PlayerIsPlacedFromItsInfoAndTheRockerWalksItInsideItsArea()
    {
        SE_actionConnectText action = Connect();
        action.m_player.m_pos = new FVector2(100, 50);
        action.m_player.m_areaLT = new FVector2(-300, 250);
        action.m_player.m_areaRB = new FVector2(300, -150);
        action.m_player.m_moveSpeed = 10;
        StoryActionShowPanel panel = Play(action);
        // The player starts at its m_pos, and its collider takes the 60 by 60 size set in Connect.
        Assert.Equal(new Vector2(100, 50), panel.m_player.RT.anchoredPosition);
        Assert.Equal(new Vector2(60, 60), panel.m_player.m_collider.size);
        Assert.Equal("player", panel.m_player.m_image.texture.name);
        // The area's centre is the midpoint of m_areaLT and m_areaRB, (0, 50), and its size is
        // their span, 600 by 400.
        Assert.Equal(new Vector2(0, 50), panel.m_playerArea.RT.anchoredPosition);
        Assert.Equal(new Vector2(600, 400), panel.m_playerArea.RT.sizeDelta);

        Walk(panel, 0, 1, 1);      // 10 units a frame, stopped by the top of the area
        // 30 frames at 10 units would reach 350, but the player's position, not its edge, is held
        // at the area's top, 250.
        Assert.Equal(new Vector2(100, 250), panel.m_player.RT.anchoredPosition);
        // The tolerance allows for a fade already under way.
        Assert.Equal(1f, panel.m_playerArea.m_top.color.a, 1);
        TestGame.Frames(2);        // the frame shows on touching the edge, then fades
        Assert.Equal(0f, panel.m_playerArea.m_top.color.a);

        panel.m_touchPanel.OnPointerDown(new PointerEventData(null) { position = Vector2.zero });
        panel.m_touchPanel.OnDrag(new PointerEventData(null) { position = new Vector2(0, -72) });
        TestGame.Frames(1);        // half tilt: half speed
        // Half tilt gives 5 units a frame, so 30 frames take the player 150 down, from 250 to 100.
        Assert.Equal(new Vector2(100, 100), panel.m_player.RT.anchoredPosition);
        panel.m_touchPanel.OnDrag(new PointerEventData(null) { position = new Vector2(0, -40) });
        TestGame.Frames(1);        // inside the rocker's dead zone: no move
        Assert.Equal(new Vector2(100, 100), panel.m_player.RT.anchoredPosition);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void PlayerOfAMovingAreaScrollsTheSceneAtTheEdgeAndObstaclesStopIt()
    {
        SE_actionConnectText action = Connect();
        // With m_areaMove set, reaching the area's edge moves the content instead of the player.
        action.m_player.m_areaMove = true;
        action.m_player.m_areaLT = new FVector2(-100, 100);
        action.m_player.m_areaRB = new FVector2(100, -100);
        StoryActionShowPanel panel = Play(action);
        Walk(panel, 1, 0, 1);      // 150 units: 100 walked, 50 scrolled
        Assert.Equal(new Vector2(100, 0), panel.m_player.RT.anchoredPosition);
        // The content shifts opposite to the walk, by the 50 units the player could not cover.
        Assert.Equal(new Vector2(-50, 0), panel.m_SelectionContent.anchoredPosition);
        TestGame.Frames(0.1f);     // the item at 200 is now at 150 on the screen, and reached
        Assert.Equal("A", TestGame.Find<as_loopTitleItem>().m_text.text);

        // The wall is centred at (0, 150) and is 200 by 60, so its lower edge lies at 120.
        panel = Play(Connect(Wall(1004, 0, 150, 200, 60)));
        Walk(panel, 0, 1, 1);      // the wall's edge at 120, less its distance 10, less half the player
        Assert.Equal(new Vector2(0, 80), panel.m_player.RT.anchoredPosition);
        // Walking diagonally into the wall keeps y at 80 while x keeps growing.
        Walk(panel, 1, 1, 1);      // along the wall
        Assert.Equal(80, panel.m_player.RT.anchoredPosition.y, 0);
        // The player has slid past the wall's half width of 100.
        Assert.True(panel.m_player.RT.anchoredPosition.x > 100);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void InfoItemShowsItsTextUntilThePlayerLeavesAndARefusedItemShowsItsLock()
    {
        // The info item sits at (150, 0) and carries a note in m_info.
        SE_selectionInfo info = Item(1004, "?", 150, 0, SE_Config.itemState.state_info);
        info.m_info = "a note";
        // The refused item sits below the start at (0, -150).
        SE_actionConnectText action = Connect(info, Item(1005, "x", 0, -150, SE_Config.itemState.state_refuse));
        // A is moved out to 400 so that walking right meets the info item first.
        action.m_items[0].m_pos = new FVector2(400, 0);
        var title = new SE_actionTitle { desc = "title" };
        title.m_title.m_text = "Find the words";
        // The title step plays before the connect step and sets the text that the note replaces.
        StoryActionShowPanel panel = Play(title, action);
        Text titleText = panel.m_titleItem.m_title.m_text;

        // 21 frames at 5 units is 105, which brings the player's edge at 135 over the info item's
        // edge at 120.
        Walk(panel, 1, 0, 0.7f);
        TestGame.Frames(1);
        Assert.Equal("a note", titleText.text);
        Assert.True(panel.m_popItem.activeSelf);
        // The pop-up is placed at the info item's position.
        Assert.Equal(new Vector2(150, 0), panel.m_popItem.GetComponent<RectTransform>().anchoredPosition);

        Walk(panel, -1, 0, 1);     // more than 60 + 20 + 60 away from it
        TestGame.Frames(1);
        // Leaving the item restores the title step's text and hides the pop-up.
        Assert.Equal("Find the words", titleText.text);
        Assert.False(panel.m_popItem.activeSelf);

        Assert.False(Selection(panel, 1005).m_lock.activeSelf);
        Walk(panel, 1, -1, 1);
        // Touching a refused item shows its lock, and the step goes on without an error.
        Assert.True(Selection(panel, 1005).m_lock.activeSelf);
        Assert.Equal("connect", Playing());
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void FogShowsWhereAnObstacleHidesItFromThePlayer()
    {
        // The state_miwu item at (0, 300) lies straight behind the wall as seen from the start.
        StoryActionShowPanel panel = Play(Connect(Wall(1004, 0, 150, 200, 60), Item(1005, "", 0, 300, SE_Config.itemState.state_miwu)));
        Text fog = Selection(panel, 1005).m_text;
        // Its collider is off, so the player can never take it.
        Assert.False(Selection(panel, 1005).m_collider.enabled);
        Assert.Equal(1f, fog.crossFadeAlpha);      // behind the wall
        Walk(panel, 1, 0, 1.6f);                   // 240: the line still meets the wall at its top
        // The 0.6 s waits let the item's alpha settle before it is read.
        TestGame.Frames(0.6f);
        Assert.Equal(1f, fog.crossFadeAlpha);
        Walk(panel, 1, 0, 0.2f);                   // 270: a clear line to it
        TestGame.Frames(0.6f);
        Assert.Equal(0f, fog.crossFadeAlpha);
        // Walking back left 150, to x 120, puts the wall between them again.
        Walk(panel, -1, 0, 1);
        TestGame.Frames(0.6f);
        Assert.Equal(1f, fog.crossFadeAlpha);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void SentryThatSeesThePlayerWarnsAndFreezesItThenRunsTheErrorAction()
    {
        StoryActionShowPanel panel = Play(Connect(Wall(1004, 0, 150, 200, 60), Item(1005, "", 0, 300, SE_Config.itemState.state_gangshao)));
        Walk(panel, 1, 0, 1.6f);   // hidden behind the wall
        Assert.Equal(0, Warnings(panel));
        // A full second would take the player from 240 to 390, but it stops at 255, where it is
        // seen.
        Walk(panel, 1, 0, 1);      // seen at 255, and frozen there
        Assert.Equal(new Vector2(255, 0), panel.m_player.RT.anchoredPosition);
        // Seeing the player puts up two warning images, while the step itself keeps playing.
        Assert.Equal(2, Warnings(panel));
        Assert.Equal("connect", Playing());
        TestGame.Frames(2.3f);     // 3 s after it saw the player
        Assert.Equal("error", Playing());
        // The warnings are cleared once the error branch runs.
        Assert.Equal(0, Warnings(panel));
        TestGame.AssertNoErrors();
    }

    static int Warnings(StoryActionShowPanel panel)
    {
        // Without includeInactive, only active warning images are counted.
        return panel.GetComponentsInChildren<Image>().Count(i => i.name.StartsWith("pfb_warning"));
    }

    [Fact]
    public void WallHidesTheItemsItCovers()
    {
        // The state_pingbi item at (230, 0) overlaps A at 200.
        StoryActionShowPanel panel = Play(Connect(Item(1004, "", 230, 0, SE_Config.itemState.state_pingbi)));
        Assert.False(Selection(panel, 1002).gameObject.activeSelf);
        // B, which it does not cover, stays shown, while the covering item's own collider is off.
        Assert.True(Selection(panel, 1003).gameObject.activeSelf);
        Assert.False(Selection(panel, 1004).m_collider.enabled);
        // 1.5 s is 225 units, which puts the player where A stood. The title stays empty, so a
        // hidden item cannot be taken.
        Walk(panel, 1, 0, 1.5f);   // over where A was
        Assert.Equal("", TestGame.Find<as_loopTitleItem>().m_text.text);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void RelationsFadeAnItemByThePlayersDistanceAndPushItAway()
    {
        SE_selectionInfo faded = Item(1004, "far", 300, 150, SE_Config.itemState.state_disable);
        // Alpha runs from 1 at distance 0 down to 0 at 200.
        faded.m_relations.Add(new SE_relationAlpha { m_minDis = 0, m_minAlpha = 1, m_maxDis = 200, m_maxAlpha = 0 });
        SE_selectionInfo pushed = Item(1005, "pushed", 0, 100, SE_Config.itemState.state_disable);
        // The pushed item keeps at least 100 units from the player.
        pushed.m_relations.Add(new SE_relationDistance { m_minDis = 100 });
        SE_actionConnectText action = Connect(faded, pushed);
        // A is moved to 600 so that the walks below never reach it.
        action.m_items[0].m_pos = new FVector2(600, 0);
        StoryActionShowPanel panel = Play(action);
        Text fadedText = Selection(panel, 1004).m_text;
        RectTransform pushedRT = Selection(panel, 1005).RT;
        // The faded item at (300, 150) starts more than 200 units from the player.
        Assert.Equal(0f, fadedText.color.a);      // more than 200 away
        // 100 * 100 / 70 is about 142.857.
        Assert.Equal(100 * 100 / 70f, pushedRT.anchoredPosition.y, 3);   // its edge was 70 away

        Walk(panel, 0, 1, 1);      // up to 150, pushing it ahead
        Assert.Equal(0, pushedRT.anchoredPosition.x);
        // The pushed item's lower edge stays between 100 and 105 above the player's centre.
        Assert.InRange(pushedRT.anchoredPosition.y - 30 - 150, 100, 105);
        Walk(panel, 1, 0, 1);      // 120 away: 0.6 of the way from 1 to 0
        Assert.Equal(0.4f, fadedText.color.a, 3);
        Walk(panel, 1, 0, 1);      // inside it
        Assert.Equal(1f, fadedText.color.a);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void FinishTimeCountsDownThenFailsOrFinishesTheStep()
    {
        SE_actionConnectText action = Connect();
        // The step is given 3 s, and when they run out the step fails.
        action.m_finishTime = new SE_FinishTime { m_type = SE_Config.FinishType.failed, m_time = 3 };
        StoryActionShowPanel panel = Play(action);
        TestGame.Frames(0.4f);
        Assert.True(panel.m_finishTimeText.gameObject.activeSelf);
        // The text begins with the localised "timeleft" string.
        Assert.StartsWith(CxLanguage.CxLanguage.Instance.GetUIText("timeleft"), panel.m_finishTimeText.text);
        // After the 0.1 s in Play and the 0.4 s here, about 2.5 s remain, so the text ends in 2:4
        // or 2:5 and one more digit.
        Assert.Matches(@"\D2:[45]\d$", panel.m_finishTimeText.text);
        // The full 3 s are now over, so the error branch runs and the timer text is hidden.
        TestGame.Frames(2.6f);
        Assert.Equal("error", Playing());
        Assert.False(panel.m_finishTimeText.gameObject.activeSelf);
        TestGame.Frames(0.6f);
        Assert.Equal("connect", Playing());

        // With finish, running out of time ends the step as if it had been solved.
        action.m_finishTime.m_type = SE_Config.FinishType.finish;
        Play(action);
        TestGame.Frames(3);
        Assert.Equal("right", Playing());

        // This shares the same finish time object, whose type is now finish.
        var single = new SE_actionSingleAnswer { desc = "single", m_finishTime = action.m_finishTime };
        single.m_items.Add(Item(1002, "A", 200, 0));
        single.m_items[0].m_action = Branch("took A");
        Play(single);
        TestGame.Frames(3);
        // Though the player never moved, the step ran A's branch when time was up.
        Assert.Equal("took A", Playing());
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void LoopTitleScrollsATextWiderThanItsBox()
    {
        SE_actionConnectText action = Connect();
        // The title box is 100 wide.
        action.m_title.m_size = new FVector2(100, 40);
        action.m_items[1].m_text = "Bramble";
        // A third right item far above keeps the step going after A and B, so the title can be
        // watched.
        action.m_items.Add(Item(1004, "C", 0, 400));
        StoryActionShowPanel panel = Play(action);
        RectTransform text = TestGame.Find<as_loopTitleItem>().m_text.rectTransform;
        Walk(panel, 1, 0, 1);
        TestGame.Frames(0.1f);     // "A", 30 wide, fits: it stands at minus its width
        Assert.Equal(-30, text.anchoredPosition.x);
        Walk(panel, -1, 0, 2);
        TestGame.Frames(0.1f);     // "ABramble", 240 wide: scrolls at 100 a second
        float x = text.anchoredPosition.x;
        TestGame.Frames(1);
        // One second of frames moves the text 100 to the left, within one decimal.
        Assert.Equal(x - 100, text.anchoredPosition.x, 1);
        TestGame.Frames(2.5f);     // past 100 + 240 to the left it starts again at 0
        Assert.InRange(text.anchoredPosition.x, -100, 0);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void GeometryTheRulesRestOn()
    {
        // A closed 5-point box, as the items give it: x -30..30, y 120..180.
        Vector2[] box = { new Vector2(-30, 180), new Vector2(-30, 120), new Vector2(30, 120), new Vector2(30, 180), new Vector2(-30, 180) };
        // The results read here are 0 for inside, 1 for on the outline and 2 for outside.
        Assert.Equal(0, CxMath2D.insidepolygon(box, new Vector2(0, 150)));
        Assert.Equal(1, CxMath2D.insidepolygon(box, new Vector2(30, 150)));
        Assert.Equal(1, CxMath2D.insidepolygon(box, new Vector2(-30, 120)));
        Assert.Equal(2, CxMath2D.insidepolygon(box, new Vector2(-60, 120)));   // in line with an edge
        Assert.Equal(2, CxMath2D.insidepolygon(box, new Vector2(0, 181)));

        // Each true case touches the box: crossing it, lying wholly inside, entering it, or
        // meeting the corner at (30, 120).
        Assert.True(CxMath2D.intersect(new Vector2(0, 0), new Vector2(0, 300), box));      // across
        Assert.True(CxMath2D.intersect(new Vector2(-10, 130), new Vector2(10, 170), box)); // inside
        Assert.True(CxMath2D.intersect(new Vector2(60, 90), new Vector2(0, 150), box));    // into it
        Assert.True(CxMath2D.intersect(new Vector2(0, 90), new Vector2(60, 150), box));    // grazing a corner
        // The line x = 40 passes to the right of the box's edge at 30.
        Assert.False(CxMath2D.intersect(new Vector2(40, 0), new Vector2(40, 300), box));

        // The result is the distance to the nearest point of the outline, and near is that point:
        // (0, 80) is 40 below the bottom edge at y 120.
        Assert.Equal(40, CxMath2D.ptopointset(box, new Vector2(0, 80), out Vector2 near), 4);
        Assert.Equal(new Vector2(0, 120), near);
        // The nearest point of (60, 80) is the corner at (30, 120), at sqrt(30² + 40²) = 50.
        Assert.Equal(50, CxMath2D.ptopointset(box, new Vector2(60, 80), out near), 4);
        Assert.Equal(new Vector2(30, 120), near);
        // From inside, the distance is still positive: 10 to the right edge at x 30.
        Assert.Equal(10, CxMath2D.ptopointset(box, new Vector2(20, 150), out near), 4);  // from inside

        Vector2 p1 = Vector2.zero, p2 = Vector2.zero;
        var line = new CxMath2D.LINE(new CxMath2D.LINESEG(Vector2.zero, new Vector2(300, 400)));
        // The line through (300, 400) runs along a 3-4-5 direction, so the circle of radius 144
        // around the origin meets it at x = ±144 * 3 / 5 = ±86.4.
        Assert.Equal(2, CxMath2D.clpoint(Vector2.zero, 144, line.a, line.b, line.c, ref p1, ref p2));
        // The points are sorted and rounded because their order and the float error are not fixed.
        Assert.Equal(new[] { -86.4f, 86.4f }, new[] { p1.x, p2.x }.OrderBy(v => v).Select(v => (float)System.Math.Round(v, 3)));

        Vector2[] wall = { new Vector2(0, 0), new Vector2(0, 10), new Vector2(10, 10), new Vector2(10, 0) };
        // The results read here are 0 for a triangle wholly inside, 2 for one across the bottom
        // edge and 3 for a square well apart.
        Assert.Equal(0, CxMath2D.polygonRelation(box, new[] { new Vector2(-1, 150), new Vector2(1, 150), new Vector2(0, 151) }));
        Assert.Equal(2, CxMath2D.polygonRelation(box, new[] { new Vector2(20, 110), new Vector2(40, 110), new Vector2(40, 130) }));
        Assert.Equal(3, CxMath2D.polygonRelation(box, wall));
    }
}
