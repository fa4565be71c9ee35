/*
 * One timer of the CamFunc game: Update advances a scaled clock until the player clicks or the
 * clock passes target plus tolerance, then colors the readout and reports to the parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class CamFuncItem : RTBase {
    public Text txt_target;
    public Text txt_time;

    public Color m_win;
    public Color m_failed;

    [HideInInspector]
    public int m_targetTime;
    float m_time;
    bool m_stoped;

    [HideInInspector]
    public CamFunc m_parent;
    int disTime = 5;
    float m_timeScale = 1f;

    public bool Stoped() {
        return m_stoped;
    }

    public bool Success() {
        // Target 500 with tolerance 300 succeeds for any stop from 200 to 800.
        return System.Math.Abs(m_targetTime - m_time) <= disTime;
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update() {
        if (!m_stoped) {
            // The clock counts hundredths of a second: at scale 1.5, one real second adds 150.
            m_time += (Time.deltaTime* 100)* m_timeScale;
            int hundredths = (int)m_time;
            // Shows seconds and hundredths, so 1234.7 becomes "12:34".
            txt_time.text = string.Format("{0:d2}:{1:d2}", hundredths/100, hundredths%100);
            if (m_time > (m_targetTime + disTime)) {
                m_stoped = true;
                txt_time.color = m_failed;
                if (m_parent != null) {
                    m_parent.ItemStoped(this);
                }
            }
        }
    }

    public void SetTargetTime(int time, int maxDisTime, float scale) {
        m_timeScale = scale;
        m_targetTime = time;
        txt_target.text = string.Format("{0:d2}:{1:d2}", time / 100, time % 100);
        txt_time.text = "00:00";
        disTime = maxDisTime;
        m_time = 0;
        m_stoped = false;
    }

    public void OnClicked() {
        if (!m_stoped) {
            m_stoped = true;
            txt_time.color = Success() ? m_win : m_failed;
            if (m_parent != null) {
                m_parent.ItemStoped(this);
            }
        }
    }
}
