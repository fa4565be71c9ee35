/*
 * Shows a title and a message and hides itself on close.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryDescPanel : MonoBehaviour
{
    public Text m_title;
    public Text m_msg;

    public void OnClose()
    {
        gameObject.SetActive(false);
    }

    public void SetDesc(string title, string msg)
    {
        m_title.text = title;
        m_msg.text = msg;
    }
}
