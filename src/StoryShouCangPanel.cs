/*
 * A picker that lists StoryEditor's m_ActionShouCang or m_AllEffectShouCang. ShowAction or
 * ShowEffect stores a callback, sets m_type to 0 or 1, and builds one StoryShouCangItem row per
 * entry; clicking a row selects it. Add passes the selected entry to the callback and Cancel
 * passes null, and both then hide the panel. OnDisable drops both callbacks, so each Show call
 * gets at most one answer. Delete removes the entry through StoryEditor, rebuilds the rows and
 * broadcasts EV_ShouCangChanged.
 */
using UnityEngine;
using System;

public class StoryShouCangPanel : MonoBehaviour {
	public GameObject pfb_item;
    public RectTransform m_list;
    

    private Action<SE_BaseAction> m_funcAction;
    private Action<storyBaseEffect> m_funcEffect;

    /// <summary>
    /// 0 for actions, 1 for effects; it is passed to every row and tells OnDelClicked which list to
    /// delete from.
    /// </summary>
    private int m_type;


	public void ShowAction(Action<SE_BaseAction> func)
    {
        m_funcAction = func;
        gameObject.SetActive(true);

        m_type = 0;
        FreshActionList();
	}

    public void ShowEffect(Action<storyBaseEffect> func)
    {
        m_funcEffect = func;
        gameObject.SetActive(true);

        m_type = 1;
        FreshEffectList();
    }

    /// <summary>
    /// Clearing the callbacks here means none outlives the hidden panel, whichever button closed
    /// it.
    /// </summary>
    void OnDisable() {
        m_funcEffect = null;
        m_funcAction = null;
    }


	/// <summary>
	/// Asks StoryEditor to initialise the effect list before reading it; rows are numbered from 1.
	/// </summary>
	private void FreshEffectList()
	{
		var count = m_list.childCount;
		for (int i = count - 1; i >= 0; i--) {
			Transform child = m_list.GetChild(i);
			if (child != null) {
				UnityEngine.Object.DestroyObject(child.gameObject);
			}
		}

        // The old selection is dropped because its row is being destroyed.
        m_currentItem = null;

		StoryEditor.Instance.InitEffectShouCang();
        for (int i = 0; i < StoryEditor.Instance.m_AllEffectShouCang.Count; i++) {
			GameObject itemobj = (GameObject)UnityEngine.Object.Instantiate(pfb_item);
			itemobj.SetActive(true);
			StoryShouCangItem item = itemobj.GetComponent<StoryShouCangItem>();
			item.RT.SetParent(m_list);
			item.RT.localScale = Vector2.one;
			item.SetData(StoryEditor.Instance.m_AllEffectShouCang[i], m_type, i + 1);
			item.m_parent = this;
		}
	}

	private void FreshActionList() {
		var count = m_list.childCount;
		for (int i = count - 1; i >= 0; i--) {
			Transform child = m_list.GetChild(i);
			if (child != null) {
				UnityEngine.Object.DestroyObject(child.gameObject);
			}
		}

        m_currentItem = null;

        StoryEditor.Instance.InitActionShouCang();
        for (int i=0; i< StoryEditor.Instance.m_ActionShouCang.Count; i++)
		{
			GameObject itemobj = (GameObject)UnityEngine.Object.Instantiate(pfb_item);
			itemobj.SetActive(true);
			StoryShouCangItem item = itemobj.GetComponent<StoryShouCangItem>();
			item.RT.SetParent(m_list);
			item.RT.localScale = Vector2.one;
			item.SetData(StoryEditor.Instance.m_ActionShouCang[i], m_type, i + 1);
            item.m_parent = this;
        }
	}

    StoryShouCangItem m_currentItem;
    public void OnItemClicked(StoryShouCangItem item)
    {
        if (m_currentItem != null) {
            m_currentItem.SetLight(false);
        }
        m_currentItem = item;
        if (m_currentItem != null) {
            m_currentItem.SetLight(true);
        }
    }

    public void OnAddClicked() {
        if (m_currentItem == null) {
            StoryEditor.Instance.ShowMessage("先选择对象");
            return;
        }

        // The action callback is used first if both callbacks are set.
        if (m_funcAction != null) {
            m_funcAction((SE_BaseAction)m_currentItem.m_data);
        } else if (m_funcEffect != null) {
            m_funcEffect((storyBaseEffect)m_currentItem.m_data);
        }
        
        gameObject.SetActive(false);
    }

    public void OnDelClicked() {
        if (m_currentItem == null) {
            StoryEditor.Instance.ShowMessage("请先选择要删除的项");
            return;
        }

        if (m_type == 0) {
            StoryEditor.Instance.DeleteActionShouCang((SE_BaseAction)m_currentItem.m_data);
            FreshActionList();
            EventDispatcher.Broadcast(EventName.EV_ShouCangChanged);
        } else if (m_type == 1) {
            StoryEditor.Instance.DeleteEffectShouCang((storyBaseEffect)m_currentItem.m_data);
            FreshEffectList();
            EventDispatcher.Broadcast(EventName.EV_ShouCangChanged);
        }
    }

    /// <summary>
    /// Sends null so the caller knows nothing was chosen; hiding the panel then clears the
    /// callbacks through OnDisable.
    /// </summary>
    public void OnCancelClicked()
    {
        if (m_funcAction != null)
        {
            m_funcAction(null);
        }

        if (m_funcEffect != null)
        {
            m_funcEffect(null);
        }
        gameObject.SetActive(false);
    }

}
