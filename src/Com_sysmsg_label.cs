/*
 * Sizes a system message label to fit its text. Awake records the starting height and clears the
 * text, and StartShow sets new text and widens the RectTransform while keeping that height.
 */
using UnityEngine;
using UnityEngine.UI;

public class Com_sysmsg_label : MonoBehaviour
{
    public Text m_text;
    public RectTransform m_textRT;
    private RectTransform _rt;
    /// <summary>对象的RectTransform</summary>
    public RectTransform rTransfrom
    {
        get
        {
            if (_rt == null)
            {
                _rt = gameObject.GetComponent<RectTransform>();
            }
            return _rt;
        }
    }
    /// <summary>对象的宽度</summary>
    private float width;
    /// <summary>对象的高度</summary>
    private float height;

    private void Awake()
    {
        height = rTransfrom.rect.height;
        Clean();
    }
    /// <summary>
    /// 清理工作
    /// </summary>
    public void Clean()
    {
        m_text.text = string.Empty;
        width = 0;
    }
	
    public void StartShow(string str)
    {
        m_text.text = str;
        // Width is the preferred text width plus 60, never under 250: a preferred width of 100
        // gives 250, and 300 gives 360.
        width = m_text.preferredWidth + 60;
        if (width < 250)
        {
            width = 250;
        }
        rTransfrom.sizeDelta = new Vector2(width, height);
    }
}
