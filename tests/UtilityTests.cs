/*
 * Exercises the game's utility classes one test at a time: HttpHelper against a local
 * HttpListener, EventDispatcher's listener rules, UGFileUtil's paths, files and hashes, the string
 * helpers of Util, GFunc and LogUitl, BezierMove and ChainRotation, FontInstance, and several
 * small UI components. Each test calls TestGame.Open first and advances game time only through
 * TestGame.Frames. The HTTP test polls with FramesUntil, because the helper calls back on a later
 * frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UtilityTests
{
    // A small server on 127.0.0.1: /hello answers "hello", /echo answers the posted body, the rest 404.
    sealed class Server : IDisposable
    {
        readonly HttpListener m_http = new HttpListener();
        public readonly string Url;
        public int Served;

        /// <summary>
        /// Asks the OS for a free port by binding a TcpListener to port 0, then frees it and gives
        /// the port to the HttpListener.
        /// </summary>
        public Server()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            m_http.Prefixes.Add(Url);
            m_http.Start();
            // The serving loop runs in the background and is not awaited; it ends when Dispose
            // closes the listener.
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (m_http.IsListening)
            {
                HttpListenerContext c;
                // Once the listener is closed, the pending GetContextAsync throws and the loop
                // returns.
                try { c = await m_http.GetContextAsync(); } catch (Exception) { return; }
                // Only /hello and /echo have a body; any other path leaves body null, which picks
                // 404 and the fixed text below.
                string body = c.Request.Url.AbsolutePath == "/hello" ? "hello"
                    : c.Request.Url.AbsolutePath == "/echo" ? new StreamReader(c.Request.InputStream).ReadToEnd() : null;
                c.Response.StatusCode = body == null ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "no such page");
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
                // Counted only after the response is closed, and with Interlocked because the test
                // thread reads it while this loop runs.
                Interlocked.Increment(ref Served);
            }
        }

        public void Dispose() { m_http.Close(); }
    }

    // Runs frames until the condition holds (the request is done on another thread), at most 5 s.
    static void FramesUntil(Func<bool> done)
    {
        // Each pass runs 1/30 s of game time and sleeps 10 ms, so 500 passes give the request at
        // least 5 s of real time; the loop stops early once done holds.
        for (int i = 0; i < 500 && !done(); i++) { TestGame.Frames(1 / 30f); Thread.Sleep(10); }
    }

    [Fact]
    public void HttpHelperGetsAndPostsAndCallsBackWithTheBodyOrTheError()
    {
        TestGame.Open();
        using (var server = new Server())
        {
            var results = new List<string>();
            // Each callback becomes one string of the success flag, the text and the passed
            // object, such as "True hello a".
            Action<bool, string, string> back = (ok, text, obj) => results.Add(ok + " " + text + " " + obj);
            HttpHelper.Instance().HttpGet(server.Url + "hello", back, "a");
            Assert.Empty(results);    // it calls back on a later frame
            FramesUntil(() => results.Count == 1);
            HttpHelper.Instance().HttpPost(server.Url + "echo", Encoding.UTF8.GetBytes("posted"), back, "b");
            FramesUntil(() => results.Count == 2);
            HttpHelper.Instance().HttpGet(server.Url + "missing", back, "c");
            FramesUntil(() => results.Count == 3);
            // A 404 comes back as false with the status and reason as the text, not the page body.
            Assert.Equal(new[] { "True hello a", "True posted b", "False 404 Not Found c" }, results);

            // This request is stopped at once; the test waits until the server has served it as
            // the fourth request, and no callback follows.
            Coroutine stopped = HttpHelper.Instance().HttpPost(server.Url + "echo", Encoding.UTF8.GetBytes("x"), back);
            HttpHelper.Instance().StopHttpRespone(stopped);
            FramesUntil(() => server.Served == 4);
            // Extra frames give any late callback time to appear before the count is checked.
            TestGame.Frames(0.2f);
            Assert.Equal(3, results.Count);
        }
    }

    /// <summary>
    /// A component, so destroying its object shows how the dispatcher treats listeners whose target
    /// is gone.
    /// </summary>
    class Listener : MonoBehaviour
    {
        public int calls;
        public void On() { calls++; }
    }

    [Fact]
    public void EventDispatcherCallsListenersOfZeroToThreeArgumentsUntilRemoved()
    {
        TestGame.Open();
        var got = new List<string>();
        EventHandler h0 = () => got.Add("none");
        EventHandler<string> h1 = s => got.Add(s);
        EventHandler<int, string> h2 = (i, s) => got.Add(i + s);
        EventHandler<int, int, int> h3 = (a, b, c) => got.Add("sum " + (a + b + c));
        EventDispatcher.AddListener(EventName.EV_LangChanged, h0);
        EventDispatcher.AddListener(EventName.EV_SEBaseItemTouchDown, h1);
        EventDispatcher.AddListener(EventName.EV_EditorLangChanged, h2);
        EventDispatcher.Broadcast(EventName.EV_LangChanged);
        EventDispatcher.Broadcast(EventName.EV_SEBaseItemTouchDown, "one");
        EventDispatcher.Broadcast(EventName.EV_EditorLangChanged, 2, "two");
        EventDispatcher.RemoveListener(EventName.EV_LangChanged, h0);
        EventDispatcher.AddListener(EventName.EV_LangChanged, h3);    // the name is free again
        // Three ints add "sum 6"; the argumentless broadcast on the same name reaches no listener,
        // as the expected list shows.
        EventDispatcher.Broadcast(EventName.EV_LangChanged, 1, 2, 3);
        EventDispatcher.Broadcast(EventName.EV_LangChanged);
        EventDispatcher.RemoveListener(EventName.EV_LangChanged, h3);
        EventDispatcher.RemoveListener(EventName.EV_SEBaseItemTouchDown, h1);
        EventDispatcher.RemoveListener(EventName.EV_EditorLangChanged, h2);
        // After removal nothing is called, so the list ends at "sum 6".
        EventDispatcher.Broadcast(EventName.EV_SEBaseItemTouchDown, "gone");
        Assert.Equal(new[] { "none", "one", "2two", "sum 6" }, got);
    }

    [Fact]
    public void EventDispatcherIgnoresAMismatchedSignatureDefersANestedBroadcastAndDropsDestroyedListeners()
    {
        TestGame.Open();
        var got = new List<string>();
        // This listener broadcasts again from inside itself; the expected order, with inner after
        // end outer, shows the nested broadcast waits until the outer one is done.
        EventHandler<string> h1 = s => { got.Add(s); if (s == "outer") EventDispatcher.Broadcast(EventName.EV_SEBaseItemTouchDown, "inner"); got.Add("end " + s); };
        EventHandler<int> wrong = i => got.Add("int " + i);
        EventDispatcher.AddListener(EventName.EV_SEBaseItemTouchDown, h1);
        EventDispatcher.AddListener(EventName.EV_SEBaseItemTouchDown, wrong);
        // Nothing from this int broadcast appears in the list: neither the string listener nor the
        // int one records it.
        EventDispatcher.Broadcast(EventName.EV_SEBaseItemTouchDown, 5);
        EventDispatcher.RemoveListener(EventName.EV_SEBaseItemTouchDown, wrong);
        EventDispatcher.Broadcast(EventName.EV_SEBaseItemTouchDown, "outer");
        Assert.Equal(new[] { "outer", "end outer", "inner", "end inner" }, got);
        EventDispatcher.RemoveListener(EventName.EV_SEBaseItemTouchDown, h1);

        Listener listener = new GameObject("listener").AddComponent<Listener>();
        EventDispatcher.AddListener(EventName.EV_LangChanged, listener.On);
        EventDispatcher.Broadcast(EventName.EV_LangChanged);
        // After the destroy the next broadcast does not call On, so calls stays at 1.
        UnityEngine.Object.DestroyImmediate(listener.gameObject);
        EventDispatcher.Broadcast(EventName.EV_LangChanged);
        Assert.Equal(1, listener.calls);
        EventDispatcher.AddListener<string>(EventName.EV_LangChanged, h1);    // the dropped listener freed the name
        EventDispatcher.Broadcast(EventName.EV_LangChanged, "free");
        EventDispatcher.RemoveListener<string>(EventName.EV_LangChanged, h1);
        Assert.Equal("end free", got[got.Count - 1]);

        // An exception in a listener comes out of Broadcast; the lines after it check that a
        // listener of that name still runs right away.
        EventHandler<string> bad = s => throw new InvalidOperationException(s);    // a listener that throws
        EventDispatcher.AddListener<string>(EventName.EV_LangChanged, bad);
        Assert.Throws<InvalidOperationException>(() => EventDispatcher.Broadcast(EventName.EV_LangChanged, "thrown"));
        EventDispatcher.RemoveListener<string>(EventName.EV_LangChanged, bad);
        EventDispatcher.AddListener<string>(EventName.EV_LangChanged, h1);
        EventDispatcher.Broadcast(EventName.EV_LangChanged, "after");
        EventDispatcher.RemoveListener<string>(EventName.EV_LangChanged, h1);
        Assert.Equal("end after", got[got.Count - 1]);
    }

    [Fact]
    public void UGFileUtilMakesItsPathsAndFoldersAndWritesReadsListsMovesAndHashesFiles()
    {
        TestGame.Open();
        // Clearing the singleton makes it read this test's fresh persistent path.
        TestGame.SetStatic(typeof(UGFileUtil), "_instance", null);
        // Paths are compared with forward slashes and a trailing slash.
        string root = Application.persistentDataPath.Replace("\\", "/") + "/";
        Assert.Equal(root, UGFileUtil.instance.writablePath());
        Assert.Equal(root + "Texture/a.png", UGFileUtil.TexturePath("a.png"));
        Assert.True(UGFileUtil.exitDir(UGFileUtil.VideoPath()));
        Assert.Equal(Path.Combine(Application.streamingAssetsPath, "assetbundles/b"), UGFileUtil.AssetBundlePath("b"));
        UGFileUtil.writeBytes(root + "assetbundles/b", new byte[] { 1, 2, 3 });
        Assert.Equal("file://" + root + "/assetbundles/b", UGFileUtil.AssetBundlePath("b"));
        Assert.True(UGFileUtil.exit(UGFileUtil.AssetBundlePath("b")));
        Assert.Equal(new byte[] { 1, 2, 3 }, UGFileUtil.readBytes(root + "assetbundles/b"));

        string dir = UGFileUtil.pathCat(root + "//", "data");
        Assert.True(UGFileUtil.createdir(dir + "/sub"));
        UGFileUtil.writeData(dir + "/a.txt", "abc");
        UGFileUtil.writeLine(dir + "/a.txt", "more");
        // Writing "abc" and then the line "more" leaves both as text lines, each ending in a
        // newline.
        Assert.Equal("abc\nmore\n", UGFileUtil.readData(dir + "/a.txt"));
        UGFileUtil.writeBytes(dir + "/sub/b.bytes", new byte[1000]);
        Assert.Equal(1000, UGFileUtil.readBytes(dir + "/sub/b.bytes").Length);
        UGFileUtil.rename(dir, "a.txt", "c.txt");
        UGFileUtil.CopyDirectory(dir, root + "copy");
        // The second copy goes over the files of the first without throwing.
        UGFileUtil.CopyDirectory(dir, root + "copy");    // again, over the files copied before
        var files = new List<string>();
        // The pattern takes several masks split by |, and with recursion on the names come back
        // relative to the folder with forward slashes, sub/b.bytes among them.
        UGFileUtil.getAllFiles(root + "copy", true, "*.txt|*.bytes", files);
        Assert.Equal(new[] { "c.txt", "sub/b.bytes" }, files);
        var dirs = new List<string>();
        UGFileUtil.getAllDirs(root, dirs, true);
        Assert.Contains("copy/sub", dirs);
        UGFileUtil.moveFile(dir + "/c.txt", dir + "/d.txt");
        Assert.False(UGFileUtil.exit(dir + "/c.txt"));
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", UGFileUtil.MD5EncryptString("abc"));
        // Hashing the file and hashing its text give the same digest when both take the same flag.
        Assert.Equal(UGFileUtil.MD5EncryptString("abc\nmore\n", false), UGFileUtil.MD5EncryptFile(dir + "/d.txt", false));
        byte[] binary = { 0xFF, 0x00, 0x80 };
        UGFileUtil.writeBytes(dir + "/sub/b.bytes", binary);
        // Bytes that are not valid UTF-8 text, such as 0xFF, still hash to the .NET MD5 of the raw
        // bytes in uppercase hex.
        Assert.Equal(Convert.ToHexString(System.Security.Cryptography.MD5.HashData(binary)), UGFileUtil.MD5EncryptFile(dir + "/sub/b.bytes"));
        Assert.True(UGFileUtil.deleteFile(dir + "/d.txt") && UGFileUtil.deleteDir(root + "copy"));
        Assert.False(UGFileUtil.exit(dir + "/d.txt") || UGFileUtil.exitDir(root + "copy"));

        // what is not there
        Assert.Equal("", UGFileUtil.readData(dir + "/none"));
        // A missing file reads as null bytes, while readData gives an empty string.
        Assert.Null(UGFileUtil.readBytes(dir + "/none"));
        Assert.False(UGFileUtil.exit(""));
        // An empty string hashes to an empty string, not to a digest.
        Assert.Equal("", UGFileUtil.MD5EncryptString(""));
        files.Clear();
        UGFileUtil.getAllFiles(root + "none", true, "", files);
        Assert.Empty(files);
        // A limit of 3 keeps a, b and 中.
        Assert.Equal("ab中", UGFileUtil.GetString("ab中文", 3));

        UGFileUtil.instance.setLocalUserPath("bob");    // a user's own folder
        // The user folder is created and becomes the writable path, and texture paths follow it;
        // an empty name goes back to the root.
        Assert.True(UGFileUtil.exitDir(root + "bob"));
        Assert.Equal(root + "bob/", UGFileUtil.instance.writablePath());
        Assert.Equal(root + "bob/Texture/a.png", UGFileUtil.TexturePath("a.png"));
        UGFileUtil.instance.setLocalUserPath("");
        Assert.Equal(root + "Texture/a.png", UGFileUtil.TexturePath("a.png"));
    }

    [Fact]
    public void UtilSplitsCsvLinesGFuncMarksTextAndLogUitlLogsOrKeepsQuiet()
    {
        TestGame.Open();
        Assert.Equal(new[] { "1", "Chapter 1", "The first chapter" }, Util.SplitCsvLine("1,Chapter 1,The first chapter"));
        // A quoted field keeps its comma, doubled quotes stay doubled, an empty field gives "",
        // and the trailing comma adds an empty last field.
        Assert.Equal(new[] { "a", "b,c", "", "d\"\"e", "" }, Util.SplitCsvLine("a,\"b,c\",,\"d\"\"e\","));
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");    // a decimal comma
        // The round trip must hold under a decimal comma culture, so the writer and the parser
        // agree on the separator.
        Assert.Equal(new Vector3(1.5f, -2.25f, 0), Util.StringToVector3(Util.Vector3ToString(new Vector3(1.5f, -2.25f, 0))));
        Assert.Equal(new Vector2(0.5f, 3), Util.StringToVector2(Util.Vector2ToString(new Vector2(0.5f, 3))));
        // The culture is put back so the rest of the run keeps its own.
        System.Globalization.CultureInfo.CurrentCulture = culture;

        string city = null;
        new GFunc().GetCityNameByJWD("116.4", s => city = s, null);    // one part where two are needed
        // A coordinate of one part gives the callback an empty name.
        Assert.Equal("", city);

        // Alpha 0.5 becomes 7F: 0.5 × 255 = 127.5, written as 127.
        Assert.Equal("<color=#FF00007F>hot</color>", GFunc.StringColor("hot", new Color(1, 0, 0, 0.5f)));
        Assert.Equal("<color=#0A141EFF>x</color>", GFunc.StringColor("x", 10, 20, 30, 255));
        Assert.Equal("<size=40>big</size>", GFunc.StringSize("big", 40));
        // Empty or null text gives an empty string from both helpers.
        Assert.Equal("", GFunc.StringColor("", Color.red) + GFunc.StringSize(null, 1));
        Assert.Equal("Panel", GFunc.NameWithOutClone("Panel(Clone)"));
        Assert.Equal("GameObject_noName", GFunc.NameWithOutClone(""));
        Assert.Equal(typeof(PanelManager), GFunc.GetType("PanelManager"));
        Assert.Null(GFunc.GetType("NoSuchType"));
        // A failed type lookup logs an error naming the type, so this test makes no AssertNoErrors
        // call.
        Assert.Contains("Error: ", TestGame.Log);
        Assert.Contains("get Type failed:NoSuchType", TestGame.Log);

        LogUitl.Log("{0} and {1}", 1, 2);
        // Arguments are formatted into the message, which follows a number and =>.
        Assert.Matches(@"\d=>1 and 2", TestGame.Log);
        // With logging off, none of the three calls prints.
        LogUitl.s_logEnable = false;
        LogUitl.Log("quiet");
        LogUitl.LogWarning("quiet warning");
        LogUitl.Log((object)"quiet object");
        LogUitl.s_logEnable = true;
        Assert.DoesNotContain("quiet", TestGame.Log);
        LogUitl.Log((object)"object");
        Assert.Contains("] object", TestGame.Log);
        LogUitl.LogWarning("loud");
        // Warnings start with "Warning:" and a time before =>.
        Assert.Matches(@"Warning: [\d:.]+=>loud", TestGame.Log);
    }

    [Fact]
    public void BezierMoveCarriesItsTargetAlongTheCurveAndChainRotationTiltsOnStart()
    {
        TestGame.Open();
        BezierMove curve = new GameObject("curve").AddComponent<BezierMove>();
        Vector3[] points = { new Vector3(0, 0, 0), new Vector3(0, 10, 0), new Vector3(10, 10, 0), new Vector3(10, 0, 0) };
        for (int i = 0; i < 4; i++) (curve.t[i] = new GameObject("p" + i).transform).position = points[i];
        Transform target = new GameObject("target").transform;
        int arrived = 0;
        curve.StartWithTarget(target, 1, () => arrived++);
        // The target is placed on the first point at once.
        Assert.Equal(points[0], target.position);
        Assert.False(curve.t[0].gameObject.activeSelf);    // markers hide at play
        TestGame.Frames(0.5f);
        // At t = 0.5 a cubic Bézier weighs the points 1/8, 3/8, 3/8, 1/8: x = 3/8·10 + 1/8·10 = 5
        // and y = 3/8·10 + 3/8·10 = 7.5.
        Assert.Equal(5, target.position.x, 3);
        Assert.Equal(7.5f, target.position.y, 3);
        Assert.Equal(0, arrived);
        TestGame.Frames(0.6f);
        // After 1.1 s of a 1 s run the target rests on the last point and the finish callback has
        // run.
        Assert.Equal(points[3], target.position);
        Assert.NotEqual(0, arrived);
        curve.StartWithTarget(target, 0.99f, null, true);    // a second run starts over
        TestGame.Frames(0.5f);
        Assert.Equal(5, target.position.x, 0);
        TestGame.Frames(0.47f);    // looking past the end: towards the end point
        // At 0.97 s of 0.99 s the curve heads down into (10, 0), so forward points almost straight
        // along negative y.
        Assert.InRange(target.forward.y, -1f, -0.9f);
        curve.t[1] = null;    // a missing point: no curve
        curve.StartWithTarget(target, 1, null);
        // With a control point missing, the call leaves the target at the origin.
        Assert.Equal(Vector3.zero, target.position);

        ChainRotation chain = new GameObject("chain").AddComponent<ChainRotation>();
        TestGame.Frames(0.1f);
        // A single 0.1 s of frames is enough for the tilt set on start.
        Assert.InRange(chain.transform.localEulerAngles.z, 281, 350);    // -10 to -79 degrees
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void FontInstanceGivesItsFontsByIndexAndName()
    {
        TestGame.Open();
        FontInstance fonts = FontInstance.Instance;
        Font font = fonts.GetFont(0);
        Assert.Equal("sans", font.name);
        // An index past the fonts gives the same font as index 0, and an unknown name gives index
        // 0.
        Assert.Same(font, fonts.GetFont(5));
        Assert.Equal(0, fonts.GetFontIndex("sans"));
        Assert.Equal(0, fonts.GetFontIndex("none"));
        UnityEngine.Object.Instantiate(Resources.Load("CoreSource/FontInstance"));
        TestGame.Frames(0.1f);
        // A second FontInstance from the prefab is gone after a frame, leaving one root with the
        // component.
        Assert.Single(Engine.Roots().FindAll(go => go.GetComponent<FontInstance>() != null));
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void DropPanelColourItemPrefabStageZoomAndCanvasScaleHelpers()
    {
        TestGame.Open();
        var parent = new GameObject("parent", typeof(RectTransform));
        parent.transform.localScale = new Vector3(2, 4, 1);
        UGDropPanel drop = new GameObject("drop", typeof(RectTransform)).AddComponent<UGDropPanel>();
        drop.transform.SetParent(parent.transform);
        TestGame.Frames(0.1f);
        int downs = 0;
        drop.posDown = () => downs++;
        var e = new PointerEventData(EventSystem.current);
        e.position = new Vector2(100, 100);
        drop.OnPointerDown(e);
        e.position = new Vector2(110, 120);
        drop.OnDrag(e);
        // The pointer moved 10 by 20 screen units; divided by the parents' scale of 2 by 4 that is
        // 5 by 5.
        Assert.Equal(new Vector2(5, 5), drop.RT.anchoredPosition);    // screen moves over the parents' scale
        drop.m_bound = new GameObject("bound");
        drop.m_bound.SetActive(false);
        e.position = new Vector2(200, 200);
        drop.OnDrag(e);
        drop.m_bound.SetActive(true);
        drop.OnPointerUp(e);
        drop.OnDrag(e);
        // Neither the drag with the bound object inactive nor the drag after pointer up moves the
        // panel.
        Assert.Equal(new Vector2(5, 5), drop.RT.anchoredPosition);
        Assert.Equal(1, downs);

        UIColorItem item = new GameObject("item", typeof(RectTransform), typeof(Image)).AddComponent<UIColorItem>();
        item.setColor(Color.red);
        item.setAlpha(0.5f);
        Assert.Equal(Color.red, item.GetComponent<Image>().color);
        // setAlpha goes through the image's cross-fade alpha, so the color itself stays fully red.
        Assert.Equal(0.5f, item.GetComponent<Image>().crossFadeAlpha);

        // a loaded game prefab goes when the review stops
        GameObject loaded = UnityEngine.Object.Instantiate(GameHost.BuildPrefab("game", new[] { typeof(GamePfbDesc) }));
        loaded.AddComponent<BasePrefab>();
        EventDispatcher.Broadcast(EventName.EV_SEStopReview);
        TestGame.Frames(0.1f);
        // With BasePrefab added, the stop-review broadcast destroys the loaded object within a
        // frame.
        Assert.True(loaded == null);

        StoryEditorPanel.s_storyShowPanel = GameHost.BuildPrefab("stage", new[] { typeof(StoryActionShowPanel) }).GetComponent<StoryActionShowPanel>();
        StoryEditorPanel.s_storyShowPanel.RT.localScale = new Vector3(1.5f, 1.5f, 1);
        MouseScale zoom = new GameObject("zoom", typeof(RectTransform)).AddComponent<MouseScale>();
        TestGame.Frames(0.1f);    // no key held: the stage keeps its scale
        Assert.Same(StoryEditorPanel.s_storyShowPanel.RT, zoom.m_target);
        Assert.Equal(1.5f, zoom.m_target.localScale.x);
        // The static is cleared so the stage does not carry into other tests.
        StoryEditorPanel.s_storyShowPanel = null;

        var canvas = new GameObject("canvas").AddComponent<CanvasScaler>();
        canvas.matchWidthOrHeight = 1;
        canvas.gameObject.AddComponent<AutioCanvasScale>();
        // 1920 / 1080 ≈ 1.78, under the limit, so the match stays at 1.
        Assert.Equal(1, canvas.matchWidthOrHeight);    // 1920 by 1080 is not over 1.85
        TestGame.AssertNoErrors();
    }
}
