/*
 * Provides the in-game overlay: a home button with a confirm panel, and a fast-typewriter toggle.
 * The toggle starts from the saved player setting and stays hidden until an EV_ShowDDText event
 * shows it; a review-stop event hides it again. Changing the toggle saves the setting and
 * broadcasts EV_FastDDText with the new value.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI : RTBase
{
    public const string panelName = "GameUI";
    public GameObject SurePanel;
    public Toggle m_fast;

    void Awake()
    {
        SurePanel.SetActive(false);
        // The saved value is applied before the toggle is hidden, so it already shows the right
        // state when EV_ShowDDText reveals it.
        m_fast.isOn = PlayerData.Data.fastDDText;
        m_fast.gameObject.SetActive(false);
        EventDispatcher.AddListener(EventName.EV_SEStopReview, EV_SEStopReview);
        EventDispatcher.AddListener<bool>(EventName.EV_ShowDDText, EV_ShowDDText);
    }

    void OnDestroy()
    {
        EventDispatcher.RemoveListener(EventName.EV_SEStopReview, EV_SEStopReview);
        EventDispatcher.RemoveListener<bool>(EventName.EV_ShowDDText, EV_ShowDDText);
    }

    void EV_SEStopReview()
    {
        m_fast.gameObject.SetActive(false);
    }

    void EV_ShowDDText(bool b)
    {
        m_fast.gameObject.SetActive(b);
    }

    public static GameUI Show()
    {
        return PanelManager.Instance.ShowPanel_PFBPath<GameUI>("Panels/GameUI", PanelConfig.E_PanelLayer.layer_sceneUI, panelName);
    }
    public static void Hide()
    {
        PanelManager.Instance.RemovePanel(panelName);
    }
    public void OnHomeClicked()
    {
        SurePanel.SetActive(true);
    }

    public void Home_Exit()
    {
        SurePanel.SetActive(false);
    }

    public void Home_Home()
    {
        // Only the confirm choice leaves the scene; Home_Exit just closes the confirm panel.
        SceneManager.StartScene(SceneManager.SceneName.StartScene);
    }

    public void OnFastDDText()
    {
        // The setting is persisted before the broadcast goes out.
        PlayerData.Data.fastDDText = m_fast.isOn;
        PlayerData.Save();
        EventDispatcher.Broadcast<bool>(EventName.EV_FastDDText, m_fast.isOn);
    }
}
