/*
 * Shows effect prefabs inside a uGUI RawImage: UGuiEffectManager gives this component a camera
 * that renders them into a RenderTexture sized to this rect. Awake reserves a camera slot from the
 * manager and OnDestroy frees it. StartShow, run from OnEnable and Start, builds the texture, has
 * the manager create the camera and then shows each UGuiEffectData; StopShow, run from OnDisable,
 * tears these down. Update passes the per-frame tick to each data only while showing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(RawImage))]
public class UGuiEffect : MonoBehaviour
{
  [SerializeField]
  private float m_cameraSize = 1;
  [SerializeField]
  private Color m_cameraColor = new Color(0.5f, 0.5f, 0.5f, 0);

  private RawImage m_rawImage = null;
  private RenderTexture m_renderTexture = null;

  private Color m_rawImageColor = new Color(1, 1, 1, 1);

  [HideInInspector]
  public Camera EffectCamera = null;

  private int m_cameraId = -1;
  public int CameraId { get { return m_cameraId; } }

  public RenderTexture RenderTarget { get { return m_renderTexture; } }

  public float CameraSize
  {
    set
    {
      m_cameraSize = value;
      if (EffectCamera != null)
      {
        EffectCamera.orthographicSize = value;
      }
    }
    get { return m_cameraSize; }
  }

  public Color CameraColor
  {
    set
    {
      m_cameraColor = value;
      if (EffectCamera != null)
      {
        EffectCamera.backgroundColor = value;
      }
    }
    get { return m_cameraColor; }
  }

  /// <summary>
  /// The full colour is always stored, but it reaches the image only while a RenderTexture exists.
  /// Otherwise alpha is written as 0, and StartShow applies the stored colour once the texture is
  /// made.
  /// </summary>
  public Color RawImageColor
  {
    set
    {
      m_rawImageColor = value;
      if (m_rawImage != null)
      {
        if (m_renderTexture != null)
        {
          m_rawImage.color = m_rawImageColor;
        }
        else
        {
          Color col = m_rawImageColor;
          col.a = 0;
          m_rawImage.color = col;
        }
      }
    }
    get { return m_rawImageColor; }
  }


  public Action OnEffectShow;
  public Action<UGuiEffect> OnEffectEmpty;

  private RectTransform _rt = null;
  public RectTransform RT
  {
    get
    {
      if (_rt == null)
      {
        _rt = this.gameObject.GetComponent<RectTransform>();
      }
      return _rt;
    }
  }

  private int _FrameIndex;
  public int FrameIndex
  {
    get { return _FrameIndex; }
  }

  private bool m_bShow = false;
  public bool IsShow
  {
    get { return m_bShow; }
  }

  /// <summary>
  /// Slots grow in steps of D_LEN. A removal leaves a null hole that the next add reuses, so an
  /// entry's EffectIndex stays fixed for its life. _effectCount tracks the non-null slots.
  /// </summary>
  private UGuiEffectData[] _effectList;
  private const int D_LEN = 4;
  private int _effectCount = 0;

  public UGuiEffectData GeteffectData(int index)
  {
    if (_effectList == null)
    {
      return null;
    }
    if (index >= 0 && index < _effectList.Length)
    {
      return _effectList[index];
    }
    return null;
  }
  public void RemoveEffectDataAt(int index)
  {
    RemoveEffectData(GeteffectData(index));
  }
  /// <summary>
  /// Hides first, so the manager destroys the spawned object while the data is still registered,
  /// then frees its slot. OnEffectEmpty may fire if this was the last one.
  /// </summary>
  public void RemoveEffectData(UGuiEffectData data)
  {
    if (data == null)
    {
      return;
    }
    data.HideEffect();
    _removeEffect(data);
  }

  void Awake()
  {
    m_rawImage = gameObject.GetComponent<RawImage>();
    m_cameraId = UGuiEffectManager.Instance.GetCameraIndex();
    m_rawImage.color = new Color(m_rawImage.color.r, m_rawImage.color.g, m_rawImage.color.b, 0);
    m_rawImage.raycastTarget = false;
  }

  void OnDestroy()
  {
    // Reading Instance when no manager exists would load a new one from Resources, so the slot is
    // released only if a manager is still alive.
    if (UGuiEffectManager.isValied())
    {
      UGuiEffectManager.Instance.ReleaseCameraIndex(m_cameraId);
    }
  }

  // Use this for initialization
  void Start()
  {
    // Through UGuiEffectManager.Create, the node is added after Awake and OnEnable have run, and
    // OnEnable's StartShow found an empty list and returned, so this call is the one that starts
    // the show.
    StartShow();
  }


  public UGuiEffectData AddEffectNode(string effectName)
  {
    return AddEffectNode(UGuiEffectManager.LoadEffectPFB(effectName));
  }
  public UGuiEffectData AddEffectNode(GameObject pfb)
  {
    // Adding does not call ShowEffect, so a node added while already showing stays hidden until it
    // is shown explicitly or StartShow runs again.
    UGuiEffectData data = new UGuiEffectData(this, pfb);
    _addEffect(data);
    return data;
  }



  // Update is called once per frame
  void Update()
  {
    if (!m_bShow)
    {
      return;
    }
    this._FrameIndex++;
    if (_effectCount > 0 && _effectList != null)
    {
      int Len = _effectList.Length;
      // A data's Update may remove itself through RemoveEffectData, which only nulls its slot, so
      // the cached Len stays valid.
      for (int i = 0; i < Len; i++)
      {
        if (_effectList[i] != null)
        {
          _effectList[i].Update();
        }
      }
    }
  }

  public void StartShow()
  {
    if (m_bShow || _effectCount == 0)
    {
      return;
    }
    // IsShow must already be true for the loop below, because UGuiEffectData.ShowEffect returns
    // early while its parent is not showing.
    m_bShow = true;
    if (m_renderTexture != null)
    {
      StopShow();
    }
    if (m_renderTexture == null)
    {
      // Texture size comes from the rect's size; it is not resized if the rect changes later.
      m_renderTexture = new RenderTexture((int)(RT.rect.width), (int)(RT.rect.height), 24);
      m_renderTexture.antiAliasing = 4;
      m_rawImage.texture = m_renderTexture;
      m_rawImage.color = m_rawImageColor;
    }
    // Runs after the texture exists because the camera takes RenderTarget as its targetTexture,
    // and before the effects are shown because ShowEffectNode returns early without a camera and
    // texture.
    UGuiEffectManager.Instance.InitEffectCamera(this);
    _FrameIndex = 0;
    int Len = _effectList.Length;
    for (int i = 0; i < Len; i++)
    {
      if (_effectList[i] != null)
      {
        _effectList[i].ShowEffect();
      }
    }
    if (OnEffectShow != null)
    {
      OnEffectShow();
    }
  }

  public void StopShow()
  {
    if (!m_bShow)
    {
      return;
    }
    m_bShow = false;
    _FrameIndex = 0;
    if (m_renderTexture != null)
    {
      // Alpha goes back to 0 below, as in Awake, since the texture is gone.
      DestroyObject(m_renderTexture);
      m_renderTexture = null;
      m_rawImage.color = new Color(m_rawImage.color.r, m_rawImage.color.g, m_rawImage.color.b, 0);
    }
    if (!UGuiEffectManager.isValied())
    {
      return;
    }
    UGuiEffectManager.Instance.UnInitEffectCamera(this);
    if (_effectCount > 0)
    {
      int Len = _effectList.Length;
      for (int i = 0; i < Len; i++)
      {
        if (_effectList[i] != null)
        {
          _effectList[i].HideEffect();
        }
      }
    }
  }

  public void SetEffectShow(bool show, int index = -1)
  {
    if (index < 0)
    {
      if (_effectCount > 0)
      {
        int Len = _effectList.Length;
        for (int i = 0; i < Len; i++)
        {
          if (_effectList[i] != null)
          {
            _effectList[i].SetEffectShow(show);
          }
        }
      }
    }
    else
    {
      UGuiEffectData data = GeteffectData(index);
      if (data != null)
      {
        data.SetEffectShow(show);
      }
    }
  }

  void OnEnable()
  {
    StartShow();
  }
  void OnDisable()
  {
    StopShow();
  }

  private void _initEffectList()
  {
    if (_effectList == null)
    {
      _effectList = new UGuiEffectData[D_LEN];
    }
  }


  /// <summary>
  /// Returns the slot used, or -1 for null data, which is not counted. When all slots are full, the
  /// array grows by D_LEN and the data takes the first new slot: with 4 full it becomes 8 long and
  /// both the data and the return value use index 4.
  /// </summary>
  private int _addEffect(UGuiEffectData data)
  {
    if (data == null)
    {
      return -1;
    }
    _initEffectList();
    ++_effectCount;
    for (int i = 0; i < _effectList.Length; i++)
    {
      if (_effectList[i] == null)
      {
        _effectList[i] = data;
        data.EffectIndex = i;
        return i;
      }
    }
    UGuiEffectData[] newList = new UGuiEffectData[_effectList.Length + D_LEN];
    for (int i = 0; i < _effectList.Length; i++)
    {
      newList[i] = _effectList[i];
    }
    newList[_effectList.Length] = data;
    data.EffectIndex = _effectList.Length;
    _effectList = newList;
    return _effectList.Length - D_LEN;
  }
  private void _removeEffect(UGuiEffectData data)
  {
    if (data == null || _effectList == null)
    {
      return;
    }
    for (int i = 0; i < _effectList.Length; i++)
    {
      if (_effectList[i] != null && _effectList[i] == data)
      {
        _effectList[i] = null;
        --_effectCount;
        if (_effectCount <= 0)
        {
          _effectCount = 0;
          if (OnEffectEmpty != null)
          {
            OnEffectEmpty(this);
          }
        }
        break;
      }
    }
  }
}
