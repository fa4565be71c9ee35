/*
 * Asks for a name, hands it to the callback on OK and uses a fixed default name when the field is
 * left empty; Cancel only closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SE_InputPanel : MonoBehaviour
{
    public Text m_title;
    public InputField m_input;
    Action<string> m_func;

    public void Init(string title, Action<string> callback)
    {
        m_title.text = title;
        m_func = callback;
        m_input.text = string.Empty;
    }

    public void OnOkClicked()
    {
        if (m_func != null)
        {
            if (string.IsNullOrEmpty(m_input.text))
            {
                m_func("未命名");
            }
            else
            {
                m_func(m_input.text);
            }
        }
        gameObject.SetActive(false);
    }

    public void OnCancelClicked()
    {
        gameObject.SetActive(false);
    }
}
