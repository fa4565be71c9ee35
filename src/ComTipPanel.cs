/*
 * Static Show loads the tip prefab through PanelManager on the tip layer under the fixed name
 * panelName. Init then fills the texts, sets the button layout and stores the callback, and Hide
 * removes the panel by that name. The OK and Cancel handlers remove the panel and then pass true
 * or false to the stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ComTipPanel : MonoBehaviour
{
    private const string panelName = "ComTipPanel";
    [SerializeField]
    private Text m_title;
    [SerializeField]
    private Text m_note;
    [SerializeField]
    private RectTransform m_okBtn;
    [SerializeField]
    private RectTransform m_cancelBtn;
    [SerializeField]
    private Text m_okBtnText;

    private Action<bool> m_callBack;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public static ComTipPanel Show(string title, string note, Action<bool> ac = null, bool showCancel = false, bool showClose = false, int soundType = 0)
    {
        GameObject panel = PanelManager.Instance.ShowPanel_PFBPath("CoreSource/ComTipPanel", PanelConfig.E_PanelLayer.layer_tip, panelName);
        ComTipPanel tip = panel.GetComponent<ComTipPanel>();
        tip.Init(title, note, ac, showCancel, showClose, soundType);

        return tip;

    }
    public static void Hide()
    {
        PanelManager.Instance.RemovePanel(panelName);
    }

    public void Init(string title, string note, Action<bool> ac, bool showCancel, bool showClose, int soundType)
    {

        // A null or empty title keeps whatever title text the prefab already shows; note is always
        // assigned.
        if (!string.IsNullOrEmpty(title))
        {
            m_title.text = title;
        }
        m_note.text = note;
        m_callBack = ac;
        if (showCancel)
        {
            m_cancelBtn.gameObject.SetActive(true);
            // OK is mirrored across the centre from Cancel: Cancel at x = 120 puts OK at x = -120,
            // keeping OK's own y.
            m_okBtn.anchoredPosition = new Vector2(-m_cancelBtn.anchoredPosition.x, m_okBtn.anchoredPosition.y);
        }
        else
        {
            m_cancelBtn.gameObject.SetActive(false);
            // Without Cancel, OK is centred horizontally.
            m_okBtn.anchoredPosition = new Vector2(0, m_okBtn.anchoredPosition.y);
        }
    }
    public void OnSureClicked()
    {
        // The callback is read before RemovePanel and invoked after it, so the caller's code runs
        // with the removal already requested.
        Action<bool> ac = m_callBack;
        PanelManager.Instance.RemovePanel(gameObject);

        if (ac != null)
        {
            ac(true);
        }
    }
    public void OnCancelClicked()
    {
        Action<bool> ac = m_callBack;
        PanelManager.Instance.RemovePanel(gameObject);
        if (ac != null)
        {
            ac(false);
        }
    }

    public void SetOkBtnText(string okText)
    {
        m_okBtnText.text = okText;
    }
}
