/*
 * Keeps a UI Text showing the localized string for m_key. It listens for the UI language-changed
 * event from Awake, refreshes once right away, and stops listening on destroy.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CxUILang : MonoBehaviour
{
    private Text m_text;
    public string m_key = string.Empty;

    private void Awake()
    {
        EventDispatcher.AddListener(EventName.EV_UILangChanged, new EventHandler(this.EV_UILangChanged));
        this.EV_UILangChanged();
    }

    private void OnDestroy()
    {
        EventDispatcher.RemoveListener(EventName.EV_UILangChanged, new EventHandler(this.EV_UILangChanged));
    }

    public void SetKey(string key)
    {
        m_key = key;
        if (m_text != null)
        {
            m_text.text = CxLanguage.CxLanguage.Instance.GetUIText(this.m_key);
        }
    }

    private void EV_UILangChanged()
    {
        // SetKey updates the label only after this has found a Text component; before that it only
        // stores the key for the next refresh.
        m_text = base.gameObject.GetComponent<Text>();
        if (m_text != null)
        {
            m_text.text = CxLanguage.CxLanguage.Instance.GetUIText(this.m_key);
        }
            
    }
}
