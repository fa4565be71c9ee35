/*
 * Holds one prefab for a UGuiEffect together with optional local position, scale and rotation
 * overrides and show and hide callbacks, and asks UGuiEffectManager to spawn or destroy its
 * object. Two flags decide that: m_bShow follows the parent's showing state, and m_bNeedShow is
 * the caller's own toggle; the manager is asked to spawn the object only when both are true.
 */
using System;
using UnityEngine;

public class UGuiEffectData
{
  private bool m_rePos, m_reScale, m_reRotate;
  private Vector3 m_pos, m_scale, m_rotate;
  private GameObject pfb_effect;


  public Action ShowAction;
  public Action HideAction;
  private string actionName = string.Empty;
  private WrapMode actionMode = WrapMode.Loop;

  public UGuiEffect m_parentEffect = null;

  private bool m_bShow = false;
  private int _FrameIndex;
  public UGuiEffectData(UGuiEffect parent, GameObject pfb)
  {
    pfb_effect = pfb;
    this.m_rePos = false;
    this.m_reScale = false;
    this.m_reRotate = false;
    this.m_parentEffect = parent;
  }


  public bool RePos { get { return m_rePos; } }
  public bool ReScale { get { return m_reScale; } }
  public bool ReRotate { get { return m_reRotate; } }
  public Vector3 P { get { return m_pos; } }
  public Vector3 S { get { return m_scale; } }
  public Vector3 R { get { return m_rotate; } }



  public GameObject EffectPfb { get { return pfb_effect; } }

  private bool m_bNeedShow = true;
  public bool NeedShow { get { return m_bNeedShow; } }

  public int FrameIndex { get { return _FrameIndex; } }
  public int EffectIndex { get; set; }

  private GameObject m_effectObj = null;
  public GameObject EffectObject { set { m_effectObj = value; } get { return m_effectObj; } }


  private bool m_bAutioRemove = false;
  private float m_fDuration = 0;
  public void SetAutioRemove(bool b, float duration)
  {
    this.m_bAutioRemove = b;
    this.m_fDuration = duration;
  }

  /// <summary>
  /// The auto-remove countdown runs only while shown, and only while the parent is showing, because
  /// the parent calls this from its own Update. For example, 1.5 s at 60 fps removes the data after
  /// about 90 frames.
  /// </summary>
  public void Update()
  {
    if (!m_bShow)
    {
      return;
    }
    this._FrameIndex++;
    if (m_bAutioRemove)
    {
      m_fDuration -= Time.deltaTime;
      if (m_fDuration < 0)
      {
        m_parentEffect.RemoveEffectData(this);
      }
    }
  }

  public void SetEffectData(GameObject pfb)
  {
    pfb_effect = pfb;
  }

  public void setEffectPosOffect(Vector3 offect)
  {
    this.m_pos = offect;
    this.m_rePos = true;
  }

  public void setEffectScale(Vector3 scale)
  {
    this.m_scale = scale;
    this.m_reScale = true;
  }

  public void setEffectRotate(Vector3 rotate)
  {
    this.m_rotate = rotate;
    this.m_reRotate = true;
  }

  /// <summary>
  /// Passing reShow true spawns again even when already shown; ShowEffectNode destroys the old
  /// object first, so this restarts the effect.
  /// </summary>
  public void ShowEffect(bool reShow = false)
  {
    if (m_bShow && !reShow)
    {
      return;
    }
    if (!m_parentEffect.IsShow)
    {
      return;
    }
    m_bShow = true;
    _FrameIndex = 0;
    if (!this.m_bNeedShow)
    {
      return;
    }
    UGuiEffectManager.Instance.ShowEffectNode(this);
  }

  public void HideEffect()
  {
    if (!m_bShow)
    {
      return;
    }
    m_bShow = false;
    _FrameIndex = 0;
    if (!this.m_bNeedShow)
    {
      return;
    }
    UGuiEffectManager.Instance.HideEffectNode(this);
  }

  public void SetEffectShow(bool b)
  {
    if (m_bNeedShow == b)
    {
      return;
    }
    m_bNeedShow = b;
    _FrameIndex = 0;
    // While not shown, the new flag is only stored and takes effect on the next ShowEffect.
    if (!m_bShow)
    {
      return;
    }
    if(m_bNeedShow)
      UGuiEffectManager.Instance.ShowEffectNode(this);
    else
      UGuiEffectManager.Instance.HideEffectNode(this);
  }
}
