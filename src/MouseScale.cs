/*
 * Zooms the story show panel uniformly by 0.05 per scroll notch while Left Alt and S are held,
 * keeping the scale between minScale and maxScale.
 */
using UnityEngine;
using UnityEngine.UI;

public class MouseScale : RTBase
{
	[HideInInspector]
    public RectTransform m_target;
    public float maxScale = 3.0f;
    public float minScale = 0.3f;
    private float m_scale = 1;
    void Start()
    {
        m_target = StoryEditorPanel.s_storyShowPanel.RT;
        m_scale = m_target.localScale.x;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.S))
        {
            float sw = Input.GetAxis("Mouse ScrollWheel");
            // The bound is checked before stepping, so the scale never passes maxScale: from 2.9
            // it steps to 2.95, but from 2.96 it stays.
            if (sw > 0 && m_scale <= maxScale - 0.05f)
            {
                m_scale += 0.05f;
                m_target.localScale = Vector2.one * m_scale;
            }
            else if (sw < 0 && m_scale >= minScale + 0.05f)
            {
                m_scale -= 0.05f;
                m_target.localScale = Vector2.one * m_scale;
            }
        }
    }
}
