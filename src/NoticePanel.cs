using UnityEngine;
using UnityEngine.UI;
using System;

public class NoticePanel : RTBase {

    public const string panelName = "NoticePanel";

    public Text m_note;
    public GameObject m_ok;
    public GameObject m_cancel;

    public System.Action<bool> m_func;

    /// <summary>
    /// Returns null if the panel manager does not create the panel, and then SetData is skipped.
    /// </summary>
    public static NoticePanel Show(string note,Action<bool> func)
    {
        NoticePanel panel = PanelManager.Instance.ShowPanel_PFBPath<NoticePanel>("Panels/NoticePanel", PanelConfig.E_PanelLayer.layer_tip, panelName);
        if (panel != null)
        {
            panel.SetData(note,func);
        }
        return panel;
    }

    public static void Hide()
    {
        PanelManager.Instance.RemovePanel(panelName);
    }

    public void SetData(string note,Action<bool> func)
    {
        m_note.text = note;
        m_func = func;
    }

    /// <summary>
    /// The callback runs before Hide, so it can still read this panel. A null callback just closes
    /// the panel. A notice the callback shows in its place stays.
    /// </summary>
    public void OnOk()
    {
        if(m_func!=null)
        {
            m_func(true);
        }
        if (PanelManager.Instance.GetPanel(panelName) == transform)
            Hide();
    }

    public void OnCancel()
    {
        if (m_func != null)
        {
            m_func(false);
        }
        if (PanelManager.Instance.GetPanel(panelName) == transform)
            Hide();
    }
}
