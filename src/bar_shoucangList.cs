/*
 * Rebuilds a list of items from StoryEditor.Instance.m_ActionShouCang at Start and whenever
 * EV_ShouCangChanged fires. Holding A and pressing a number key broadcasts EV_InsertShouCang with
 * the matching entry and m_type, unless a text field has focus.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class bar_shoucangList : MonoBehaviour
{
    public RectTransform m_list;
    public GameObject pfb_item;
    int m_type;

    void Awake()
    {
        EventDispatcher.AddListener(EventName.EV_ShouCangChanged, new EventHandler(EV_ShouCangChanged));
    }

    void OnDestroy()
    {
        EventDispatcher.RemoveListener(EventName.EV_ShouCangChanged, new EventHandler(EV_ShouCangChanged));
    }

    void Start()
    {
        EV_ShouCangChanged();
    }

    void EV_ShouCangChanged()
    {
        // Clears the old rows before rebuilding.
        for(int i = m_list.childCount - 1; i >= 0; i--)
        {
            DestroyObject(m_list.GetChild(i).gameObject);
        }

        StoryEditor.Instance.InitActionShouCang();

        for(int i = 0; i < StoryEditor.Instance.m_ActionShouCang.Count; i++)
        {
            GameObject lItemObj = GameObject.Instantiate(pfb_item);
            lItemObj.SetActive(true);
            StoryShouCangItem item = lItemObj.GetComponent<StoryShouCangItem>();
            item.RT.SetParent(m_list);
            item.RT.localScale = Vector2.one;
            item.FastAdd = true;
            // Each row gets its 1-based position, the same number as its shortcut key.
            item.SetData(StoryEditor.Instance.m_ActionShouCang[i], m_type, i + 1);
        }
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.A) && !StoryEditor.IsFocusOnInputText())
        {
            int index = -1;
            // Stops before Alpha9, so only keys 1 through 8 are checked.
            for (KeyCode k = KeyCode.Alpha1; k < KeyCode.Alpha9; k++)
            {
                if (Input.GetKeyDown(k))
                {
                    // Alpha3 gives index 2, the third entry.
                    index = (int)k - (int)KeyCode.Alpha1;
                    break;
                }
            }
            // The index stays -1 when no number key went down this frame; entries past the list's
            // end are ignored.
            if(index >= 0 && index < StoryEditor.Instance.m_ActionShouCang.Count)
            {
                EventDispatcher.Broadcast<int, object>(EventName.EV_InsertShouCang, m_type, StoryEditor.Instance.m_ActionShouCang[index]);
                // Rebuilds the list after the insert is broadcast.
                EV_ShouCangChanged();
            }
        }
    }
}
