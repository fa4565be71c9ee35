/*
 * Gives subclasses a lazily fetched, cached RectTransform of the same GameObject.
 */
using UnityEngine;

public class RTBase : MonoBehaviour {
	RectTransform _rt=null;
	public RectTransform RT 
	{
		get
		{
			if(_rt==null)
			{
				_rt=gameObject.GetComponent<RectTransform>();
			}
			return _rt;
		}
	}
}
