/*
 * A singleton that owns the effect cameras and spawns effect objects for UGuiEffect and UUEffect.
 * It is created from a Resources prefab on first Instance access and survives scene loads. Each
 * effect holds a slot in m_cameras for its lifetime through GetCameraIndex and ReleaseCameraIndex.
 * InitEffectCamera and UnInitEffectCamera create and destroy the camera in that slot each time the
 * effect starts or stops showing. ShowEffectNode instantiates a data's prefab as a child of its
 * effect's camera, and HideEffectNode destroys it. The UUEffect methods repeat these steps on the
 * same camera slots.
 */
using UnityEngine;
using System.Collections.Generic;

public class UGuiEffectManager : MonoBehaviour
{ 
  [SerializeField]
  private GameObject pfb_camera;
  [SerializeField]
  private GameObject pfb_effect;

  public GameObject pfb_uueffectItem;


  static UGuiEffectManager _instance = null;
  static string str_pfb_path = "CoreSource/UGuiEffectManager";
  private UGuiEffectManager()
  {
  }

  public static bool isValied()
  {
    return _instance != null;
  }

  public static UGuiEffectManager Instance
  {
    get
    {
      // Instantiate runs the new copy's Awake immediately, which assigns _instance, so the getter
      // can return it in the same call.
      if (_instance == null)
      {
        GameObject pfb = Resources.Load(str_pfb_path) as GameObject;
        Instantiate(pfb);
      }
      return _instance;
    }
  }

  void Awake()
  {
    // A second copy destroys itself, so the first one stays the singleton.
    if (_instance != null && _instance != this)
    {
      DestroyObject(gameObject);
      return;
    }
    gameObject.name = "UGuiEffectManager";
    _instance = this;
    this.transform.localPosition = new Vector3(1000, 0, 0);
    transform.localScale = Vector3.one;
    Init();
    GameObject.DontDestroyOnLoad(this);
  }

  void Start()
  {

  }


  void Update()
  {

  }

  public void Init()
  {

  }

  public UGuiEffect Create()
  {
    GameObject obj = Instantiate(pfb_effect);
    return obj.GetComponent<UGuiEffect>();
  }
  public UGuiEffect Create(string effectName)
  {
    GameObject effectpfb = LoadEffectPFB(effectName);
    if (effectpfb == null)
    {
      return null;
    }
    UGuiEffect effect = Create();
    effect.AddEffectNode(effectpfb);
    return effect;
  }

  /// <summary>
  /// Reparents before setting anchoredPosition, sizeDelta and scale, because SetParent keeps the
  /// world transform and would otherwise change them. These run before the effect's Start, so
  /// StartShow sizes its RenderTexture from this size. Returns null without creating anything if
  /// the prefab is not found.
  /// </summary>
  public UGuiEffect Create(string effectName, RectTransform parent, Vector2 pos, Vector2 size)
  {
    GameObject effectpfb = LoadEffectPFB(effectName);
    if (effectpfb == null)
    {
      return null;
    }
    UGuiEffect effect = Create();
    effect.AddEffectNode(effectpfb);
    effect.RT.SetParent(parent);
    effect.RT.anchoredPosition = pos;
    effect.RT.sizeDelta = size;
    effect.RT.localScale = Vector3.one;
    return effect;
  }


  public void UnInitEffectCamera(UGuiEffect effect)
  {
    if (effect.CameraId >= 0 && effect.CameraId < m_cameras.Length && m_cameras[effect.CameraId] != null)
    {
      if (m_cameras[effect.CameraId].m_camera != null)
      {       
        DestroyObject(m_cameras[effect.CameraId].m_camera.gameObject);
      }
    }
    else
    {
      LogUitl.LogError("UnInitEffectCamera invaluable index:" + effect.CameraId);
    }
    // EffectCamera is cleared even when the slot is invalid.
    effect.EffectCamera = null;
  }

  public void InitEffectCamera(UGuiEffect effect)
  {
    // An invalid slot is only logged, and no camera is made.
    if (effect.CameraId < 0 || effect.CameraId >= m_cameras.Length || m_cameras[effect.CameraId] == null)
    {
      LogUitl.LogError("InitEffectCamera invaluable index:" + effect.CameraId);
      return;
    }
    // Any camera left in the slot is destroyed first, so a slot holds at most one camera.
    if (m_cameras[effect.CameraId].m_camera != null)
    {
      DestroyObject(m_cameras[effect.CameraId].m_camera.gameObject);
    }
    GameObject obj = Instantiate(pfb_camera);
    Camera cam = obj.GetComponent<Camera>();
    Transform t = obj.transform;
    t.SetParent(transform);
    t.localScale = Vector3.one;
    // Each slot's camera sits 10 units further along x and z under the manager; for example, slot
    // 2 is at (20, 0, 20).
    t.localPosition = new Vector3(effect.CameraId * 10, 0, effect.CameraId * 10);
    cam.targetTexture = effect.RenderTarget;
    effect.EffectCamera = cam;
    cam.orthographicSize = effect.CameraSize;
    cam.backgroundColor = effect.CameraColor;
    m_cameras[effect.CameraId].m_camera = cam;
  }

  public void HideEffectNode(UGuiEffectData data)
  {
    if (data.EffectObject != null)
    {
      DestroyObject(data.EffectObject);
      data.EffectObject = null;
      // HideAction fires only when an object was actually destroyed, so hiding an already hidden
      // node stays silent.
      if (data.HideAction != null)
      {
        data.HideAction();
      }
    }
  }

  public void ShowEffectNode(UGuiEffectData data)
  {
    UGuiEffect eParent = data.m_parentEffect;
    if (eParent.EffectCamera == null || eParent.RenderTarget == null || !data.NeedShow)
    {
      return;
    }
    // An existing object is destroyed first, so showing again replaces it rather than adding a
    // second one.
    if (data.EffectObject != null)
    {
      DestroyObject(data.EffectObject);
      data.EffectObject = null;
    }
    Transform t = null;
    if (data.EffectPfb != null)
    {
      GameObject effectObj = Instantiate(data.EffectPfb);
      t = effectObj.transform;
      t.SetParent(eParent.EffectCamera.transform);
      data.EffectObject = effectObj;
    }
    // Position resets to the camera's origin unless overridden, while scale and rotation change
    // only when their overrides were set. ShowAction still runs when there is no prefab and
    // nothing was spawned.
    if (t != null)
    {
      if (data.RePos)
      {
        t.localPosition = data.P;
      }
      else
      {
        t.localPosition = Vector3.zero;
      }
      if (data.ReScale)
      {
        t.localScale = data.S;
      }
      if (data.ReRotate)
      {
        t.localRotation = Quaternion.Euler(data.R);
      }
    }
    if (data.ShowAction != null)
    {
      data.ShowAction();
    }
  }

  private class camera_node
  {
    public Camera m_camera = null;
    public int m_index = -1;
  }

  private const int ADD_LEN = 4;
  private camera_node[] m_cameras = new camera_node[ADD_LEN];


  /// <summary>
  /// UUEffect instances registered by string key; Get returns null for an unknown key, and Remove
  /// ignores one.
  /// </summary>
  Dictionary<string, UUEffect> m_uueffects = new Dictionary<string, UUEffect>();
  public UUEffect GetUUEffect(string effectKey)
  {
    if (m_uueffects.ContainsKey(effectKey))
    {
      return m_uueffects[effectKey];
    }
    return null;
  }
  /// <summary>
  /// A duplicate key is logged and the existing entry is kept.
  /// </summary>
  public void AddUUEffect(string effectKey, UUEffect effect)
  {
    if (m_uueffects.ContainsKey(effectKey))
    {
      LogUitl.LogError("UUEffect for id:" + effectKey + " is exist");
      return;
    }
    m_uueffects.Add(effectKey, effect);
  }
  public void RemoveUUEffect(string effectKey)
  {
    if (!m_uueffects.ContainsKey(effectKey))
    {
      return;
    }
    m_uueffects.Remove(effectKey);
  }
  public void ShowUUEffectNode(UUEffectData data)
  {
    UUEffect eParent = data.m_parentEffect;
    if (eParent.EffectCamera == null || eParent.RenderTarget == null || !data.NeedShow)
    {
      return;
    }
    if (data.EffectObject != null)
    {
      DestroyObject(data.EffectObject);
      data.EffectObject = null;
    }
    // Only the Effect type spawns an object; other types still run ShowAction.
    Transform t = null;
    if (data.m_type == UUEffectData.EffectType.Effect)
    {
      if (data.EffectPfb != null)
      {
        GameObject effectObj = Instantiate(data.EffectPfb);
        t = effectObj.transform;
        t.SetParent(eParent.EffectCamera.transform);
        data.EffectObject = effectObj;
      }
    }
    if (t != null)
    {
      if (data.RePos)
      {
        t.localPosition = data.P;
      }
      else
      {
        t.localPosition = Vector3.zero;
      }
      if (data.ReScale)
      {
        t.localScale = data.S;
      }
      if (data.ReRotate)
      {
        t.localRotation = Quaternion.Euler(data.R);
      }
    }
    if (data.ShowAction != null)
    {
      data.ShowAction();
    }
  }

  public void HideUUEffectNode(UUEffectData data)
  {
    if (data.EffectObject != null)
    {
      DestroyObject(data.EffectObject);
      data.EffectObject = null;
      if (data.HideAction != null)
      {
        data.HideAction();
      }
    }
  }

  public void InitUUEffectCamera(UUEffect effect)
  {
    if (effect.CameraId < 0 || effect.CameraId >= m_cameras.Length || m_cameras[effect.CameraId] == null)
    {
      LogUitl.LogError("InitUUEffectCamera invaluable index:" + effect.CameraId);
      return;
    }
    if (m_cameras[effect.CameraId].m_camera != null)
    {
      DestroyObject(m_cameras[effect.CameraId].m_camera.gameObject);
    }
    GameObject obj = Instantiate(pfb_camera);
    Camera cam = obj.GetComponent<Camera>();
    Transform t = obj.transform;
    t.SetParent(transform);
    t.localScale = Vector3.one;
    t.localPosition = new Vector3(effect.CameraId * 10, 0, effect.CameraId * 10);
    cam.targetTexture = effect.RenderTarget;
    effect.EffectCamera = cam;
    cam.orthographicSize = effect.CameraSize;
    cam.backgroundColor = effect.CameraColor;
    m_cameras[effect.CameraId].m_camera = cam;
  }

  public void UnInitUUEffectCamera(UUEffect effect)
  {
    if (effect.CameraId >= 0 && effect.CameraId < m_cameras.Length && m_cameras[effect.CameraId] != null)
    {
      if (m_cameras[effect.CameraId].m_camera != null)
      {
        DestroyObject(m_cameras[effect.CameraId].m_camera.gameObject);
      }
    }
    else
    {
      LogUitl.LogError("UnInitUUEffectCamera invaluable index:" + effect.CameraId);
    }
    effect.EffectCamera = null;

  }

  /// <summary>
  /// Loads from the Resources folder under Effect/; a missing asset, or one that is not a
  /// GameObject, yields null.
  /// </summary>
  public static GameObject LoadEffectPFB(string effectName)
  {
    var tmp = Resources.Load("Effect/" + effectName);
    if (tmp != null)
    {
      return tmp as GameObject;
    }
    else
    {
      return null;
    }
  }

  /// <summary>
  /// Destroys the slot's camera and frees the slot so GetCameraIndex can hand it out again;
  /// out-of-range indices are ignored.
  /// </summary>
  public void ReleaseCameraIndex(int index)
  {
    if (index >= 0 && index < m_cameras.Length)
    {
      if (m_cameras[index] != null)
      {
        if (m_cameras[index].m_camera != null)
        {
          DestroyObject(m_cameras[index].m_camera.gameObject);
        }
        m_cameras[index] = null;
      }
    }
  }

  /// <summary>
  /// Returns the first free slot and creates its node. When all slots are taken, the array grows by
  /// ADD_LEN, so with 4 slots in use it becomes 8 long and slot 4 is returned.
  /// </summary>
  public int GetCameraIndex()
  {
    int Len = m_cameras.Length;
    for (int i = 0; i < Len; i++)
    {
      if (m_cameras[i] == null)
      {
        m_cameras[i] = new camera_node();
        m_cameras[i].m_index = i;
        return i;
      }
    }
    camera_node[] newnodes = new camera_node[Len+ ADD_LEN];
    for (int i = 0; i < Len; i++)
    {
      newnodes[i] = m_cameras[i];
      m_cameras[i] = null;
    }
    newnodes[Len] = new camera_node();
    newnodes[Len].m_index = Len;
    m_cameras = newnodes;
    return Len;
  }
}
