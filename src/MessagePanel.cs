/*
 * Queues text messages and shows them one at a time on pooled label objects. ShowMessage forwards
 * to the instance registered in Start, so messages sent before Start runs are dropped. Update pops
 * the head of the queue once m_msgWaitTime is below zero, and each pop resets it to MsgDelay; with
 * MsgDelay 0.5 and three messages queued in one frame, they start about 0, 0.5 and 1.0 seconds
 * apart.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MessagePanel : MonoBehaviour {

	private static MessagePanel _instance;
	
	public GameObject pfb_label;
	
	private RectTransform m_debugRT;
	
	[SerializeField]
	private float MsgDelay = 0.5f;
	
	private float m_debugViewHeight = 250.0f;
	
	private List<string> m_messages = new List<string>();
	
	/// <summary>
	/// Starting below zero lets the first queued message show on the first Update.
	/// </summary>
	private float m_msgWaitTime = -1;
	private List<Com_sysmsg_label> m_labels = new List<Com_sysmsg_label>();
	
	public static void ShowMessage(string str,bool canRepeat = true)
	{
		if(_instance != null)
		{
			_instance.AddMessage(str,canRepeat);
		}
	}
	public void AddMessage(string str,bool canRepeat)
	{
		// Duplicates are checked only against messages still waiting, not against ones already
		// popped and shown.
		if(!canRepeat)
		{
			if(m_messages.Contains(str))
			{
				return;
			}
		}
		m_messages.Add(str);
	}
	
	// Use this for initialization
	void Start () {
		_instance = this;
	}
	
	// Update is called once per frame
	void Update () {
		// The countdown runs on while no message waits, so a message queued after an idle spell
		// shows at once.
		m_msgWaitTime -= Time.deltaTime;
		if(m_messages.Count > 0)
		{
			if(m_msgWaitTime < 0)
			{
				PopOneMessage();
			}
		}
	}
	
	
	void PopOneMessage()
	{
		if(m_messages.Count == 0)
		{
			return;
		}
		Com_sysmsg_label label = null;
		if(m_labels.Count > 0)
		{
			label = m_labels[0];
			m_labels.RemoveAt(0);
		}
		else
		{
			GameObject obj = GameObject.Instantiate(pfb_label);
			obj.SetActive(true);
			obj.transform.SetParent(this.transform);
			obj.transform.localPosition = Vector3.zero;
			label = obj.GetComponent<Com_sysmsg_label>();
		}

		// Scale and anchored position are reset so a label taken from the pool starts from the
		// same place as a newly instantiated one.
		label.gameObject.SetActive(true);
		label.rTransfrom.localScale = Vector3.one;
		label.rTransfrom.anchoredPosition = Vector3.zero;
		label.GetComponent<Image>().CrossFadeAlpha(0,0,true);

		label.StartShow(m_messages[0]);
		
		m_messages.RemoveAt(0);
		
		AcQueue queue = new AcQueue();
		queue.addAction(new AcFadeTo(0.2f,1.0f));
		queue.addAction(new AcDelayTime(0.9f));
		queue.addAction(new AcFadeTo(0.2f,0.0f));
		// Putting the label back into m_labels as the last queued action is what lets a later
		// PopOneMessage reuse it instead of instantiating another.
		queue.addAction(new AcCallFuncOAction((GameObject obj)=>{
			obj.GetComponent<Com_sysmsg_label>().Clean();
			m_labels.Add(obj.GetComponent<Com_sysmsg_label>());
			
			obj.SetActive(false);
		}));
		label.GetComponent<UIImage>().removeAllAction();
		label.GetComponent<UIImage>().runAction(queue);

		
		queue = new AcQueue();
		queue.addAction(new AcDelayTime(0.8f));
		queue.addAction(new AcMoveBy(0.4f,new Vector2(0,300))); 
		label.GetComponent<UIImage>().runAction(queue);
		
		
		m_msgWaitTime = MsgDelay;
	}
}
