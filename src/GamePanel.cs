/*
 * Hosts the story player for the game scene. On wake it instantiates the show-panel prefab under
 * its own RectTransform and picks the story data to play. The story is started from Update rather
 * than Awake. When test mode is on, the data comes from GameConfig's test data; otherwise it comes
 * from GameManager's current story. When a review-stop event arrives, test mode returns to the
 * start scene, while normal play calls StoryFinished and queues whatever story data GameManager
 * then holds.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePanel : RTBase
{
    public const string panelName = "GamePanel";
    public GameObject pfb_storyShowPanel;
    StoryActionShowPanel m_showPanel;
    /// <summary>
    /// Set whenever m_data is replaced, and cleared by Update right after it calls StartReview, so
    /// each queued story starts once.
    /// </summary>
    bool m_bwaitStart;
    StoryData m_data;
    public static GamePanel Show()
    {
        return PanelManager.Instance.ShowPanel_PFBPath<GamePanel>("Panels/GamePanel", PanelConfig.E_PanelLayer.layer_gameUI, panelName);
    }

    public static void Hide()
    {
        PanelManager.Instance.RemovePanel(panelName);
    }

    void Awake()
    {
        EventDispatcher.AddListener(EventName.EV_SEStopReview, EV_SEStopReview);
        GameObject go = GameObject.Instantiate(pfb_storyShowPanel);
        go.SetActive(true);
        m_showPanel = go.GetComponent<StoryActionShowPanel>();
        m_showPanel.RT.SetParent(this.RT);
        m_showPanel.RT.localScale = Vector2.one;
        m_showPanel.RT.anchoredPosition = Vector2.zero;

        if (GameConfig.s_bTestGame && GameConfig.s_testData != null)
        {
            m_data = GameConfig.s_testData;
            m_bwaitStart = true;
            // Cleared so the test data is used by one GamePanel only; a later panel falls back to
            // GameManager's story.
            GameConfig.s_testData = null;
        }
        else if (GameManager.Instance.m_currentStoryData != null && GameManager.Instance.m_currentStoryData.data != null)
        {
            m_data = GameManager.Instance.m_currentStoryData.data;
            m_bwaitStart = true;
        }
    }

    void OnDestroy()
    {
        // Paired with the AddListener in Awake, so a destroyed panel is no longer called for this
        // event.
        EventDispatcher.RemoveListener(EventName.EV_SEStopReview, EV_SEStopReview);
    }

    void EV_SEStopReview()
    {
        if (GameConfig.s_bTestGame)
        {
            GameConfig.s_bTestGame = false;
            SceneManager.StartScene(SceneManager.SceneName.StartScene);
        }
        else
        {
            // After StoryFinished, GameManager's current story is read again; if it has data, that
            // data is queued for the next Update, and otherwise nothing new starts.
            GameManager.Instance.StoryFinished();
            if (GameManager.Instance.m_currentStoryData != null && GameManager.Instance.m_currentStoryData.data != null)
            {
                m_data = GameManager.Instance.m_currentStoryData.data;
                m_bwaitStart = true;
            }
        }
    }

    void Update()
    {
        if (m_bwaitStart && m_data != null)
        {
            m_bwaitStart = false;
            m_showPanel.StartReview(m_data, 0);
        }
    }
}
