/*
 * Message box with a note, OK and an optional Cancel button; the callback gets true for OK and
 * false for Cancel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StoryMessagePanel : MonoBehaviour
{
    [SerializeField]
    private Text m_note;
    [SerializeField]
    private RectTransform m_okBtn;

    [SerializeField]
    private RectTransform m_cancelBtn;
    
    private Action<bool> m_callBack;

    public void SetData(string note, Action<bool> ac, bool showCancel)
    {
        m_note.text = note;
        m_callBack = ac;
        if (showCancel)
        {
            m_cancelBtn.gameObject.SetActive(true);
            // OK moves to the mirror of Cancel's x, or to the center when Cancel is hidden.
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
        // Taken before hiding so the call goes to the callback set when the button was pressed.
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
}
