/*
 * Turns pointer input on a UI panel into an on-screen joystick and a click event. Pressing places
 * the rocker at the touch point and allows dragging. Dragging shows and moves the rocker only when
 * it is enabled, releasing hides it, and every click is broadcast.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StoryTouchPanel : RTBase, IPointerDownHandler, IDragHandler, IEventSystemHandler, IPointerUpHandler, IPointerClickHandler
{
    public se_rocker m_rocker;
    public StoryActionShowPanel m_showPanel;

    private bool m_showRocker;
    private bool m_drogValue;

    private Vector2 m_startPoint = Vector2.zero;
    private Vector2 m_dict = Vector2.zero;

    public void SetRockerEnable(bool b)
    {
        m_showRocker = b;
        m_drogValue = false;
        // Turning the rocker off resets and hides a rocker already on screen. Turning it on does
        // not show it until the next drag.
        if(!m_showRocker && m_rocker.gameObject.activeSelf)
        {
            m_rocker.Init();
            m_rocker.gameObject.SetActive(false);
        }
    }

    void Awake()
    {
        m_rocker.gameObject.SetActive(false);
    }

    //拖拽
    public void OnDrag(PointerEventData eventData)
    {
        if(m_showRocker && m_drogValue)
        {
            if(!m_rocker.gameObject.activeSelf)
            {
                m_rocker.Init();
                m_rocker.gameObject.SetActive(true);
            }
            m_rocker.OnDrog(eventData.position);
        }
    }

    //点击事件
    public void OnPointerClick(PointerEventData eventData)
    {
        EventDispatcher.Broadcast(EventName.EV_StoryTouchClick);
    }

    //触碰
    public void OnPointerDown(PointerEventData eventData)
    {
        // Converts the pointer position into the panel's space so the rocker appears under the
        // finger.
        m_startPoint = RT.InverseTransformPoint(eventData.position);
        m_rocker.RT.anchoredPosition = m_startPoint;
        m_drogValue = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        m_drogValue = false;
        if (m_rocker.gameObject.activeSelf)
        {
            m_rocker.Init();
            m_rocker.gameObject.SetActive(false);
        }
    }
}
