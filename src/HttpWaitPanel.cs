/*
 * Animates a waiting indicator by stepping m_point through the positions in m_points every 0.1
 * seconds, taking one step on each enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class HttpWaitPanel : MonoBehaviour
{
    public RectTransform[] m_points;
    public RectTransform m_point;

    private int m_index = -1;
    private float m_delay = -1;


    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        m_delay -= Time.deltaTime;
        if (m_delay < 0)
        {
            nextPoint();
        }
    }

    void OnEnable()
    {
        nextPoint();
    }

    public void setText(string str)
    {

    }

    private void nextPoint()
    {
        // Wraps around: with three points, m_index goes -1, 0, 1, 2, 0. It is kept across
        // disables, so re-enabling resumes at the next point.
        m_index = (m_index + 1) % m_points.Length;
        m_point.anchoredPosition = m_points[m_index].anchoredPosition;
        m_delay = 0.1f;
    }

}
