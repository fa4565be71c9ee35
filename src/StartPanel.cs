/*
 * Runs the start menu, whose three stages are shown one at a time: click-to-start, mode select and
 * session select. Continue is offered only when saved progress is past the first story. New game,
 * continue and session choice each read or write the PlayerData indices, push them into
 * GameManager and start the story. FromTo lets the next StartPanel skip the click-to-start stage
 * and is cleared on every wake. Clicking the session title more than ten times lists every loaded
 * session instead of only those reached.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartPanel : MonoBehaviour {
    public RectTransform btn_new;                   //重新开始
    public RectTransform btn_continue;              //继续
    public RectTransform btn_select;                //章节选择
    public GameObject m_langBtn;
    public Text m_langText;

    public GameObject m_ClickStart;                 //点击开始
    public GameObject m_ModeSelect;                 //模式选择
    public GameObject m_SectionSelect;              //章节选择

    public GameObject pfb_session;                  //章节项
    public RectTransform m_sessionList;

    public const string panelName = "StartPanel";

    public static int FromTo = 0;

    public static StartPanel Show()
    {
        return PanelManager.Instance.ShowPanel_PFBPath<StartPanel>("Panels/StartPanel", PanelConfig.E_PanelLayer.layer_sceneUI, panelName);
    }
    public static void Hide()
    {
        PanelManager.Instance.RemovePanel(panelName);
    }
    void Awake()
    {
        m_ClickStart.SetActive(true);
        m_ModeSelect.SetActive(false);
        m_SectionSelect.SetActive(false);
        m_langBtn.SetActive(false);
        // Progress counts as saved when either index is above zero; for example, session 0 with
        // story 2 shows Continue.
        btn_continue.gameObject.SetActive(PlayerData.Data.sessionIndex > 0 || PlayerData.Data.storyIndex > 0);
        // Set to 1 by OnMakerClicked, so the next StartPanel to wake opens directly at mode
        // select.
        if (FromTo == 1)
        {
            OnClickStart();
        }
        FromTo = 0;
    }

    public void OnClickStart()
    {
        m_ModeSelect.SetActive(true);
        m_ClickStart.SetActive(false);
    }

    public void OnContinueClicked()
    {
        GameManager.Instance.SetSessionByIndex(PlayerData.Data.sessionIndex);
        GameManager.Instance.SetStoryByIndex(PlayerData.Data.storyIndex);
        GameManager.Instance.StartStory();
    }

    public void OnNewGame()
    {
        // Continue's visibility stands for "progress exists". Here a notice asks for confirmation,
        // and only a true answer resets to session 0, story 0 and starts.
        if(btn_continue.gameObject.activeSelf)
        {
            NoticePanel.Show(CxLanguage.CxLanguage.Instance.GetUIText("renew_notice"), (bool b) =>
            {
                if(b)
                {
                    PlayerData.Data.sessionIndex = 0;
                    PlayerData.Data.storyIndex = 0;
                    PlayerData.Save();
                    GameManager.Instance.SetSessionByIndex(PlayerData.Data.sessionIndex);
                    GameManager.Instance.SetStoryByIndex(PlayerData.Data.storyIndex);
                    GameManager.Instance.StartStory();
                }
            });
        }
        else
        {
            PlayerData.Data.sessionIndex = 0;
            PlayerData.Data.storyIndex = 0;
            PlayerData.Save();
            GameManager.Instance.SetSessionByIndex(PlayerData.Data.sessionIndex);
            GameManager.Instance.SetStoryByIndex(PlayerData.Data.storyIndex);
            GameManager.Instance.StartStory();
        }
    }

    public void OnSelectSession()
    {
        m_ModeSelect.SetActive(false);
        m_SectionSelect.SetActive(true);
        InitSesions();
    }

    public void OnLangClicked()
    { 
        CxLanguage.CxLanguage.Instance.UseNextLanguage();
        PlayerData.Data.languageType = (int)CxLanguage.CxLanguage.Instance.LangType;
        PlayerData.Save();
        m_langText.text = CxLanguage.CxLanguage.Instance.LangName;
    }

    void InitSesions(bool showAll=false)
    {
        int childCount = m_sessionList.childCount;
        // Old entries are removed first, so each call rebuilds the list rather than adding to it.
        for (int i = childCount-1; i>=0; i--)
        {
            DestroyObject(m_sessionList.GetChild(i).gameObject);
        }
        // For example, when not finished and sessionIndex is 2, entries 0 to 2 are built; when
        // finished or showAll is set, every loaded session is built. Indices with no session are
        // skipped by the null check.
        int maxIndex = (PlayerData.Data.finished||showAll) ? (TableData.s_sessionList.Count-1) : PlayerData.Data.sessionIndex;
        for (int i=0;i<=maxIndex; i++)
        {
            TableData.SessionNode node = TableData.GetSessionByIndex(i);
            if (node != null)
            {
                GameObject go = GameObject.Instantiate(pfb_session);
                go.SetActive(true);
                SessionSelectItem item = go.GetComponent<SessionSelectItem>();
                item.RT.SetParent(m_sessionList);
                item.RT.localScale = Vector2.one;
                item.m_parent = this;
                // The list index, not node.id, is stored, because OnSessionItemClicked saves it as
                // sessionIndex.
                item.SetData(i, node);
            }
        }
    }

    public void OnMakerClicked()
    {
        FromTo = 1;
        GameManager.Instance.StartSingleStory(GameConfig.s_makerStoryID);
    }

    public void OnSessionItemClicked(SessionSelectItem item)
    {
        PlayerData.Data.sessionIndex = item.m_index;
        // Choosing a session always restarts at its first story and overwrites the saved progress.
        PlayerData.Data.storyIndex = 0;
        PlayerData.Save();
        GameManager.Instance.SetSessionByIndex(PlayerData.Data.sessionIndex);
        GameManager.Instance.SetStoryByIndex(PlayerData.Data.storyIndex);
        GameManager.Instance.StartStory();
    }

    public void ReturnModelPanel()
    {
        m_ModeSelect.SetActive(true);
        m_SectionSelect.SetActive(false);
    }

    /// <summary>
    /// Never reset, so once the eleventh click passes the check, every further click rebuilds the
    /// full list again.
    /// </summary>
    int m_titleClicked = 0;
    public void OnSessionsSelectTitle()
    {
        m_titleClicked++;
        if(m_titleClicked>10)
        {
            InitSesions(true);
        }
    }
}
