/*
 * Moves a Transform along a cubic Bezier curve defined by four control Transforms over a set time,
 * and draws that curve as gizmos in the editor. StartWithTarget snapshots the control positions,
 * places the target at the first point and arms Update, which advances elapsed time and positions
 * the target each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BezierMove : TBase
{
	public string desc;
	[SerializeField] private Transform m_target	= null;	// 将会被运动的物体
	private bool valied = false;
	public Transform[] t = new Transform[4] { null, null, null, null };
	private Vector3[] p = new Vector3[4];
	[SerializeField] private float m_duration = 5.0f;
    [SerializeField] private bool m_direct  = true;

	private System.Action m_func;
	private float delay = 0f;
	
	void Start () 
	{
	}

    void init ()
	{
		// Any missing control Transform marks the curve invalid, which makes GetPointAtTime return
		// the origin. Controls stay visible in the editor and are hidden while playing.
		valied = true;
		for ( int i = 0; i < 4; i ++ )
		{
			if ( t [i] == null ) 
			{
				valied = false;
				p [i] = Vector3.zero;
			}
			else
			{
				p [i] = t[i].position;
				t[i].gameObject.SetActive(!Application.isPlaying);
			}
        }
	}

	void OnDrawGizmos() 
	{
        init();

		List<Vector3> positions = new List<Vector3>();
		for ( int i = 0; i < 200; i ++ )
			positions.Add(GetPointAtTime(i/200f));

		Gizmos.color = Color.green;
		for ( int i = 0; i < positions.Count - 1; i ++ )
			Gizmos.DrawLine(positions[i], positions[i+1]);
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(p[0], p[1]);
		Gizmos.DrawLine(p[2], p[3]);
	}

	public Vector3 GetPointAtTime(float t) 
	{
		if ( !valied ) return Vector3.zero;
		// De Casteljau evaluation: three rounds of lerps between the four points, so t 0 gives
		// p[0] and t 1 gives p[3].
		Vector3 p01	= Vector3.Lerp(p[0],	p[1],	t);
		Vector3 p12	= Vector3.Lerp(p[1],	p[2],	t);
		Vector3 p23	= Vector3.Lerp(p[2],	p[3],	t);
		Vector3 p012 = Vector3.Lerp(p01,	p12,	t);
		Vector3 p123 = Vector3.Lerp(p12,	p23,	t);
		return Vector3.Lerp(p012, p123, t);
	}

    public void StartWithTarget(Transform target, float duration, Action func, bool direct = false)
	{
        init();

        m_target    = target;
		m_duration	= duration;
		m_func		= func;
		m_direct	= direct;
		delay		= 0f;
		if ( m_target != null )
		{
			m_target.position = p[0];
			if ( m_direct )
			{
				m_target.LookAt(GetPointAtTime(0.033f));
			}
		}
	}

    void Update () 
	{	
		// 用于移动的物体不存在则不运动
		if ( m_target == null ) return;
		
		delay += Time.deltaTime;
		// From this point on, every frame keeps the target at the end point and calls m_func
		// again, since m_target stays set.
		if ( delay >= m_duration )
		{
			m_target.position = p[3];
			if ( m_func != null ) m_func ();
		}
		else
		{
			m_target.position = GetPointAtTime(delay/m_duration);
			if ( m_direct ) 
            {
				float aheadTime = delay + 0.033f;
				if ( aheadTime >= m_duration )
				{
					m_target.forward = p[3] - m_target.position;
				}
				else 
                {
                    m_target.LookAt(GetPointAtTime(aheadTime / m_duration));
                }
            }
		}
	}
}
