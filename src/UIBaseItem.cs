/*
 * A UI MonoBehaviour that owns a list of AcAction objects and advances them every frame after its
 * own updateItem hook. It also offers helpers for position, size, alpha and color on its
 * RectTransform and child Graphics. m_update is true only during Update; while it is set,
 * runAction and stopAction queue changes in m_actionsAdd and m_actionsDel instead of touching
 * m_actions. This keeps the list unmodified during the foreach in updateActions, which applies the
 * queues once it has updated every action.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

// 基本ui组建类，可以添加动作的类
public class UIBaseItem : MonoBehaviour
{
    public enum UIType
    {
        none,
        baseItem,                               // 基类
        image,
        label,
        complexLabel,
    }

    protected bool m_update = false;
    protected Graphic[] m_graphics;
    private RectTransform _rectTransform;
    private bool m_started;
    protected List<AcAction> m_actions = new List<AcAction>();
    protected List<AcAction> m_actionsDel = new List<AcAction>();
    protected List<AcAction> m_actionsAdd = new List<AcAction>();

    public UIBaseItem()
    {

    }

    public virtual UIType uiType {get{return UIType.baseItem;}}
    public RectTransform RT
    {
        get
        {
            if(_rectTransform == null)
            {
                _rectTransform = gameObject.GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
    }

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
        // The first Start call runs startItem; any later call runs reStartItem.
        if(!m_started)
        {
            m_started = true;
            startItem();
        }
        else
        {
            reStartItem();
        }
    }

    protected virtual void InitGraphic(bool reset = false)
    {
        if(reset || m_graphics == null)
        {
            // The Graphic array is cached after the first lookup, so children added later are
            // missed unless reset is true. setColor uses this cache, while getAlpha and setAlpha
            // query the children on each call.
            m_graphics = gameObject.GetComponentsInChildren<Graphic>();
        }
    }

    protected virtual void startItem()
    {
    }

    protected virtual void reStartItem()
    {
    }

    public virtual void setVisible(bool b)
    {
        gameObject.SetActive(b);
    }

    public virtual bool isVisible()
    {
        return gameObject.activeSelf;
    }

    void Update()
    {
        m_update = true;
        updateItem();                   // 更新自身
        updateActions();                // 更新动作
        m_update = false;
    }

    public void setPosition(float x, float y)
    {
        RT.anchoredPosition = new Vector2(x, y);
    }

    public void setWidth(float w)
    {
        RT.sizeDelta = new Vector2(w, RT.rect.height);
    }

    public void setHeight(float h)
    {
        RT.sizeDelta = new Vector2(RT.rect.width, h);
    }

    public void setSize(float w, float h)
    {
        RT.sizeDelta = new Vector2(w, h);
    }

    protected virtual void updateItem()
    {
    }

    public virtual float getAlpha()
    {
        // Reads only the first Graphic found, which includes one on this object itself; with none,
        // it reports full opacity.
        Graphic[] grps = gameObject.GetComponentsInChildren<Graphic>();
        if(grps.Length > 0)
        {
            return grps[0].color.a;
        }
        return 1f;
    }

    public virtual void setAlpha(float a)
    {
        Graphic[] grps = gameObject.GetComponentsInChildren<Graphic>();
        for (int i = 0; i < grps.Length; ++i)
        {
            grps[i].CrossFadeAlpha(a, 0f, true);
        }
    }

    public virtual void setColor(Color c)
    {
        InitGraphic();
        for (int i = 0; i < m_graphics.Length; ++i)
        {
            m_graphics[i].CrossFadeColor(c, 0f, true, true);
        }
    }

    protected void updateActions()
    {
        // What updateItem queued this frame is applied below with the rest.
        foreach(AcAction action in m_actions)
        {
            // An action stopped earlier this frame is skipped. One that finishes is queued for
            // removal rather than removed, because m_actions is being enumerated.
            if(!m_actionsDel.Contains(action))
            {
                action.update();
                if(action.finish())
                {
                    m_actionsDel.Add(action);
                }
            }
        }
        foreach(AcAction action in m_actionsDel)
        {
            m_actions.Remove(action);
        }
        // Removals are applied before additions, so an action stopped and run again in the same
        // frame stays in the list. Added actions get their first update on the next frame.
        foreach(AcAction action in m_actionsAdd)
        {
            m_actions.Add(action);
        }
        m_actionsDel.Clear();
        m_actionsAdd.Clear();
    }

    public bool runningAction(AcAction action = null)
    {
        if(action != null)
        {
            return m_actions.Contains(action);
        }
        return m_actions.Count > 0;
    }

    public void runAction(AcAction action)
    {
        if(action != null)
        {
            // runWidthTarget runs immediately, so start values are captured at the call even when
            // the action is only queued.
            action.runWidthTarget(gameObject);
            if(m_update)
            {
                m_actionsAdd.Add(action);
            }
            else
            {
                m_actions.Add(action);
            }
        }
    }

    public void stopAction(AcAction action)
    {
        if(action != null)
        {
            if(m_update)
            {
                m_actionsDel.Add(action);
            }
            else
            {
                m_actions.Remove(action);
            }
        }
    }

    public void removeAllAction()
    {
        if(m_update)
        {
            // Here stopAction only queues the action, so enumerating m_actions stays valid.
            foreach(AcAction action in m_actions)
            {
                stopAction(action);
            }
        }
        else
        {
            m_actions.Clear();
        }
    }

    public void setAllActionActivity(bool b)
    {
        foreach(AcAction action in m_actions)
        {
            action.Active = b;
        }
    }
}
