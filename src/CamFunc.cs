/*
 * Runs a timing mini-game. Awake reads item count, target times, clock speeds and a tolerance from
 * GameManager's parameter string, and StartGame spawns one CamFuncItem per target at spread-out
 * positions. Each item reports to ItemStoped when it stops. Once all have stopped, the win panel
 * shows if every item hit its target, otherwise the restart panel, which rebuilds the items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CamFunc : RTBase {
    public GameObject pfb_item;
    public GameObject m_startPanel;
    public GameObject m_reStartPanel;
    public GameObject m_winPanel;
    public RectTransform m_itemsContainer;
    public int m_itemCount = 0;
    /// <summary>
    /// Target times in hundredths of a second, parallel to m_timeScale; both need at least
    /// m_itemCount entries.
    /// </summary>
    public List<int> m_times = new List<int>();
    public List<float> m_timeScale = new List<float>();
    /// <summary>
    /// Allowed miss in hundredths on either side of a target; 300 is three seconds.
    /// </summary>
    public int m_timeDis = 300;

    public int minx = -400;
    public int maxx = 400;
    public int miny = -600;
    public int maxy = 600;
    public int minDis = 300;

    /// <summary>
    /// Positions by spawn index; entries already here are reused, so a restart keeps the same
    /// layout.
    /// </summary>
    public List<Vector2> m_posList = new List<Vector2>();

    List<CamFuncItem> m_items = new List<CamFuncItem>();

    void Awake() {
        if (GameManager.Valied) {
            var prams = GameManager.Instance.GamePfbPrames;
            var ps = prams.Split('|');
            if (ps.Length > 0) {
                int i = 0;
                int count = 0;
                int.TryParse(ps[i++], out count);
                // Expected form is count, a time and scale per item, then the tolerance:
                // "2|500|1.0|800|1.5|300" has 6 parts = 2*2+2. Any other length keeps the
                // inspector values.
                if (ps.Length == count*2+2) {  //检查配置是否有效
                    m_itemCount = count;
                    m_times.Clear();
                    m_timeScale.Clear();
                    for (int n = 0; n < m_itemCount; ++n) {
                        int time = 0;
                        int.TryParse(ps[i++], out time);
                        m_times.Add(time);
                        float scale = 1.0f;
                        // Invariant culture so "1.5" parses the same under any system locale.
                        float.TryParse(ps[i++], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out scale);
                        m_timeScale.Add(scale);
                    }
                    int.TryParse(ps[i++], out m_timeDis);
                }
            }
        }

        m_startPanel.SetActive(true);
        m_reStartPanel.SetActive(false);
        m_winPanel.SetActive(false);
    }

    public void StartGame()
    {
        cleanItems();
        for (int i=0; i<m_itemCount; ++i) {
            var go = GameObject.Instantiate(pfb_item);
            go.SetActive(true);
            var cfi = go.GetComponent<CamFuncItem>();
            cfi.RT.SetParent(m_itemsContainer);
            cfi.RT.localScale = Vector2.one;
            cfi.RT.anchoredPosition = getPos();
            cfi.SetTargetTime(m_times[i], m_timeDis, m_timeScale[i]);
            cfi.m_parent = this;
            m_items.Add(cfi);
        }
    }

    void cleanItems()
    {
        for (int i=0; i<m_items.Count; ++i) {
            GameObject.DestroyObject(m_items[i].gameObject);
        }
        m_items.Clear();
    }

    Vector2 getPos() {
        // Indexed by current item count, so the nth spawned item takes the nth stored position.
        if (m_posList.Count > m_items.Count) 
            return m_posList[m_items.Count];
        
        // Starts below minDis so the loop body runs at least once.
        int nearest = minDis-1;
        Vector2 ret = Vector2.zero;
        while (nearest < minDis) {
            // Integer Range excludes its max, hence +1 so both bounds can be picked.
            ret = new Vector2(UnityEngine.Random.Range(minx, maxx + 1), UnityEngine.Random.Range(miny, maxy + 1));
            if (m_items.Count == 0) {
                break;
            }
            // Distances are truncated to int, so 299.9 counts as 299 and is rejected when minDis
            // is 300.
            nearest = (int)Vector2.Distance(ret, m_items[0].RT.anchoredPosition);
            for (int i = 1; i < m_items.Count; ++i) {
                var distance = (int)Vector2.Distance(ret, m_items[i].RT.anchoredPosition);
                if (distance < nearest) {
                    nearest = distance;
                }
            }
        }
        m_posList.Add(ret);
        return ret;
    }

    public void ItemStoped(CamFuncItem item) {
        //检查一下其他的item是否已经停止
        bool allStopped = true;
        bool allSucceeded = true;
        for (int i=0; i< m_items.Count; ++i) {
            allStopped = allStopped && m_items[i].Stoped();
            // Returns while any item still runs, so only the last item to stop shows a panel.
            if (!allStopped) { 
                return;
            }
            allSucceeded = allSucceeded && m_items[i].Success();
        }
        if (allSucceeded) {
            m_winPanel.SetActive(true);
        } else {
            m_reStartPanel.SetActive(true);
        }
    }

    public void OnReStart() {
        m_reStartPanel.SetActive(false);
        StartGame();
    }

    public void OnWinOk() {
        gameObject.SetActive(false);
        // Destroys only this component; its GameObject stays inactive.
        GameObject.DestroyObject(this);
        EventDispatcher.Broadcast(EventName.EV_SinglePrefabFinish);
    }
}
