/*
 * Creates one UGuiEffect from UGuiEffectManager on first call and fits it to this panel: parented
 * to it, same size, centred, unit scale.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ComEffectPanel : RTBase
{
    private UGuiEffect m_effect;
    private float m_sizeToPos = 40;

    public UGuiEffect Effect { get { return m_effect; } }

    public void InitEffect()
    {
        if (m_effect != null)
        {
            return;
        }
        m_effect = UGuiEffectManager.Instance.Create();
        // Camera size is half the panel height over m_sizeToPos; for example, a height of 400
        // gives 400 / 2 / 40 = 5.
        m_effect.CameraSize = RT.rect.height / 2 / m_sizeToPos;
        m_effect.RT.SetParent(gameObject.GetComponent<RectTransform>());
        m_effect.RT.sizeDelta = RT.rect.size;
        m_effect.RT.localScale = Vector2.one;
        m_effect.RT.localPosition = Vector2.zero;
    }
}
