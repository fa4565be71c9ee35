/*
 * Editor row for a distance relation, with one minimum-distance field and an obstacle toggle.
 */
using UnityEngine.UI;

public class se_relationDistanceItem : se_relationBaseItem
{
    public InputField m_distance;
    public Toggle m_toggle;

    private SE_relationDistance m_data;
    public override void SetData(SE_relationBase data)
    {
        base.SetData(data);
        m_data = data as SE_relationDistance;
        m_distance.text = m_data.m_minDis.ToString();
        m_toggle.isOn = m_data.m_bObstacle;
    }

    public override void OnSave()
    {
        base.OnSave();

        if(string.IsNullOrEmpty(m_distance.text))
        {
            m_distance.text = m_data.m_minDis.ToString();
            StoryEditor.Instance.ShowPopMsg("绑定最小距离不能为空");
            return;
        }

        int minDis;
        // Any whole number passes, including negative ones. "12.5" or plain text is rejected and
        // the field is reset to the stored value.
        if(!int.TryParse(m_distance.text, out minDis))
        {
            m_distance.text = m_data.m_minDis.ToString();
            StoryEditor.Instance.ShowPopMsg("绑定最小距离必须是整数");
            return;
        }

        m_data.m_minDis = minDis;
        m_data.m_bObstacle = m_toggle.isOn;
    }
}
