/*
 * Exercises the shared UI layer: the panel manager's layered canvases, the notice and tip dialogs,
 * the queued message labels, the wait marker, the cloud transition, the sound manager's sources
 * and the two render-to-texture effect components. Each test opens a fresh game with TestGame.Open
 * and drives the code through its public calls. It advances simulated time with TestGame.Frames
 * and ends by asserting that nothing was logged as an error. Destroyed objects are checked with
 * Unity's overloaded equality, under which a destroyed object compares equal to null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SharedPanelTests
{
    /// <summary>
    /// Builds a prefab named after the panel with no added component types. The shown instance
    /// keeps this name rather than a "(Clone)" suffix, as the assertion on B's name expects.
    /// </summary>
    static GameObject Panel(string name) { return GameHost.BuildPrefab(name, new Type[0]); }

    /// <summary>
    /// Instantiates a copy of a prefab that carries only T, so the component works on a live scene
    /// object instead of on the prefab asset.
    /// </summary>
    static T Make<T>() where T : Component
    {
        return UnityEngine.Object.Instantiate(GameHost.BuildPrefab(typeof(T).Name, new[] { typeof(T) })).GetComponent<T>();
    }

    [Fact]
    public void PanelManagerSortsSixLayersAndAPanelShownAgainUnderItsNameReplacesTheOld()
    {
        TestGame.Open();
        PanelManager pm = PanelManager.Instance;
        // GetComponentsInChildren returns the layers in hierarchy order, so the two arrays below
        // also check the order of the layers under the root.
        var layers = pm.m_root.GetComponentsInChildren<LayerRoot>();
        Assert.Equal(new[] { "layer_gameUI", "layer_sceneUI", "layer_scenePanel", "layer_guide", "layer_tip", "layer_topmsg" }, Array.ConvertAll(layers, l => l.name));
        // Layers are spaced 1000 apart, and the per-panel canvases count up from their layer's
        // base order.
        Assert.Equal(new[] { 1000, 2000, 3000, 4000, 5000, 6000 }, Array.ConvertAll(layers, l => l.CS.sortingOrder));
        // The top layer sits at 8000, above the highest panel layer at 6000.
        Assert.Equal(8000, pm.m_TopLayer.sortingOrder);

        // A is shown with an explicit name; B relies on the default name, which the next assertion
        // expects to be the prefab's name.
        GameObject first = pm.ShowPanel_PFB(Panel("A"), PanelConfig.E_PanelLayer.layer_tip, "A");
        GameObject b = pm.ShowPanel_PFB(Panel("B"), PanelConfig.E_PanelLayer.layer_tip);
        Assert.Equal("B", b.name);
        // Each panel is wrapped in its own canvas, named after the panel with a "_canvas" suffix.
        Assert.Equal("A_canvas", first.transform.parent.name);
        // The first panel in layer_tip gets 5000 + 1 = 5001 and the second 5000 + 2 = 5002, so the
        // later panel draws over the earlier one.
        Assert.Equal(5001, first.transform.parent.GetComponent<Canvas>().sortingOrder);
        Assert.Equal(5002, b.transform.parent.GetComponent<Canvas>().sortingOrder);
        Assert.True(pm.IsShowOnTop("B"));

        // Showing A again under the same name destroys the earlier instance and puts the new one
        // on top of the layer.
        GameObject second = pm.ShowPanel_PFB(Panel("A"), PanelConfig.E_PanelLayer.layer_tip, "A");
        Assert.True(first == null);
        Assert.Same(second.transform, pm.GetPanel("A"));
        Assert.True(pm.IsShowOnTop("A"));
        // The replacement takes 5002 although it is the third panel shown in this layer, which
        // matches two live panels, so the destroyed A no longer counts.
        Assert.Equal(5002, second.transform.parent.GetComponent<Canvas>().sortingOrder);

        // ShowOnTop hands back the same transform, cast to the requested type, and raises that
        // panel above A without making a new one.
        Assert.Same(b.transform, pm.ShowOnTop<RectTransform>("B"));
        Assert.True(pm.IsShowOnTop("B"));
        Assert.False(pm.IsShowOnTop("A"));

        // Removing a panel destroys its object, which then compares equal to null.
        pm.RemovePanel("B");
        Assert.False(pm.IsPanelShow("B"));
        Assert.True(b == null);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void PanelManagerClearsLayersHidesThemShowsTheWaitAndRefusesWhatIsNoPanel()
    {
        TestGame.Open();
        PanelManager pm = PanelManager.Instance;
        pm.ShowPanel_PFB(Panel("G"), PanelConfig.E_PanelLayer.layer_gameUI);
        pm.ShowPanel_PFB(Panel("T1"), PanelConfig.E_PanelLayer.layer_tip);
        pm.ShowPanel_PFB(Panel("T2"), PanelConfig.E_PanelLayer.layer_tip);
        pm.ShowPanel_PFB(Panel("M"), PanelConfig.E_PanelLayer.layer_topmsg);
        // Clearing layer_tip removes both tip panels and leaves the other layers alone.
        pm.RemoveAllPanel(PanelConfig.E_PanelLayer.layer_tip);
        Assert.False(pm.IsPanelShow("T1") || pm.IsPanelShow("T2"));
        Assert.True(pm.IsPanelShow("G"));
        // With layer_count the game panel is removed too, yet M in layer_topmsg stays.
        pm.RemoveAllPanel(PanelConfig.E_PanelLayer.layer_count);
        Assert.False(pm.IsPanelShow("G"));
        Assert.True(pm.IsPanelShow("M"));

        // Hiding the layer makes M inactive in the hierarchy, and showing the layer again makes M
        // active again.
        pm.SetLayerVisible(PanelConfig.E_PanelLayer.layer_topmsg, false);
        Assert.False(pm.IsLayerVisible(PanelConfig.E_PanelLayer.layer_topmsg));
        Assert.False(pm.GetPanel("M").gameObject.activeInHierarchy);
        pm.SetLayerVisible(PanelConfig.E_PanelLayer.layer_topmsg, true);
        Assert.True(pm.GetPanel("M").gameObject.activeInHierarchy);

        // The wait object goes active with a message and inactive again; after hiding, the
        // HttpWaitPanel component's object is inactive in the hierarchy too.
        pm.ShowHttpWait(true, "wait");
        Assert.True(pm.m_HttpWaitPanelObj.activeSelf);
        pm.ShowHttpWait(false);
        Assert.False(pm.m_HttpWaitPanelObj.activeSelf);
        Assert.False(pm.m_HttpWaitPanel.gameObject.activeInHierarchy);

        // no prefab, no RectTransform, a panel destroyed behind the manager's back, unknown names
        Assert.Null(pm.ShowPanel_PFBPath("Panels/None", PanelConfig.E_PanelLayer.layer_tip));
        // A plain GameObject is refused with null, and no clone of it is left in the scene after a
        // frame.
        Assert.Null(pm.ShowPanel_PFB(new GameObject("plain"), PanelConfig.E_PanelLayer.layer_tip));
        TestGame.Frames(0.1f);
        Assert.Null(GameObject.Find("plain(Clone)"));
        // After M is destroyed outside the manager, the manager reports no panel for M, ShowOnTop
        // gives null, IsShowOnTop is false, and RemovePanel on it logs no error.
        UnityEngine.Object.Destroy(pm.GetPanel("M").gameObject);
        TestGame.Frames(0.1f);
        Assert.Null(pm.GetPanel("M"));
        Assert.Null(pm.ShowOnTop<RectTransform>("M"));
        Assert.False(pm.IsShowOnTop("M"));
        pm.RemovePanel("M");
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void NoticePanelAnswersYesOrNoAndCloses()
    {
        TestGame.Open();
        var answers = new List<bool>();
        // Show puts the text into m_note and registers the panel under NoticePanel.panelName; each
        // button reports its answer to the callback and closes the panel.
        NoticePanel panel = NoticePanel.Show("Go on?", answers.Add);
        Assert.Equal("Go on?", panel.m_note.text);
        // The notice sits inside its own canvas, whose parent is the layer_tip root.
        Assert.Equal("layer_tip", panel.transform.parent.parent.name);
        panel.OnOk();
        Assert.False(PanelManager.Instance.IsPanelShow(NoticePanel.panelName));
        NoticePanel.Show("Again?", answers.Add).OnCancel();
        Assert.Equal(new[] { true, false }, answers);
        Assert.False(PanelManager.Instance.IsPanelShow(NoticePanel.panelName));
        // A null callback is accepted: OK just closes the notice.
        NoticePanel.Show("No answer wanted", null).OnOk();
        // The callback opens a new notice under the same name while Cancel is being handled, and
        // the new notice is the one left showing afterwards.
        NoticePanel.Show("Sure?", b => NoticePanel.Show("Really?", answers.Add)).OnCancel();    // a follow-up notice
        Assert.Equal("Really?", PanelManager.Instance.GetPanel<NoticePanel>(NoticePanel.panelName).m_note.text);
        TestGame.AssertNoErrors();
    }

    static RectTransform Child(Component c, string name) { return (RectTransform)c.transform.Find(name); }

    [Fact]
    public void ComTipPanelShowsItsTextsPlacesItsButtonsAndAnswers()
    {
        TestGame.Open();
        // Editing the loaded prefab sets the buttons' starting positions for the instance that
        // Show creates: OK at x 30, Cancel at x 120.
        var pfb = Resources.Load<GameObject>("CoreSource/ComTipPanel").GetComponent<ComTipPanel>();
        Child(pfb, "m_okBtn").anchoredPosition = new Vector2(30, -40);
        Child(pfb, "m_cancelBtn").anchoredPosition = new Vector2(120, -40);
        var answers = new List<bool>();
        ComTipPanel tip = ComTipPanel.Show("Title", "Sure?", answers.Add, true);
        Assert.Equal("Title", Child(tip, "m_title").GetComponent<Text>().text);
        Assert.Equal("Sure?", Child(tip, "m_note").GetComponent<Text>().text);
        Assert.True(Child(tip, "m_cancelBtn").gameObject.activeSelf);
        // With Cancel shown, OK is expected at x -120, the Cancel button's x mirrored across 0,
        // with its y of -40 kept.
        Assert.Equal(new Vector2(-120, -40), Child(tip, "m_okBtn").anchoredPosition);
        tip.OnCancelClicked();
        Assert.False(PanelManager.Instance.IsPanelShow("ComTipPanel"));

        tip = ComTipPanel.Show("Title", "Sure?", answers.Add, true);
        // Init can be called again on an open tip to change its texts and buttons.
        tip.Init("", "Ok only", answers.Add, false, false, 0);    // no title: the one shown stays
        Assert.Equal("Title", Child(tip, "m_title").GetComponent<Text>().text);
        Assert.False(Child(tip, "m_cancelBtn").gameObject.activeSelf);
        // With Cancel hidden, OK is centred at x 0 and keeps its y.
        Assert.Equal(new Vector2(0, -40), Child(tip, "m_okBtn").anchoredPosition);
        tip.OnSureClicked();
        Assert.False(PanelManager.Instance.IsPanelShow("ComTipPanel"));
        // The answers come in the order the buttons were pressed: Cancel on the first tip, then OK
        // on the second.
        Assert.Equal(new[] { false, true }, answers);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void MessagePanelShowsQueuedMessagesOneByOneAndReusesItsLabels()
    {
        TestGame.Open();
        MessagePanel panel = Make<MessagePanel>();
        MessagePanel.ShowMessage("lost");    // before its Start: dropped
        TestGame.Frames(0.1f);
        MessagePanel.ShowMessage("one");
        MessagePanel.ShowMessage("one", false);    // no repeat wanted
        MessagePanel.ShowMessage("two");
        TestGame.Frames(0.1f);
        var labels = panel.GetComponentsInChildren<Com_sysmsg_label>(true);
        // After 0.1 s "one" is the only label although "two" is queued, so messages are shown one
        // at a time.
        Assert.Single(labels);
        Assert.Equal("one", labels[0].m_text.text);
        Assert.Equal(250, labels[0].rTransfrom.rect.width);    // the least width
        TestGame.Frames(0.3f);
        // About 0.4 s after it appeared, the label's image has faded fully in (alpha 1 to two
        // decimals).
        Assert.Equal(1f, labels[0].GetComponent<Image>().crossFadeAlpha, 2);
        TestGame.Frames(0.3f);
        labels = panel.GetComponentsInChildren<Com_sysmsg_label>(true);
        // By 0.7 s a second label shows "two", and no label holds the repeated "one" that was sent
        // with false.
        Assert.Equal(2, labels.Length);
        Assert.Equal("two", labels[1].m_text.text);
        TestGame.Frames(0.8f);    // the first one has faded out and moved up 300
        Assert.False(labels[0].gameObject.activeSelf);
        Assert.Equal("", labels[0].m_text.text);
        // A finished label is deactivated and its text cleared, but it stays 300 above its start
        // until it is reused.
        Assert.Equal(300, labels[0].rTransfrom.anchoredPosition.y, 1);
        MessagePanel.ShowMessage("three");
        TestGame.Frames(0.1f);
        // The next message reuses the idle first label, which becomes active again with the new
        // text.
        Assert.True(labels[0].gameObject.activeSelf);
        Assert.Equal("three", labels[0].m_text.text);
        MessagePanel.ShowMessage(new string('x', 30));
        TestGame.Frames(0.6f);
        var wide = Array.Find(panel.GetComponentsInChildren<Com_sysmsg_label>(), l => l.m_text.text.Length == 30);
        // The width grows to the text's preferred width plus 60 when that exceeds the 250 minimum.
        Assert.Equal(wide.m_text.preferredWidth + 60, wide.rTransfrom.rect.width);    // fits a long text
        // 0.7 s after being reused, the label is back at y 0 rather than at the 300 it was left
        // at.
        Assert.Equal(0, labels[0].rTransfrom.anchoredPosition.y);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void HttpWaitPanelStepsItsMarkerOverItsPoints()
    {
        TestGame.Open();
        HttpWaitPanel wait = PanelManager.Instance.m_HttpWaitPanel;
        PanelManager.Instance.ShowHttpWait(true);
        // The three points are moved to x 1, 2 and 3 after showing, so each marker position read
        // later names the point it stands on.
        for (int i = 0; i < 3; i++) wait.m_points[i].anchoredPosition = new Vector2(i + 1, 0);
        var seen = new List<float>();
        // Fifteen frames of 1/30 s cover 0.5 s, and only changes of x are recorded.
        for (int i = 0; i < 15; i++)
        {
            TestGame.Frames(1 / 30f);
            if (seen.Count == 0 || seen[seen.Count - 1] != wait.m_point.anchoredPosition.x) seen.Add(wait.m_point.anchoredPosition.x);
        }
        Assert.InRange(seen.Count, 5, 7);    // where it stood, then a step every 0.1 s
        // Each step goes to the next point and wraps from the third to the first: from 3 the next
        // is 3 % 3 + 1 = 1. The first recorded value is skipped because it may be from before the
        // points moved.
        for (int i = 2; i < seen.Count; i++) Assert.Equal(seen[i - 1] % 3 + 1, seen[i]);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void CloudFreshPanelCoversAndUncoversCallingBackAtItsPoint()
    {
        TestGame.Open();
        CloudFreshPanel cloud = Make<CloudFreshPanel>();
        int called = 0;
        cloud.Show(() => called++);
        // Show first places the halves 100 to either side, then moves them in.
        Assert.Equal(-100, cloud.m_left.RT.anchoredPosition.x);
        Assert.Equal(100, cloud.m_right.RT.anchoredPosition.x);
        TestGame.Frames(0.4f);
        // After 0.4 s both halves meet at x 0, and the callback has not run yet.
        Assert.Equal(0, cloud.m_left.RT.anchoredPosition.x);
        Assert.Equal(0, cloud.m_right.RT.anchoredPosition.x);
        Assert.Equal(0, called);
        TestGame.Frames(0.5f);
        // The callback runs between 0.4 and 0.9 s, while the halves cover the screen.
        Assert.Equal(1, called);
        TestGame.Frames(0.4f);
        Assert.Equal(-100, cloud.m_left.RT.anchoredPosition.x);
        Assert.Equal(100, cloud.m_right.RT.anchoredPosition.x);
        // 0.4 s later the halves are back out and the panel has deactivated itself, so it is
        // reactivated before the next call.
        Assert.False(cloud.gameObject.activeSelf);

        cloud.gameObject.SetActive(true);
        // CloundClose only closes: its callback runs between 0.3 and 0.5 s, and the halves stay at
        // 0.
        cloud.CloundClose(() => called++);
        TestGame.Frames(0.3f);
        Assert.Equal(1, called);
        TestGame.Frames(0.2f);
        Assert.Equal(2, called);
        Assert.Equal(0, cloud.m_left.RT.anchoredPosition.x);
        // CloundOpen moves the halves out, calls back within 0.4 s and deactivates the panel.
        cloud.CloundOpen(() => called++);
        TestGame.Frames(0.4f);
        Assert.Equal(3, called);
        Assert.Equal(-100, cloud.m_left.RT.anchoredPosition.x);
        Assert.False(cloud.gameObject.activeSelf);
        TestGame.AssertNoErrors();
    }

    static AudioSource[] Sources() { return SoundManager.Instance.GetComponents<AudioSource>(); }

    [Fact]
    public void SoundManagerPlaysSwitchesAndStopsTheBackgroundTrack()
    {
        TestGame.Open();
        SoundManager sound = SoundManager.Instance;
        sound.PlayBGSound("bg");
        // Source 0 on the manager plays the background track; source 1 is the voice.
        AudioSource bg = Sources()[0];
        Assert.True(sound.IsBgSoundPlaying());
        Assert.True(bg.loop);
        TestGame.Frames(2.5f);    // a 2 s track loops
        Assert.True(sound.IsBgSoundPlaying());
        float at = bg.time;
        sound.PlayBGSound("bg");    // the same track goes on
        // Asking for the track that already plays leaves it running: the play position is
        // unchanged.
        Assert.Equal(at, bg.time);
        sound.PlayBGSound(Resources.Load<AudioClip>("Game/sounds/click"), "click");
        Assert.Equal("click", bg.clip.name);
        // A different clip replaces the track and starts from 0.
        Assert.Equal(0, bg.time);
        sound.StopBgSound();
        Assert.False(sound.IsBgSoundPlaying());
        TestGame.Frames(0.1f);
        // StopBgSound reports the track stopped at once, and after a frame the source itself is no
        // longer playing.
        Assert.False(bg.isPlaying);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void SoundManagerPlaysEffectsFromItsPoolAndTellsWhenEachEnds()
    {
        TestGame.Open();
        SoundManager sound = SoundManager.Instance;
        var finished = new List<int>();
        EventHandler<int> onFinish = finished.Add;
        // Handles of finished sounds arrive through the EV_VoiceFinish event; the listener is
        // removed at the end so later tests do not receive them.
        EventDispatcher.AddListener(EventName.EV_VoiceFinish, onFinish);
        int a = sound.LoadAndPlay("click");
        int b = sound.LoadAndPlay("click", 3);
        // Handles count up by one for each effect played.
        Assert.Equal(a + 1, b);
        Assert.Equal(4, Sources().Length);    // background, voice and two effects
        TestGame.Frames(0.6f);    // a 0.5 s clip
        Assert.Equal(new[] { a }, finished);
        int c = sound.LoadAndPlay("click");
        // After a has finished, its source is idle and c takes it instead of a fifth source being
        // added.
        Assert.Equal(4, Sources().Length);    // the idle source is taken again
        TestGame.Frames(1.0f);
        // b's repeat count of 3 gives 3 × 0.5 = 1.5 s, so it ends after c, which started at 0.6 s
        // and ended near 1.1 s.
        Assert.Equal(new[] { a, c, b }, finished);    // b played three times
        // An unknown clip returns -1.
        Assert.Equal(-1, sound.LoadAndPlay("none"));
        EventDispatcher.RemoveListener(EventName.EV_VoiceFinish, onFinish);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void SoundManagerSingleModeVoiceMuteAndStopAll()
    {
        TestGame.Open();
        SoundManager sound = SoundManager.Instance;
        var finished = new List<int>();
        EventHandler<int> onFinish = finished.Add;
        EventDispatcher.AddListener(EventName.EV_VoiceFinish, onFinish);
        sound.PlayBGSound("bg");
        int a = sound.LoadAndPlay("click", -1);
        int single = sound.LoadAndPlay("click", 1, true);    // stops the others
        // Stopping a through single mode still reports it finished.
        Assert.Equal(new[] { a }, finished);
        // While the single effect plays, other effects are refused with -1.
        Assert.Equal(-1, sound.LoadAndPlay("click"));
        TestGame.Frames(0.6f);
        Assert.Equal(new[] { a, single }, finished);
        Assert.NotEqual(-1, sound.LoadAndPlay("click"));    // single mode is over

        // The static SSpVoice plays on source 1, the voice source.
        int voice = SoundManager.SSpVoice("click");
        Assert.True(Sources()[1].isPlaying);
        Assert.Equal(-1, sound.SpVoice("none"));
        // Muting stops the background and refuses effects, while the voice keeps playing.
        sound.IsCloseAllSound = true;
        Assert.False(sound.IsBgSoundPlaying());
        Assert.True(Sources()[1].isPlaying);    // the voice goes on
        Assert.Equal(-1, sound.LoadAndPlay("click"));
        // A track requested while muted does not play, yet it is kept: unmuting starts it.
        sound.PlayBGSound(Resources.Load<AudioClip>("Game/sounds/click"), "click");
        Assert.False(sound.IsBgSoundPlaying());
        sound.IsCloseAllSound = false;
        Assert.True(sound.IsBgSoundPlaying());
        Assert.Equal("click", Sources()[0].clip.name);
        sound.IsCloseAllSound = true;
        sound.StopBgSound();    // stopped while muted: unmuting does not bring it back
        sound.IsCloseAllSound = false;
        Assert.False(sound.IsBgSoundPlaying());

        sound.LoadAndPlay("click");
        sound.StopAll();
        // StopAll stops every source, the voice included, and the voice's handle is not reported
        // finished.
        Assert.DoesNotContain(Sources(), s => s.isPlaying);
        Assert.DoesNotContain(voice, finished);
        EventDispatcher.RemoveListener(EventName.EV_VoiceFinish, onFinish);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void AcAudioPlaysItsClipAsAnEffectAndEndsAtOnce()
    {
        TestGame.Open();
        UIImage item = Make<UIImage>();
        item.runAction(new AcAudio(Resources.Load<AudioClip>("Game/sounds/click"), 1));
        // The action plays its clip on one of the manager's sources at once.
        Assert.Contains(Sources(), s => s.isPlaying && s.clip.name == "click");
        TestGame.Frames(0.1f);
        // The action completes without waiting for the clip, so the item has no running action
        // after a frame.
        Assert.False(item.runningAction());
        TestGame.AssertNoErrors();
    }

    static Camera[] Cameras() { return UGuiEffectManager.Instance.GetComponentsInChildren<Camera>(); }

    [Fact]
    public void PanelManagersEffectShowsEffectsThroughItsOwnCameraAndLetsThemGo()
    {
        TestGame.Open();
        UGuiEffect effect = PanelManager.Instance.ComEffect;
        Assert.Equal(1.25f, effect.CameraSize);    // half the 100 high panel over 40
        // The node is added before StartShow; showing then places its object under the effect
        // camera.
        UGuiEffectData data = effect.AddEffectNode("glow");
        data.setEffectPosOffect(new Vector3(1, 2, 0));
        int shown = 0, emptied = 0;
        effect.OnEffectShow = () => shown++;
        effect.OnEffectEmpty = e => emptied++;
        effect.StartShow();
        Assert.Equal(1, shown);
        // StartShow renders into a texture as wide as the panel and sets it on the RawImage.
        Assert.Same(effect.RenderTarget, effect.GetComponent<RawImage>().texture);
        Assert.Equal(100, effect.RenderTarget.width);
        // Exactly one camera is made under the effect manager, and the node's object becomes its
        // child at the given offset.
        Camera cam = Assert.Single(Cameras());
        Assert.Same(cam, effect.EffectCamera);
        Assert.Equal(1.25f, cam.orthographicSize);
        Assert.Same(cam.transform, data.EffectObject.transform.parent);
        Assert.Equal(new Vector3(1, 2, 0), data.EffectObject.transform.localPosition);

        GameObject shownObject = data.EffectObject;
        // Hiding one node destroys its object within a frame; showing them all again rebuilds an
        // object into the same data.
        effect.SetEffectShow(false, data.EffectIndex);
        TestGame.Frames(0.1f);
        Assert.True(shownObject == null);
        effect.SetEffectShow(true);
        Assert.NotNull(data.EffectObject);

        // With auto-remove the node leaves the effect after 0.2 s; with no node left,
        // OnEffectEmpty fires once.
        data.SetAutioRemove(true, 0.2f);
        TestGame.Frames(0.3f);
        Assert.Null(effect.GeteffectData(data.EffectIndex));
        Assert.Equal(1, emptied);
        effect.gameObject.SetActive(false);    // stops showing: the camera goes
        TestGame.Frames(0.1f);
        Assert.Empty(Cameras());
        Assert.Null(effect.EffectCamera);

        var parent = new GameObject("parent", typeof(RectTransform)).GetComponent<RectTransform>();
        // Create sizes the render target from the given size, 64 × 32, and shows the effect within
        // a frame.
        UGuiEffect made = UGuiEffectManager.Instance.Create("glow", parent, new Vector2(5, 6), new Vector2(64, 32));
        TestGame.Frames(0.1f);
        Assert.True(made.IsShow);
        Assert.Equal(64, made.RenderTarget.width);
        Assert.Equal(32, made.RenderTarget.height);
        Assert.Same(made.EffectCamera.transform, made.GeteffectData(0).EffectObject.transform.parent);
        made.StopShow();    // stopped while it stays active: no texture, nothing drawn
        // StopShow on an active effect makes its image fully transparent.
        Assert.Equal(0, made.GetComponent<RawImage>().color.a);
        UGuiEffect stretched = UGuiEffectManager.Instance.Create("glow", parent, Vector2.zero, Vector2.zero);
        stretched.RT.anchorMin = Vector2.zero;    // fills its 100 by 100 parent
        stretched.RT.anchorMax = Vector2.one;
        TestGame.Frames(0.1f);
        Assert.Equal(100, stretched.RenderTarget.width);
        // An unknown effect name gives null.
        Assert.Null(UGuiEffectManager.Instance.Create("none"));
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void UUEffectIsSharedByIdShownByItsItemsHiddenAndReleasedWithThem()
    {
        TestGame.Open();
        // Create with an id already in use returns the existing effect.
        UUEffect effect = UUEffect.Create("hero");
        Assert.Same(effect, UUEffect.Create("hero"));
        UUEffectData data = effect.AddEffectNode("glow");
        // Each show item is a separate image that displays the one effect.
        UUEffectShowItem one = effect.CreateShowItem(), two = effect.CreateShowItem();
        Assert.NotSame(one, two);
        TestGame.Frames(0.1f);
        Assert.True(effect.IsShow);
        Assert.Equal(60, effect.RenderTarget.width);
        Assert.Same(effect.RenderTarget, one.GetComponent<RawImage>().texture);
        Assert.Same(effect.EffectCamera.transform, data.EffectObject.transform.parent);
        UUEffectData more = effect.AddEffectNode("glow");    // added while it shows
        Assert.True(effect.IsShow);
        Assert.NotNull(more.EffectObject);
        Assert.NotNull(data.EffectObject);
        Assert.Same(effect.RenderTarget, two.GetComponent<RawImage>().texture);

        // The effect stays shown while any item is active; once the last item is inactive it stops
        // and its node objects are destroyed.
        one.gameObject.SetActive(false);
        Assert.True(effect.IsShow);    // the other item still shows it
        two.gameObject.SetActive(false);
        TestGame.Frames(0.1f);
        Assert.False(effect.IsShow);
        Assert.Null(data.EffectObject);
        // Reactivating an item shows the effect again at once and rebuilds the node objects.
        two.gameObject.SetActive(true);
        Assert.True(effect.IsShow);
        Assert.NotNull(data.EffectObject);

        // Destroying every item releases the effect and its camera, so the same id then yields a
        // new effect.
        UnityEngine.Object.Destroy(one.gameObject);
        UnityEngine.Object.Destroy(two.gameObject);
        TestGame.Frames(0.1f);
        Assert.False(effect.IsShow);
        Assert.Empty(Cameras());
        Assert.NotSame(effect, UUEffect.Create("hero"));
        TestGame.AssertNoErrors();
    }
}
