/*
 * Message box with a title, a note, an OK button and an optional Cancel button. The callback gets
 * true for OK and false for Cancel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SE_TipsPanel : MonoBehaviour
{

    [SerializeField]
    private Text m_title;

    // 文本显示
    [SerializeField]
    private Text m_note;

    [SerializeField]
    private RectTransform m_okBtn;

    [SerializeField]
    private RectTransform m_cancelBtn;

    [SerializeField]
    private Text m_okBtnText;

    //回调
    private Action<bool> m_callBack;

    public void Init(string title, string note, Action<bool> ac, bool showCancel)
    {
        // An empty title keeps the text that was already there.
        if (!string.IsNullOrEmpty(title))
        {
            m_title.text = title;
        }
        m_note.text = note;
        m_callBack = ac;
        if (showCancel)
        {
            m_cancelBtn.gameObject.SetActive(true);
            // Places OK at the mirror of Cancel's x, so Cancel at 120 puts OK at -120; alone, OK
            // is centered at 0.
            m_okBtn.anchoredPosition = new Vector2(-m_cancelBtn.anchoredPosition.x, m_okBtn.anchoredPosition.y);
        }
        else
        {
            m_cancelBtn.gameObject.SetActive(false);
            m_okBtn.anchoredPosition = new Vector2(0, m_okBtn.anchoredPosition.y);
        }
    }

    public void OnSureClicked()
    {
        // Taken before hiding so the call goes to the callback that was set when the button was
        // pressed.
        var ac = m_callBack;
        gameObject.SetActive(false);
        if(ac != null)
        {
            ac(true);
        }
    }

    public void OnCancelClicked()
    {
        var ac = m_callBack;
        gameObject.SetActive(false);
        if(ac != null)
        {
            ac(false);
        }
    }

    public void SetOkBtnText(string okText)
    {
        m_okBtnText.text = okText;
    }
}
