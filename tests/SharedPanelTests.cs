using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SharedPanelTests
{
    static GameObject Panel(string name) { return GameHost.BuildPrefab(name, new Type[0]); }

    static T Make<T>() where T : Component
    {
        return UnityEngine.Object.Instantiate(GameHost.BuildPrefab(typeof(T).Name, new[] { typeof(T) })).GetComponent<T>();
    }

    [Fact]
    public void PanelManagerSortsSixLayersAndAPanelShownAgainUnderItsNameReplacesTheOld()
    {
        TestGame.Open();
        PanelManager pm = PanelManager.Instance;
        var layers = pm.m_root.GetComponentsInChildren<LayerRoot>();
        Assert.Equal(new[] { "layer_gameUI", "layer_sceneUI", "layer_scenePanel", "layer_guide", "layer_tip", "layer_topmsg" }, Array.ConvertAll(layers, l => l.name));
        Assert.Equal(new[] { 1000, 2000, 3000, 4000, 5000, 6000 }, Array.ConvertAll(layers, l => l.CS.sortingOrder));
        Assert.Equal(8000, pm.m_TopLayer.sortingOrder);

        GameObject first = pm.ShowPanel_PFB(Panel("A"), PanelConfig.E_PanelLayer.layer_tip, "A");
        GameObject b = pm.ShowPanel_PFB(Panel("B"), PanelConfig.E_PanelLayer.layer_tip);
        Assert.Equal("B", b.name);
        Assert.Equal("A_canvas", first.transform.parent.name);
        Assert.Equal(5001, first.transform.parent.GetComponent<Canvas>().sortingOrder);
        Assert.Equal(5002, b.transform.parent.GetComponent<Canvas>().sortingOrder);
        Assert.True(pm.IsShowOnTop("B"));

        GameObject second = pm.ShowPanel_PFB(Panel("A"), PanelConfig.E_PanelLayer.layer_tip, "A");
        Assert.True(first == null);
        Assert.Same(second.transform, pm.GetPanel("A"));
        Assert.True(pm.IsShowOnTop("A"));
        Assert.Equal(5002, second.transform.parent.GetComponent<Canvas>().sortingOrder);

        Assert.Same(b.transform, pm.ShowOnTop<RectTransform>("B"));
        Assert.True(pm.IsShowOnTop("B"));
        Assert.False(pm.IsShowOnTop("A"));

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
        pm.RemoveAllPanel(PanelConfig.E_PanelLayer.layer_tip);
        Assert.False(pm.IsPanelShow("T1") || pm.IsPanelShow("T2"));
        Assert.True(pm.IsPanelShow("G"));
        pm.RemoveAllPanel(PanelConfig.E_PanelLayer.layer_count);
        Assert.False(pm.IsPanelShow("G"));
        Assert.True(pm.IsPanelShow("M"));

        pm.SetLayerVisible(PanelConfig.E_PanelLayer.layer_topmsg, false);
        Assert.False(pm.IsLayerVisible(PanelConfig.E_PanelLayer.layer_topmsg));
        Assert.False(pm.GetPanel("M").gameObject.activeInHierarchy);
        pm.SetLayerVisible(PanelConfig.E_PanelLayer.layer_topmsg, true);
        Assert.True(pm.GetPanel("M").gameObject.activeInHierarchy);

        pm.ShowHttpWait(true, "wait");
        Assert.True(pm.m_HttpWaitPanelObj.activeSelf);
        pm.ShowHttpWait(false);
        Assert.False(pm.m_HttpWaitPanelObj.activeSelf);

        // no prefab, no RectTransform, a panel destroyed behind the manager's back, unknown names
        Assert.Null(pm.ShowPanel_PFBPath("Panels/None", PanelConfig.E_PanelLayer.layer_tip));
        Assert.Null(pm.ShowPanel_PFB(new GameObject("plain"), PanelConfig.E_PanelLayer.layer_tip));
        TestGame.Frames(0.1f);
        Assert.Null(GameObject.Find("plain(Clone)"));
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
        NoticePanel panel = NoticePanel.Show("Go on?", answers.Add);
        Assert.Equal("Go on?", panel.m_note.text);
        Assert.Equal("layer_tip", panel.transform.parent.parent.name);
        panel.OnOk();
        Assert.False(PanelManager.Instance.IsPanelShow(NoticePanel.panelName));
        NoticePanel.Show("Again?", answers.Add).OnCancel();
        Assert.Equal(new[] { true, false }, answers);
        Assert.False(PanelManager.Instance.IsPanelShow(NoticePanel.panelName));
        NoticePanel.Show("No answer wanted", null).OnOk();
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void ComTipPanelShowsItsTextsPlacesItsButtonsAndAnswers()
    {
        TestGame.Open();
        var answers = new List<bool>();
        ComTipPanel tip = ComTipPanel.Show("Title", "Note", answers.Add, true);
        var texts = tip.GetComponentsInChildren<Text>();
        Assert.Equal("Title", texts[0].text);
        Assert.Equal("Note", texts[1].text);
        var buttons = tip.GetComponentsInChildren<RectTransform>(true);
        RectTransform ok = Array.Find(buttons, r => r.name == "m_okBtn"), cancel = Array.Find(buttons, r => r.name == "m_cancelBtn");
        cancel.anchoredPosition = new Vector2(120, 0);
        tip = ComTipPanel.Show("", "Sure?", answers.Add, true);
        ok = Array.Find(tip.GetComponentsInChildren<RectTransform>(true), r => r.name == "m_okBtn");
        cancel = Array.Find(tip.GetComponentsInChildren<RectTransform>(true), r => r.name == "m_cancelBtn");
        Assert.True(cancel.gameObject.activeSelf);
        tip.OnCancelClicked();
        Assert.False(PanelManager.Instance.IsPanelShow("ComTipPanel"));
        tip = ComTipPanel.Show("", "Ok only", answers.Add);
        Assert.False(Array.Find(tip.GetComponentsInChildren<RectTransform>(true), r => r.name == "m_cancelBtn").gameObject.activeSelf);
        Assert.Equal(0, Array.Find(tip.GetComponentsInChildren<RectTransform>(true), r => r.name == "m_okBtn").anchoredPosition.x);
        tip.OnSureClicked();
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
        MessagePanel.ShowMessage("one");
        MessagePanel.ShowMessage("two");
        TestGame.Frames(0.1f);
        var labels = panel.GetComponentsInChildren<Com_sysmsg_label>(true);
        Assert.Single(labels);
        Assert.Equal("one", labels[0].m_text.text);
        TestGame.Frames(0.3f);
        Assert.Equal(1f, labels[0].GetComponent<Image>().crossFadeAlpha, 2);
        TestGame.Frames(0.3f);
        labels = panel.GetComponentsInChildren<Com_sysmsg_label>(true);
        Assert.Equal(2, labels.Length);
        Assert.Equal("two", labels[1].m_text.text);
        TestGame.Frames(0.8f);    // the first one has faded out and moved up 300
        Assert.False(labels[0].gameObject.activeSelf);
        Assert.Equal("", labels[0].m_text.text);
        Assert.Equal(300, labels[0].rTransfrom.anchoredPosition.y, 1);
        MessagePanel.ShowMessage("three");
        TestGame.Frames(0.1f);
        Assert.True(labels[0].gameObject.activeSelf);
        Assert.Equal("three", labels[0].m_text.text);
        Assert.Equal(0, labels[0].rTransfrom.anchoredPosition.y);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void HttpWaitPanelStepsItsMarkerOverItsPoints()
    {
        TestGame.Open();
        HttpWaitPanel wait = PanelManager.Instance.m_HttpWaitPanel;
        for (int i = 0; i < 3; i++) wait.m_points[i].anchoredPosition = new Vector2(i + 1, 0);
        var seen = new List<float>();
        for (int i = 0; i < 15; i++)
        {
            TestGame.Frames(1 / 30f);
            if (seen.Count == 0 || seen[seen.Count - 1] != wait.m_point.anchoredPosition.x) seen.Add(wait.m_point.anchoredPosition.x);
        }
        Assert.InRange(seen.Count, 5, 7);    // where it stood, then a step every 0.1 s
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
        Assert.Equal(-100, cloud.m_left.RT.anchoredPosition.x);
        Assert.Equal(100, cloud.m_right.RT.anchoredPosition.x);
        TestGame.Frames(0.4f);
        Assert.Equal(0, cloud.m_left.RT.anchoredPosition.x);
        Assert.Equal(0, cloud.m_right.RT.anchoredPosition.x);
        Assert.Equal(0, called);
        TestGame.Frames(0.5f);
        Assert.Equal(1, called);
        TestGame.Frames(0.4f);
        Assert.Equal(-100, cloud.m_left.RT.anchoredPosition.x);
        Assert.Equal(100, cloud.m_right.RT.anchoredPosition.x);
        Assert.False(cloud.gameObject.activeSelf);

        cloud.gameObject.SetActive(true);
        cloud.CloundClose(() => called++);
        TestGame.Frames(0.3f);
        Assert.Equal(1, called);
        TestGame.Frames(0.2f);
        Assert.Equal(2, called);
        Assert.Equal(0, cloud.m_left.RT.anchoredPosition.x);
        cloud.CloundOpen(() => called++);
        TestGame.Frames(0.4f);
        Assert.Equal(3, called);
        Assert.Equal(-100, cloud.m_left.RT.anchoredPosition.x);
        Assert.False(cloud.gameObject.activeSelf);
        TestGame.AssertNoErrors();
    }
}
