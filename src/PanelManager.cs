/*
 * Keeps one canvas layer per PanelConfig.E_PanelLayer value and a by-name index of the UI panels
 * placed on them. Awake builds the layers under m_root with sort order (index + 1) *
 * m_LayerSortDis, so with the default 1000 the six layers get 1000 to 6000 and m_TopLayer gets (6
 * + 2) * 1000 = 8000, above all of them. Panels are instantiated from prefabs, named and
 * registered in m_panelsIndex; the name is the key, so showing a panel whose name is already shown
 * removes the old one first. Lookups and removals go through that index to the owning layer.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class PanelManager : MonoBehaviour {
	public Canvas m_TopLayer;
	private static PanelManager _instance;
	public int m_LayerSortDis = 1000;
	public GameObject pfb_layerRoot;
	public GameObject m_HttpWaitPanelObj;
	public RectTransform m_root;
	public RectTransform m_cashRT;
	public HttpWaitPanel m_HttpWaitPanel;
	public ComEffectPanel m_effectPanel;

    public void SetMovieVolume(float v)
    {
        AudioSource asrc = gameObject.GetComponent<AudioSource>();
        if (asrc != null)
            asrc.volume = v;
    }

	public UGuiEffect ComEffect
	{
		get{return m_effectPanel.Effect;}
	}

	public static bool IsValied{
		get{return _instance!=null;}
	}
	
	/// <summary>
	/// Only Awake assigns _instance, so the getter returns whatever Awake on the instantiated
	/// object set, if that object carries this component.
	/// </summary>
	public static PanelManager Instance{
		get{			
			if(_instance == null)
			{
                GameObject go = UnityEngine.Object.Instantiate(Resources.Load("CoreSource/PanelManager") as GameObject);
				go.SetActive(true);
			}
			
			return _instance;}
	}
	
	private PanelManager () {}
	
	public void ShowHttpWait(bool b,string str = "")
	{
		m_HttpWaitPanelObj.SetActive(b);
		m_HttpWaitPanel.setText(str);
	}
	
	
	private List<LayerRoot> m_Layers = new List<LayerRoot>();

	
	private int gcNum = 8;

	private Dictionary <string,_panelNode> m_panelsIndex = new Dictionary<string, PanelManager._panelNode>();
	
	/// <summary>
	/// A second PanelManager destroys its own GameObject and returns, keeping the first as the only
	/// instance.
	/// </summary>
	void Awake () {
		if(_instance != null)
		{
			if(_instance != this)
			{
				GameObject.DestroyObject(this.gameObject);
				return;
			}
		}
		
		_instance = this;

		m_effectPanel.gameObject.SetActive(true);
		m_effectPanel.InitEffect();

		// Reading both Instance properties creates the resource and sound singletons if they do
		// not exist yet.
		ResourceManager res = ResourceManager.Instance;
		SoundManager sound = SoundManager.Instance;
		
		m_cashRT.gameObject.SetActive(false);
		
		ShowHttpWait(false,string.Empty);
		
		gameObject.name = "PanelManager";
		this.transform.localScale = Vector3.one;
		this.transform.localPosition = Vector3.zero;		
		
		DontDestroyOnLoad (this);
		
		int count = (int) PanelConfig.E_PanelLayer.layer_count;
		for(int i = 0 ; i < count;i++)
		{
			GameObject go = GameObject.Instantiate(pfb_layerRoot);
			go.SetActive(true);
			LayerRoot lr = go.GetComponent<LayerRoot>();
			lr.m_layerName = (PanelConfig.E_PanelLayer)i;
			lr.RT.SetParent(m_root);
			lr.RT.localScale = Vector2.one;
			lr.SetSortOrder((i+1) * m_LayerSortDis);
			
			lr.RT.pivot = Vector2.one * 0.5f;
			lr.RT.anchoredPosition = Vector2.zero;
			lr.RT.anchorMin = Vector2.zero;
			lr.RT.anchorMax = Vector2.one;
			lr.RT.sizeDelta = Vector2.zero;
			go.name = ((PanelConfig.E_PanelLayer)i).ToString();
			m_Layers.Add(lr);
		}

		//顶层
		m_TopLayer.overrideSorting = true;
		m_TopLayer.sortingOrder = (count+1+1) * m_LayerSortDis;

	}
	
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	public void AddToCash(RectTransform rt)
	{
		rt.SetParent(m_cashRT);
	}
	
	/// <summary>
	/// Returns null when the path does not load as a GameObject.
	/// </summary>
	public T ShowPanel_PFBPath<T> (string pfbPath,PanelConfig.E_PanelLayer layer,string name = "") where T:Component
	{
		GameObject obj = Resources.Load(pfbPath) as GameObject;
		if(obj == null)
		{
			return null;
		}
		return ShowPanel_PFB(obj,layer,name).GetComponent<T>();
	}
	
	public GameObject ShowPanel_PFBPath (string pfbPath,PanelConfig.E_PanelLayer layer,string name = "")
	{
		GameObject obj = Resources.Load(pfbPath) as GameObject;
		if(obj == null)
		{
			return null;
		}
		return ShowPanel_PFB(obj,layer,name);
	}

	public GameObject ShowPanel_PFB (GameObject pfb,PanelConfig.E_PanelLayer layer,string name = "")
	{
		if(pfb == null)
		{
			return null;
		}
		GameObject obj = Instantiate(pfb);
		// A name containing "(Clone)" is logged as an error but still applied.
		if(!string.IsNullOrEmpty(name))
		{
			if(name.Contains("(Clone)"))
			{
				LogUitl.LogError("panel name can not have '(Clone)':"+name);		
			}
			obj.name = name;
		}
		return ShowPanel(obj,layer);
	}
	GameObject ShowPanel (GameObject obj,PanelConfig.E_PanelLayer layer)
	{
		
		if(obj == null)
		{
			return null;
		}

		obj.SetActive(true);
		
		RectTransform rt = obj.GetComponent<RectTransform> ();
		// Only objects with a RectTransform can be panels; any other object is destroyed and null
		// is returned.
		if (rt == null) {
			GameObject.DestroyObject(obj);
			return null;
		}
		
		
		rt.name = GFunc.NameWithOutClone(rt.name);
		
		if(IsPanelShow(rt.name))//面板已经在显示了，那么
		{
			LogUitl.Log("CHECK ===> there is a same name panel:"+rt.name);
			// The old entry must go before m_panelsIndex.Add, which throws on a duplicate key.
			RemovePanel(rt.name);
		}

		_panelNode node = new _panelNode();
		node.layer = (int)layer;
		node.panel = rt;
		m_panelsIndex.Add(rt.name,node);
		// The Canvas returned by the layer is kept in the node because the layer's RemovePanel,
		// IsOnTop and MoveToTop take it rather than the panel.
		node.root = m_Layers[node.layer].AddPanel(rt);
		
		return obj;
	}
	
	
	public void RemovePanel(GameObject panel)
	{
		RemovePanel(panel.name);
	}
	
	public void RemovePanel (string name)
	{
		// Unknown names are ignored and do not count toward the collection below.
		if(m_panelsIndex.ContainsKey(name))
		{
			_panelNode node = m_panelsIndex[name];
			m_Layers[node.layer].RemovePanel(node.root);
			m_panelsIndex.Remove(name);
			// gcNum counts down from 8, so every eighth successful removal resets it and runs
			// ResourceManager.GCCollect.
			gcNum--;
			if(gcNum <= 0)
			{
				gcNum = 8;
				ResourceManager.GCCollect();
			}
		}
	}
	
	public void RemoveAllPanel(PanelConfig.E_PanelLayer layer)
	{
		List<string> names;
		// layer_count means all layers, but the loop stops one index early, so layers 0 to 4 are
		// cleared and layer_topmsg keeps its panels. Bulk removals leave gcNum untouched.
		if(layer ==  PanelConfig.E_PanelLayer.layer_count)
		{
			for(int i = 0 ; i < (int) PanelConfig.E_PanelLayer.layer_count - 1;i++)
			{
				names = m_Layers[i].RemoveAllPanels();
				m_Layers[i].gameObject.SetActive(true);//避免再次添加顺序错乱
				int count = names.Count;
				for(int j = 0 ; j < count;j++)
				{
					m_panelsIndex.Remove(names[j]);
				}
			}
			LogUitl.Log("RemoveAllPanel,check left:"+m_panelsIndex.Count);
		}
		else
		{
			names = m_Layers[(int)layer].RemoveAllPanels();
			int count = names.Count;
			for(int j = 0 ; j < count;j++)
			{
				m_panelsIndex.Remove(names[j]);
			}
		}
	}
	public bool IsShowOnTop (string panelName)
	{
		_panelNode node;
		if(m_panelsIndex.TryGetValue(panelName,out node))
		{
			return m_Layers[node.layer].IsOnTop(node.root);
		}
		return false;
	}
	
	public T ShowOnTop<T>(string panelName)where T:Component
	{
		_panelNode node;
		if(m_panelsIndex.TryGetValue(panelName,out node))
		{
			m_Layers[node.layer].MoveToTop(node.root);
			return node.panel.GetComponent<T>();
		}
		return null;
	}
	
	
	public void SetBlackLayerVisible (bool visible)
	{
		
	}
	
	public void SetLayerVisible (PanelConfig.E_PanelLayer layer,bool visible)
	{
		// layer_count is not a real layer, so it is ignored here and reported as not visible
		// below.
		if(layer != PanelConfig.E_PanelLayer.layer_count)
		{
			m_Layers[(int)layer].gameObject.SetActive(visible);
		}
	}
	
	public bool IsLayerVisible (PanelConfig.E_PanelLayer layer)
	{
		if(layer != PanelConfig.E_PanelLayer.layer_count)
		{
			return m_Layers[(int)layer].gameObject.activeSelf ;
		}else{
			return false;
		}
	}

	
	
	public T GetPanel<T> (string name)where T:Component
	{
		RectTransform rt = GetPanel (name);
		if(rt != null)
		{
			return rt.GetComponent<T> ();
		}
		return null;
	}
	public RectTransform GetPanel (string name)
	{
		_panelNode node;
		if(m_panelsIndex.TryGetValue(name,out node))
		{
			// The panel object was destroyed without going through RemovePanel; its stale entry is
			// removed, which also counts toward gcNum.
			if(node.panel == null)
			{
				RemovePanel(name);
				return null;
			}
			return node.panel;
		}
		return null;
	}
	
	public bool IsPanelShow<T>(string name)where T:Component
	{
		RectTransform rt = GetPanel (name);
		if(rt == null)
		{
			return false;
		}
		
		T t = rt.GetComponent<T> ();
		if(t == null)
		{
			return false;
		}
		return true;
	}
	
	public bool IsPanelShow (string name)
	{
		RectTransform rt = GetPanel (name);
		return rt != null;
	}

	/// <summary>
	/// Per-panel record: layer indexes m_Layers, panel is the shown RectTransform, and root is the
	/// handle the layer gave back from AddPanel.
	/// </summary>
	private class _panelNode
	{
		public int layer;
		public RectTransform panel;
		public Canvas root;
	}
}
