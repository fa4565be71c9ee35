/*
 * Persistent singleton that tracks the current session and story, loads story data on demand and
 * switches scenes. StartStory and StoryFinished advance through TableData sessions, skipping empty
 * sessions and stories whose data fails to load, and save the position to PlayerData. Past the
 * last session it marks the game finished and returns to the start scene. StartTestStory bypasses
 * progress and flags a test run in GameConfig.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {

    static GameManager _instance;
	public static bool Valied { get { return _instance != null; } }

	public static GameManager Instance
	{
		get
		{
            // AddComponent runs Awake at once, which sets _instance, so the getter returns the new
            // object.
            if (_instance == null)
            {
                var go = new GameObject();
                go.AddComponent<GameManager>();
                go.name = "GameManager";
            }
			return _instance;
		}
	}
	
	void Awake()
	{
		// A second copy destroys itself, so only the first survives scene loads.
		if (_instance != null)
		{
			GameObject.DestroyObject(this.gameObject);
			return;
		}
		
		GameObject.DontDestroyOnLoad(this.gameObject);
		_instance = this;
	}

    
    /// <summary>
    /// Raw '|' separated parameters, read by prefabs such as CamFunc in their Awake.
    /// </summary>
    public string GamePfbPrames { get; set; }

    public int m_currentSessionIndex = 0;
    public TableData.SessionNode m_currentSessionData;
    public int m_currentStoryIndex;
    public TableData.StoryNode m_currentStoryData;

    public void InitGameData() {
        GameConfig.InitConfig();
        TableData.InitData();
    }

    public void SetSessionByIndex(int index)
    {
        m_currentSessionIndex = index;
        m_currentSessionData = TableData.GetSessionByIndex(index);
    }

    public void SetStoryByIndex(int index)
    {
        if (m_currentSessionData != null) {
            m_currentStoryIndex = index;
            // An index past the end falls back to story 0.
            if (m_currentSessionData.storyList.Count > index)
            {
                m_currentStoryData = m_currentSessionData.storyList[index];
            }
            else {
                m_currentStoryIndex = 0;
                m_currentStoryData = m_currentSessionData.storyList[0];
            }
        }
    }

    /// <summary>
    /// 开始剧情
    /// </summary>
    public void StartStory() {
        if (m_currentStoryData != null) {
            _loadStoryData(m_currentStoryData);
            if (m_currentStoryData.data == null) {
                Debug.LogError("加载剧情数据失败: id = " + m_currentStoryData.id);
                // Skips to the next loadable story; the check below is repeated because this may
                // change or clear the current story.
                _loadNextStory();
            }
            if (m_currentStoryData != null && m_currentStoryData.data != null) {
                PlayerData.Data.sessionIndex = m_currentSessionIndex;
                PlayerData.Data.storyIndex = m_currentStoryIndex;
                PlayerData.Save();

                GameConfig.s_bTestGame = false;
                GameConfig.s_testData = null;
                SceneManager.StartScene(SceneManager.SceneName.GameScene);
            }
        }
    }

    /// <summary>
    /// 开始单独的prefab游戏
    /// </summary>
    /// <param name="id"></param>
    public void StartSingleStory(int id)
    {
        StartTestStory(id.ToString());
    }

    public void StoryFinished()
    {
        // Saves the following story, so a resume starts after the one just finished.
        _loadNextStory();
        if (m_currentStoryData != null && m_currentStoryData.data != null) {
            //完成了，保存一下
            PlayerData.Data.sessionIndex = m_currentSessionIndex;
            PlayerData.Data.storyIndex = m_currentStoryIndex;
            PlayerData.Save();
        }
    }

    void _loadNextStory() {
        Resources.UnloadUnusedAssets();
        m_currentStoryIndex++;
        m_currentStoryData = null;
        if (m_currentSessionData.storyList.Count > m_currentStoryIndex)
        {
            m_currentStoryData = m_currentSessionData.storyList[m_currentStoryIndex];
            _loadStoryData(m_currentStoryData);
        }
        else
        {
            m_currentStoryIndex = 0;
            // Past the last story, move to the next session; a null from GetSessionByIndex marks
            // the end.
            m_currentSessionIndex++;
            m_currentSessionData = TableData.GetSessionByIndex(m_currentSessionIndex);
            while (m_currentSessionData!=null && m_currentSessionData.storyList.Count == 0) {
                Debug.LogError("story count is 0,session = " + m_currentSessionData.id);
                m_currentSessionIndex++;
                m_currentSessionData = TableData.GetSessionByIndex(m_currentSessionIndex);
            }
            if (m_currentSessionData == null) {
                // End of all sessions: flag finished and reset the saved position to the start.
                PlayerData.Data.finished = true;
                PlayerData.Data.sessionIndex = 0;
                PlayerData.Data.storyIndex = 0;
                PlayerData.Save();
                SceneManager.StartScene(SceneManager.SceneName.StartScene);
            }
            else
            {
                m_currentStoryData = m_currentSessionData.storyList[0];
                _loadStoryData(m_currentStoryData);
            }
        }
        if (m_currentStoryData != null && m_currentStoryData.data == null)
        {
            Debug.LogError("加载剧情数据失败: id = " + m_currentStoryData.id);
            // Recurses to skip each story whose data cannot be loaded, then returns so the check
            // is not repeated.
            _loadNextStory();
            return;
        }
    }

    void _loadStoryData(TableData.StoryNode node)
    {
        // Data already loaded is kept, so each story loads once.
        if (node.data != null)
        {
            return;
        }
        node.data = StoryData.loadStory(node.id.ToString());
    }

    public void StartTestStory(string storyname) {
        var data = StoryData.loadStory(storyname);
        if (data != null) {
            GameConfig.s_bTestGame = true;
            GameConfig.s_testData = data;

            SceneManager.StartScene(SceneManager.SceneName.GameScene);
        }
    }
}
