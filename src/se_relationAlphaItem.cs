/*
 * Editor row for an alpha relation, with two distance fields and two alpha sliders whose values
 * are saved into SE_relationAlpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class se_relationAlphaItem : se_relationBaseItem
{
    public InputField m_maxDistance;
    public InputField m_minDistance;
    public Slider m_maxAlpha;
    public Slider m_minAlpha;

    /// <summary>
    /// The object passed to SetData, cast with as; the same object is held in _baseData.
    /// </summary>
    private SE_relationAlpha m_data;
    public override void SetData(SE_relationBase data)
    {
        base.SetData(data);
        m_data = data as SE_relationAlpha;
        m_maxDistance.text = m_data.m_maxDis.ToString();
        m_minDistance.text = m_data.m_minDis.ToString();
        m_maxAlpha.value = m_data.m_maxAlpha;
        m_minAlpha.value = m_data.m_minAlpha;
    }

    public override void OnSave()
    {
        base.OnSave();
        // On any failure the fields are reset to the stored values and a message is shown. Nothing
        // is written and the caller is not told.
        if (string.IsNullOrEmpty(m_maxDistance.text) || string.IsNullOrEmpty(m_minDistance.text))
        {
            m_maxDistance.text = m_data.m_maxDis.ToString();
            m_minDistance.text = m_data.m_minDis.ToString();
            StoryEditor.Instance.ShowPopMsg("透明绑定,信息不能为空");
            return;
        }

        int maxDis;
        int minDis;
        bool numbers = int.TryParse(m_maxDistance.text, out maxDis) & int.TryParse(m_minDistance.text, out minDis);

        // Both distances must be whole non-negative numbers and max at least min; equal values pass.
        if(!numbers || maxDis<minDis || maxDis<0 || minDis<0)
        {
            m_maxDistance.text = m_data.m_maxDis.ToString();
            m_minDistance.text = m_data.m_minDis.ToString();
            StoryEditor.Instance.ShowPopMsg("透明绑定，距离信息错误");
            return;
        }

        // Example: max 50 and min 10 are stored. The slider values are always taken as they are.
        m_data.m_maxDis = maxDis;
        m_data.m_minDis = minDis;
        m_data.m_maxAlpha = m_maxAlpha.value;
        m_data.m_minAlpha = m_minAlpha.value;
    }
}
