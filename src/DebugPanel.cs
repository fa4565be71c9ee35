/*
 * Debug panel for jumping straight into a story. It lists sessions and their stories from
 * TableData in two dropdowns, then starts either a story typed by ID as a test run or the picked
 * session and story as normal progress.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugPanel : MonoBehaviour {
    public GameObject btn_debug;
    public GameObject mainPanel;

    public const string panelName = "DebugPanel";
    public InputField m_storyID;
    public Dropdown m_section;
    public Dropdown m_story;

    public static DebugPanel Show() {
        // Hide removes by the same panelName, so both must use this constant.
        return PanelManager.Instance.ShowPanel_PFBPath<DebugPanel>("Panels/DebugPanel",
            PanelConfig.E_PanelLayer.layer_tip, DebugPanel.panelName);
    }

    public static void Hide() {
        PanelManager.Instance.RemovePanel(DebugPanel.panelName);
    }

    private void Awake() {
        btn_debug.SetActive(true);
        mainPanel.SetActive(false);

        m_section.ClearOptions();
        var strs = new List<string>();
        for (int i = 0; i < TableData.s_sessionList.Count; ++i) {
            strs.Add(TableData.s_sessionList[i].name);
        }

        m_section.AddOptions(strs);
        if (strs.Count > 0)
            m_section.value = 0;

        m_story.ClearOptions();
        // Fills the story dropdown for the section selected above.
        OnSectionSelect();
    }

    public void OnStartStoryClicked() {
        if (m_storyID.text.Length == 0)
            return;
        // Runs as a test story, so saved progress is left unchanged.
        GameManager.Instance.StartTestStory(m_storyID.text);
    }

    public void OnSectionSelect() {
        var idx = m_section.value;
        var data = TableData.s_sessionList[idx];
        m_story.ClearOptions();
        var strs = new List<string>();
        for (int i=0; i<data.storyList.Count; ++i) {
            // Each label shows a one-based position plus the story id.
            strs.Add("剧情 " + (i+1) + "  (" + data.storyList[i].id+")");
        }
        m_story.AddOptions(strs);
        m_story.value = 0;
    }

    public void OnStartStoryBuySection() {
        // Writes the chosen indexes to the save before GameManager selects and starts them.
        PlayerData.Data.sessionIndex = m_section.value;
        PlayerData.Data.storyIndex = m_story.value;
        PlayerData.Save();
        GameManager.Instance.SetSessionByIndex(PlayerData.Data.sessionIndex);
        GameManager.Instance.SetStoryByIndex(PlayerData.Data.storyIndex);
        GameManager.Instance.StartStory();
    }
}
