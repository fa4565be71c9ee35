/*
 * Renders a set of effect nodes through a dedicated camera into a RenderTexture and shows that
 * texture on UUEffectShowItem images. UGuiEffectManager keeps one instance per id, so Create
 * returns the shared one. Rendering starts when any show item starts and stops when none is
 * showing; destroying the last item also frees the camera index and drops the id. Nodes sit in a
 * sparse array whose slots keep their index. Adding a node while rendering tears down and rebuilds
 * the texture, the camera setup and the nodes.
 */
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;

public class UUEffect
{
    /// <summary>
    /// OnEffectShow runs after each render start; OnEffectEmpty runs when a removal leaves no
    /// nodes.
    /// </summary>
    public System.Action OnEffectShow;
    public System.Action<UUEffect> OnEffectEmpty;
    public Camera EffectCamera;

    public string m_id = "normal";
    public int m_renderWidth = 60;
    public int m_renderHeight = 60;

    private RenderTexture m_renderTexture;
    private int m_cameraId = -1;
    private float m_cameraSize = 1;
    private Color m_cameraColor = new Color(0.5f, 0.5f, 0.5f, 0);
    private bool m_bShow = false;

    /// <summary>
    /// Only Create calls this. A camera index is taken from the manager at once and returned in
    /// RemoveShowItem.
    /// </summary>
    private UUEffect()
    {
        m_cameraId = UGuiEffectManager.Instance.GetCameraIndex();
    }

    public int CameraId
    {
        get { return m_cameraId; }
    }

    public RenderTexture RenderTarget
    {
        get { return m_renderTexture; }
    }

    public float CameraSize
    {
        get
        {
            return m_cameraSize;
        }
        set
        {
            m_cameraSize = value;
            // The value is kept even when no camera is assigned.
            if (EffectCamera != null)
            {
                EffectCamera.orthographicSize = value;
            }
        }
    }

    public Color CameraColor
    {
        get
        {
            return m_cameraColor;
        }
        set
        {
            m_cameraColor = value;
            if (EffectCamera != null)
            {
                EffectCamera.backgroundColor = value;
            }
        }
    }

    public bool IsShow
    {
        get
        {
            return m_bShow;
        }
    }

    private List<UUEffectShowItem> m_items = new List<UUEffectShowItem>();

    public static UUEffect Create(string id)
    {
        // Returns the instance already registered for this id, so all callers with one id share
        // its nodes, texture and items.
        UUEffect u = UGuiEffectManager.Instance.GetUUEffect(id);
        if (u == null)
        {
            u = new UUEffect();
            u.m_id = id;
            UGuiEffectManager.Instance.AddUUEffect(id, u);
        }
        return u;
    }

    public UUEffectData AddEffectNode(string efectName)
    {
        return AddEffectNode(UGuiEffectManager.LoadEffectPFB(efectName));
    }

    public UUEffectData AddEffectNode(GameObject pfb)
    {
        UUEffectData v = new UUEffectData(this, pfb);
        _addEffect(v);        
        // _startShow returns early while showing, so the flag is cleared to force a full restart
        // that includes the new node.
        if (m_bShow)
        {
            m_bShow = false;            
            _startShow();
        }
        return v;
    }

    public UUEffectData AddPlayerNode(int tt)
    {
        UUEffectData v = new UUEffectData(this, tt);
        _addEffect(v);
        // The same forced restart as in AddEffectNode.
        if (m_bShow)
        {
            m_bShow = false;
            _startShow();
        }
        return v;
    }

    public UUEffectData GeteffectData(int index)
    {
        // Null when there is no list yet, when the index is out of range, or when the slot has
        // been emptied.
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

    public void RemoveEffectData(UUEffectData data)
    {
        if (data == null)
        {
            return;
        }
        // The node is hidden through the manager before its slot is freed; the texture and camera
        // stay as they are.
        data.HideEffect();
        _removeEffect(data);
    }
    public void SetEffectShow(bool show, int index = -1)
    {
        // A negative index applies the flag to every node; otherwise it applies only to the node
        // in that slot, if there is one.
        if (index < 0)
        {
            if (_effectCount > 0)
            {
                int len = _effectList.Length;
                for (int i = 0; i < len; ++i)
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
            UUEffectData data = GeteffectData(index);
            if (data != null)
            {
                data.SetEffectShow(show);
            }
        }
    }

    private void _startShow()
    {
        // Nothing renders while the effect has no nodes.
        if (m_bShow || _effectCount == 0)
        {
            return;
        }
        // The flag is set before _stopShow, which returns early unless the flag is set, and set
        // again afterwards because _stopShow clears it. It must be true before the node loop,
        // since ShowEffect skips nodes while the parent is not showing.
        m_bShow = true;
        if (m_renderTexture != null)
        {
            _stopShow();
            m_bShow = true;
        }
        if (m_renderTexture == null)
        {
            // By default 60 by 60, with a 24-bit depth buffer and 4x multisampling.
            m_renderTexture = new RenderTexture(m_renderWidth, m_renderHeight, 24);
            m_renderTexture.antiAliasing = 4;
            // Items already showing draw the new texture.
            for (int i = 0; i < m_items.Count; ++i)
            {
                if (m_items[i] != null && m_items[i].IsShow)
                {
                    m_items[i].GetComponent<RawImage>().texture = m_renderTexture;
                }
            }
        }        
        UGuiEffectManager.Instance.InitUUEffectCamera(this);
        int len = _effectList.Length;
        for (int i = 0; i < len; ++i)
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

    private void _stopShow()
    {
        if (!m_bShow)
        {
            return;
        }
        m_bShow = false;
        if (m_renderTexture != null)
        {
            // The texture is destroyed even without a valid manager; releasing the camera and
            // hiding the nodes are skipped in that case.
            UnityEngine.Object.DestroyObject(m_renderTexture);
            m_renderTexture = null;
        }
        if (!UGuiEffectManager.isValied())
        {
            return;
        }
        UGuiEffectManager.Instance.UnInitUUEffectCamera(this);
        if (_effectCount > 0)
        {
            int len = _effectList.Length;
            for (int i = 0; i < len; ++i)
            {
                if (_effectList[i] != null)
                {
                    _effectList[i].HideEffect();
                }
            }
        }
    }

    /// <summary>
    /// Initial size of the node array and the step by which it grows.
    /// </summary>
    private const int D_LEN = 4;

    private UUEffectData[] _effectList;
    
    

    private int _effectCount = 0;

    public int EffectCount
    {
        get
        {
            return _effectCount;
        }
    }

    private void _initEffectList()
    {
        if (_effectList == null)
        {
            _effectList = new UUEffectData[D_LEN];
        }
    }

    private int _addEffect(UUEffectData data)
    {
        if (data == null)
        {
            return -1;
        }
        _initEffectList();
        // The node is counted before it is placed. The first empty slot is reused, so the indices
        // of other nodes never shift.
        _effectCount++;
        for (int i = 0; i < _effectList.Length; ++i)
        {
            if (_effectList[i] == null)
            {
                _effectList[i] = data;
                data.EffectIndex = i;
                return i;
            }
        }
        // No free slot: grow by D_LEN and put the node at the old length. Example: 4 full slots
        // give an 8-slot array with the node at 4, and the return value is 8 - 4 = 4.
        UUEffectData[] temp = new UUEffectData[_effectList.Length + D_LEN];
        for (int i = 0; i < _effectList.Length; ++i)
        {
            temp[i] = _effectList[i];
        }
        temp[_effectList.Length] = data;
        data.EffectIndex = _effectList.Length;
        _effectList = temp;
        return _effectList.Length - D_LEN;
    }

    private void _removeEffect(UUEffectData data)
    {
        if (data == null || _effectList == null)
        {
            return;
        }
        for (int i = 0; i < _effectList.Length; ++i)
        {
            if (_effectList[i] != null && _effectList[i] == data)
            {                
                // Only the first matching slot is cleared; a node that isn't found changes
                // nothing.
                _effectList[i] = null;
                _effectCount--;
                // The count is clamped at 0, and OnEffectEmpty fires on every removal that leaves
                // it there.
                if (_effectCount <= 0)
                {
                    _effectCount = 0;
                    if (OnEffectEmpty != null)
                    {
                        OnEffectEmpty(this);
                    }
                }
                return;
            }
        }
    }

    /// <summary>
    /// Instantiates the manager's item prefab and sets the back reference on the new item.
    /// </summary>
    public UUEffectShowItem CreateShowItem()
    {
        // Instantiate runs the item's Awake, and OnEnable if the prefab is active, before the back
        // reference below is set. Its own _startShow therefore returns early at that point, and
        // showing begins from Start.
        GameObject itemObj = UnityEngine.Object.Instantiate(UGuiEffectManager.Instance.pfb_uueffectItem);
        UUEffectShowItem item = itemObj.GetComponent<UUEffectShowItem>();
        item.m_uueffect = this;
        // Tracked here so ShowItemStop can count showing items and _startShow can hand them a new
        // texture.
        m_items.Add(item);
        return item;
    }
    
    public void RemoveShowItem(UUEffectShowItem item)
    {
        // Called from the item's OnDestroy.
        m_items.Remove(item);
        if (m_items.Count == 0)
        {
            // With no item left, rendering stops; while the manager exists, the camera index and
            // the id are also released, so a later Create with this id builds a new instance.
            _stopShow();
            if (UGuiEffectManager.isValied())
            {
                UGuiEffectManager.Instance.ReleaseCameraIndex(m_cameraId);
                UGuiEffectManager.Instance.RemoveUUEffect(m_id);
            }
        }
    }

    public void ShowItemStart(UUEffectShowItem item)
    {
        // Repeated starts from several items do no harm: _startShow returns while already showing.
        _startShow();
    }

    /// <summary>
    /// Rendering stops once no item shows any more; the item that calls in has already stopped.
    /// </summary>
    public void ShowItemStop(UUEffectShowItem item)
    {
        int showCount = 0;
        for (int i = 0; i < m_items.Count; ++i)
        {
            if (m_items[i] != null && m_items[i].IsShow)
            {
                showCount++;
            }
        }
        if (showCount == 0)
        {            
            _stopShow();
        }
    }
}
