/*
 * Base for action property panels. SetData fills the optional title and description labels and
 * keeps the action. Unity's Awake, Start and Update are forwarded to virtual hooks, so subclasses
 * override OnAwake, OnStart and OnUpdate instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pro_BaseAction : RTBase
{
	public SE_Config.ActionType m_type;
	[HideInInspector]
	public StoryActionShowPanel m_showPanel;

	[HideInInspector]
	public SE_BaseAction m_baseData;

	public virtual void SetData (SE_BaseAction actionData)
	{
		m_baseData = actionData;
		// The title children are optional, and a prefab without them is simply skipped.
		var t = transform.Find ("_title");
		if (t != null) {
			t.GetComponent<Text> ().text = SE_Config.ActionName (actionData.actionType);
		}
		var t2 = transform.Find ("_title/_desc");
		if (t2 != null) {
			t2.GetComponent<Text> ().text = "动作id:"+actionData.actionUUID+"  "+actionData.desc;
		}
	}

	void Awake ()
	{
		// The show panel is taken from a static before the subclass hook runs, so OnAwake can
		// already use m_showPanel.
		m_showPanel = StoryEditorPanel.s_storyShowPanel;
		OnAwake ();
	}

	public virtual void OnAwake ()
	{

	}

	void Update ()
	{
		OnUpdate ();
	}

	public virtual void OnUpdate (){
	
	}

	void Start ()
	{
		OnStart ();
	}

	public virtual void OnStart (){
	}

	public virtual void OnExtProSaved (StoryExtralPanel panel)
	{
	}

	public void SaveFinished ()
	{
		// The language table is checked only for data at or above the language version.
		if (StoryData.s_currentVersion >= StoryData.V_language) {
			CxLanguage.CxLanguage_Editor.Instance.CheckSave ();
		}
	}
}
