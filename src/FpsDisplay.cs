using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug-only overlay that shows the average FPS over a short window; the instance destroys itself
/// when debug is off.
/// </summary>
public class FpsDisplay : MonoBehaviour
{
    private static bool s_visible = true;

    public static void ChangeVisible()
    {
        s_visible = !s_visible;
    }

    /// <summary>
    /// At 0.066 s the label refreshes about every four frames at 60 FPS.
    /// </summary>
    float updateInterval = 0.066f;                              // 刷新FPS的时间间隔(秒)

    float accum;                                                // FPS计数累加器
    float frames;                                               // 帧数
    float timeleft;                                             // 刷新计时器

    public UnityEngine.UI.Text m_text;

    // Use this for initialization
    void Start ()
    {
        if (!GameConfig.s_debug)
        {
            GameObject.DestroyObject(gameObject);
        }
        else
        {
            timeleft = updateInterval;
        }
    }

    // Update is called once per frame
    void Update ()
    {
        timeleft -= Time.deltaTime;
        // Dividing timeScale by deltaTime gives the instantaneous frame rate; summing it and
        // dividing by the frame count averages it over the window.
        // A paused frame (time scale 0) has no rate and is not counted.
        if (Time.deltaTime > 0)
        {
            accum += Time.timeScale / Time.deltaTime;
            ++frames;
        }

        if (timeleft <= 0.0)
        {
            string fps = (accum / frames).ToString("f2");
            m_text.text = "FPS = " + fps;
            // Hiding uses a clear colour, so counting keeps running and showing it again needs no
            // reset.
            m_text.color = s_visible ? Color.white : Color.clear;
            timeleft = updateInterval;
            accum = 0f;
            frames = 0f;
        }

    }
}
