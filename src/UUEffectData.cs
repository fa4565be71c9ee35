/*
 * One node of a UUEffect: either an effect prefab or a player node identified by an integer, plus
 * optional position offset, scale and rotation overrides that this class only records. Two flags
 * gate showing: m_bShow follows the parent's render start and stop, and m_bNeedShow is the
 * caller's visibility switch. UGuiEffectManager is asked to show or hide the node only while both
 * allow it. An animation requested before the node's object exists is stored and played once
 * EffectObject is set.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class UUEffectData
{
    public enum EffectType
    {
        Effect = 0,
        Player = 1
    };

    public System.Action ShowAction;
    public System.Action HideAction;

    public EffectType m_type = EffectType.Effect;
    
    private bool m_rePos = false;
    private bool m_reScale = false;
    private bool m_reRotate = false;

    private Vector3 m_pos;
    private Vector3 m_scale;
    private Vector3 m_rotate;
    private GameObject pfb_effect;
    
    public UUEffect m_parentEffect;

    /// <summary>
    /// Stays -1 until a player node is set up.
    /// </summary>
    private int m_tt = -1;
    private bool m_bShow = false;

    /// <summary>
    /// Reset to 0 on every show, hide and visibility change.
    /// </summary>
    private int _FrameIndex = 0;
    public int FrameIndex
    {
        get
        {
            return _FrameIndex;
        }
    }

    private GameObject m_effectObj;

    public int EffectIndex
    {
        get;
        set;
    }

    public UUEffectData(UUEffect parent, GameObject pfb, EffectType t = EffectType.Effect)
    {
        m_type = EffectType.Effect;
        pfb_effect = pfb;
        m_rePos = false;
        m_reScale = false;
        m_reRotate = false;
        m_parentEffect = parent;
    }

    public UUEffectData(UUEffect parent, int tt)
    {
        m_type = EffectType.Player;
        m_tt = tt;
        m_rePos = false;
        m_reScale = false;
        m_reRotate = false;
        m_parentEffect = parent;
    }

    public bool RePos
    {
        get { return m_rePos; }
    }

    public bool ReScale
    {
        get { return m_reScale; }
    }

    public bool ReRotate
    {
        get { return m_reRotate; }
    }

    public Vector3 P
    {
        get { return m_pos; }
    }

    public Vector3 S
    {
        get { return m_scale; }
    }

    public Vector3 R
    {
        get { return m_rotate; }
    }

    public GameObject EffectPfb
    {
        get { return pfb_effect; }
    }

    public int TT
    {
        get { return m_tt; }
    }

    public GameObject EffectObject
    {
        get
        {
            return m_effectObj;
        }
        set
        {
            m_effectObj = value;
            // Replays the animation stored by an earlier PlayAction call made before the object
            // existed.
            if (m_effectObj != null && !string.IsNullOrEmpty(actionName))
            {
                PlayAction(actionName, actionMode);
            }
        }
    }

    public void SetEffectData(GameObject pfb)
    {
        pfb_effect = pfb;
        m_type = EffectType.Effect;
    }

    public void SetEffectPlayerData(int tt)
    {
        m_type = EffectType.Player;
        m_tt = tt;
    }

    private string actionName = string.Empty;
    private UnityEngine.WrapMode actionMode = WrapMode.Loop;
    /// <summary>
    /// Returns the clip length in seconds. Returns -1 when the object has no Animation or no clip
    /// of that name, or when the request is stored for later.
    /// </summary>
    public float PlayAction(string name, UnityEngine.WrapMode mode)
    {
        if (m_effectObj != null)
        {
            Animation anim = m_effectObj.GetComponent<Animation>();
            if (anim != null)
            {
                AnimationClip clip = anim.GetClip(name);
                if (clip != null)
                {
                    anim.wrapMode = mode;
                    // StopAll stops any other clip playing on the component first.
                    anim.Play(name,PlayMode.StopAll);
                    return clip.length;
                }
            }
        }
        else
        {
            // Only the latest request is kept. It isn't cleared after playing, so every newly
            // assigned EffectObject plays it again.
            actionName = name;
            actionMode = mode;
        }

        return -1;
    }

    public void setEffectPosOffect(Vector3 offect)
    {
        m_pos = offect;
        // These flags stay set once a value is given; the constructors start them cleared.
        m_rePos = true;
    }

    public void setEffectScale(Vector3 scale)
    {
        m_scale = scale;
        m_reScale = true;
    }

    public void setEffectRotate(Vector3 rotate)
    {
        m_rotate = rotate;
        m_reRotate = true;
    }

    public void ShowEffect(bool reShow = false)
    {        
        // reShow forces the manager call for a node that is already shown. Nothing shows while the
        // parent isn't rendering.
        if ((!reShow && m_bShow) || !m_parentEffect.IsShow)
        {
            return;
        }
        m_bShow = true;
        _FrameIndex = 0;
        // The shown state and the frame reset apply even while the caller has hidden the node, so
        // a later SetEffectShow(true) can show it at once.
        if (!m_bNeedShow)
        {
            return;
        }
        UGuiEffectManager.Instance.ShowUUEffectNode(this);
    }

    public void HideEffect()
    {
        // Mirrors ShowEffect: the manager is only told to hide a node it was told to show.
        if (!m_bShow)
        {
            return;
        }
        m_bShow = false;
        _FrameIndex = 0;
        if (!m_bNeedShow)
        {
            return;
        }
        UGuiEffectManager.Instance.HideUUEffectNode(this);
    }

    private bool m_bNeedShow = true;

    public bool NeedShow
    {
        get
        {
            return m_bNeedShow;
        }
    }

    public void SetEffectShow(bool b)
    {
        // Repeating the current value does nothing. A change reaches the manager only while the
        // parent is showing this node.
        if (m_bNeedShow == b)
        {
            return;
        }
        m_bNeedShow = b;
        _FrameIndex = 0;
        if (!m_bShow)
        {
            return;
        }
        if (m_bNeedShow)
        {
            UGuiEffectManager.Instance.ShowUUEffectNode(this);
        }
        else
        {
            UGuiEffectManager.Instance.HideUUEffectNode(this);
        }
    }
}
