/*
 * Drags its RectTransform with the pointer. Pointer down records the point and fires posDown, each
 * drag adds the scaled screen delta, and pointer up clears the point.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class UGDropPanel : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IDragHandler
{
	RectTransform _rt = null;
	Vector2 scale = Vector2.one;
	Vector2 m_lastPoint = Vector2.zero;
	bool inited = false;

	public Action posDown;

	[HideInInspector]
	public GameObject m_bound;

	public RectTransform RT {
		get {
			if (_rt == null)
			{
				_rt = gameObject.GetComponent<RectTransform> ();
			}
			return _rt;
		}
	}

	void Awake()
	{
		initScale ();
	}

	/// <summary>
	/// Dividing by every ancestor's localScale turns screen pixels into local units; for example, a
	/// parent scale of 0.5 turns a 10px move into 20.
	/// </summary>
	void initScale()
	{
		scale= Vector2.one;
		var p=transform.parent;
		while(p!=null)
		{			
			scale.x/=p.localScale.x;
			scale.y/=p.localScale.y;
			p=p.parent;
		}
	}

	void Start ()
	{
		initScale ();
	}
	void Update () {
	
	}
	public virtual void OnDrag(PointerEventData eventData)
	{
		// A zero last point means no press is active, so the drag is ignored; a press at the exact
		// screen origin is ignored too.
		if (m_lastPoint.Equals(Vector2.zero))
		{
			return;
		}

		if (m_bound != null && !m_bound.activeSelf){
			return;
		}
		Vector2 nowPoint = eventData.position;
		Vector2 offsetPoint = nowPoint - m_lastPoint;

		RT.anchoredPosition += new Vector2 (offsetPoint.x * scale.x, offsetPoint.y * scale.y);
		m_lastPoint = eventData.position;
	}
	public virtual void OnPointerDown(PointerEventData eventData)
	{
		m_lastPoint = eventData.position;
		if (posDown != null) {
			posDown.Invoke();
		}
	}
	public virtual void OnPointerUp(PointerEventData eventData)
	{
		m_lastPoint = Vector2.zero;
	}
}
