/*
 * Component on a RawImage that displays a UUEffect's render texture. It asks the effect to render
 * when started or enabled and reports back when disabled, so the effect can stop once no item is
 * showing; destroying it removes it from the effect. The image stays fully transparent until there
 * is a texture to show.
 */
using UnityEngine;
using UnityEngine.UI;

public class UUEffectShowItem : MonoBehaviour
{
    public UUEffect m_uueffect;

    void Awake()
    {
        m_rawImage = gameObject.GetComponent<RawImage>();
        // Alpha 0 hides the empty image until _startShow gives it the texture and the chosen
        // color.
        m_rawImage.color = new Color(m_rawImage.color.r, m_rawImage.color.g, m_rawImage.color.b, 0f);
    }

    void OnDestroy()
    {
        if (m_uueffect != null)
        {
            // If this was the last item, the effect stops rendering and frees its camera index and
            // id.
            m_uueffect.RemoveShowItem(this);
        }
    }

    private RawImage m_rawImage;

    private Color m_rawImageColor = new Color(1, 1, 1, 1);

    public Color RawImageColor
    {
        get
        {
            return m_rawImageColor;
        }
        set
        {
            m_rawImageColor = value;
            if (m_rawImage != null)
            {
                // Without a render texture, the chosen color is kept but drawn with alpha 0.
                if (m_uueffect != null && m_uueffect.RenderTarget != null)
                {
                    m_rawImage.color = m_rawImageColor;
                }
                else
                {
                    Color c = m_rawImageColor;
                    c.a = 0;
                    m_rawImage.color = c;
                }
            }
        }
    }

    private RectTransform _rt;

    public RectTransform RT
    {
        get
        {
            if (_rt == null)
            {
                _rt = gameObject.GetComponent<RectTransform>();
            }
            return _rt;
        }
    }

    /// <summary>
    /// Needed because OnEnable during instantiation runs before CreateShowItem sets m_uueffect.
    /// </summary>
    void Start()
    {
        _startShow();        
    }

    void Update()
    {        
    }
    
    void OnEnable()
    {
        _startShow();
    }

    void OnDisable()
    {
        _stopShow();
    }

    private bool m_bShow = false;

    public bool IsShow
    {
        get
        {
            return m_bShow;
        }
    }

    private void _startShow()
    {
        if (m_bShow || m_uueffect == null)
        {
            return;
        }
        // Set before ShowItemStart so that the effect's own pass over showing items already
        // includes this one.
        m_bShow = true;
        if (m_uueffect != null)
        {
            // The effect creates its render texture during this call, so RenderTarget is read only
            // afterwards.
            m_uueffect.ShowItemStart(this);
        }
        m_rawImage.texture = m_uueffect.RenderTarget;
        m_rawImage.color = m_rawImageColor;
    }

    private void _stopShow()
    {
        if (!m_bShow)
        {
            return;
        }
        // Must be cleared before ShowItemStop, or the effect's count would still include this item
        // and rendering would never stop.
        m_bShow = false;
        if (m_uueffect != null)
        {
            m_uueffect.ShowItemStop(this);
        }
    }
}
