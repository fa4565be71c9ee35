/*
 * Gives subclasses a lazily fetched, cached Transform of the same GameObject.
 */
using UnityEngine;

public class TBase : MonoBehaviour {
	Transform _T=null;
	public Transform T 
	{
		get
		{
			if(_T==null)
			{
				_T=gameObject.GetComponent<Transform>();
			}
			return _T;
		}
	}
}
