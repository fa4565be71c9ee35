/*
 * Edits a list of story effects and lets the user step into nested lists and back out again.
 * SetData shows a list. When a different list replaces the one on screen, the old one is pushed
 * onto m_dataPool. Selecting a queue effect calls SetData with its child list, and
 * OnReturnParentListClicked pops back to the parent. Every change to the list's order or contents
 * goes through FreshList, which destroys and rebuilds all row items and then reports the new
 * count. Selecting any other effect shows the property panel indexed by its effect type, and edits
 * are ignored while StoryEditor.Instance.checkEditAble is false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SE_StoryEffectEdit : MonoBehaviour
{
    public RectTransform m_list;
    public GameObject pfb_effectItem;
    public GameObject m_returnParentBtn;
    public Dropdown m_effectType;
    /// <summary>
    /// Indexed by the integer value of storyBaseEffect.EffectType; a null slot means that type
    /// shows no property panel.
    /// </summary>
    public List<se_baseEffectPanel> m_proPanels;

    /// <summary>
    /// Stack of parent lists left behind when stepping into queue effects; the last entry is the
    /// list to return to.
    /// </summary>
    private List<List<storyBaseEffect>> m_dataPool = new List<List<storyBaseEffect>>();
    private List<storyBaseEffect> m_data;
    private List<se_effectItem> m_items = new List<se_effectItem>();
    private se_effectItem m_selectedItem;
    private se_baseEffectPanel m_currentProPanel;

    private RectTransform _rt;

    /// <summary>
    /// Looks up this object's RectTransform on first access and caches it.
    /// </summary>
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
    /// Raised with the entry count after every rebuild in FreshList.
    /// </summary>
    public Action<int> EffectCountChanged;
    public Action m_ReViewClicked;

    private void Awake()
    {
        for (int i = 0; i < m_proPanels.Count; i++)
        {
            if (m_proPanels[i] != null)
            {
                m_proPanels[i].gameObject.SetActive(false);
            }
        }

        m_effectType.ClearOptions();
        List<string> names = new List<string>();
        // Options 0 to count-1 follow the EffectType values, so a dropdown index can be cast
        // straight back to a type.
        for (int i = 0; i < (int)storyBaseEffect.EffectType.count; i++)
        {
            names.Add(storyBaseEffect.EffectTypeName((storyBaseEffect.EffectType)i));
        }
        // This extra option sits at index count, which OnAddEffectClicked treats as a request to
        // pick a stored effect.
        names.Add("收藏的特效");
        m_effectType.AddOptions(names);
    }

    public void SetData(List<storyBaseEffect> data)
    {
        // Null resets everything: no current list, an empty parent stack and no rows.
        if (data == null)
        {
            m_data = null;
            m_dataPool.Clear();
            cleanItemList();
        }
        else
        {
            // Setting the same list again only refreshes it and does not push it as its own
            // parent.
            if (m_data != null && m_data != data)
            {
                m_dataPool.Add(m_data);
            }
            m_data = data;
            FreshList();
            // The return button is visible only while there is a parent list to go back to.
            m_returnParentBtn.SetActive(m_dataPool.Count > 0);
        }
    }

    public void FreshList()
    {
        cleanItemList();
        m_selectedItem = null;

        // Needs m_data to be set. Builds one row per entry, in list order, and wires each row's
        // delete, click and move callbacks back to this panel.
        for (int i = 0; i < m_data.Count; i++)
        {
            GameObject go = GameObject.Instantiate(pfb_effectItem);
            go.SetActive(true);
            var item = go.GetComponent<se_effectItem>();
            item.RT.SetParent(m_list);
            item.RT.localScale = Vector2.one;
            item.SetData(m_data[i]);
            item.deleteFunc = (_item) => { OnDeleteEffect(_item); };
            item.clickFunc = (_item) => { OnItemSelected(_item); };
            item.downFunc = (_item) => { OnDownClick(_item); };
            item.upFunc = (_item) => { OnUpClick(_item); };

            m_items.Add(item);
        }

        if (EffectCountChanged != null)
        {
            EffectCountChanged(m_data.Count);
        }
    }

    public void OnDownClick(se_effectItem item)
    {
        if (!StoryEditor.Instance.checkEditAble)
            return;

        // Example: in [A, B, C], moving B down removes it from index 1, giving [A, C], then
        // inserts it at 2, giving [A, C, B]. The last entry is left where it is.
        int index = m_data.IndexOf(item.m_data);
        if (index == m_data.Count - 1)
            return;

        m_data.Remove(item.m_data);
        m_data.Insert(index + 1, item.m_data);
        FreshList();
    }

    public void OnUpClick(se_effectItem item)
    {
        if (!StoryEditor.Instance.checkEditAble)
            return;

        // Example: moving B up in [A, B, C] removes it at index 1 and inserts it at 0, giving [B,
        // A, C]. The first entry is left where it is.
        int index = m_data.IndexOf(item.m_data);
        if (index == 0)
            return;
        m_data.Remove(item.m_data);
        m_data.Insert(index - 1, item.m_data);
        FreshList();
    }

    public void cleanItemList()
    {
        int childCount = m_list.childCount;

        // Removes every child under m_list, not only the rows tracked in m_items.
        for (int i = childCount - 1; i >= 0; i--)
        {
            Transform child = m_list.GetChild(i);
            if (child != null)
            {
                GameObject.DestroyObject(child.gameObject);
            }
        }
        // The open property panel is hidden because its effect may no longer be on screen.
        if (m_currentProPanel != null)
        {
            m_currentProPanel.gameObject.SetActive(false);
            m_currentProPanel = null;
        }

        m_items.Clear();
        m_selectedItem = null;
    }

    public void OnAddEffectClicked()
    {
        if (!StoryEditor.Instance.checkEditAble)
            return;

        // Dropdown index 0 is refused with a prompt asking the user to choose a type.
        if (m_effectType.value == 0)
        {
            StoryEditor.Instance.ShowPopMsg("请选择效果类型");
            return;
        }
        int index = m_effectType.value;
        if (index == (int)storyBaseEffect.EffectType.count)
        {
            // The stored-effect picker answers through this callback; a null answer adds nothing.
            StoryEditor.Instance.GetEffectShouCang((effect) =>
            {
                if (effect != null)
                {
                    m_data.Add(effect);
                    FreshList();
                    for (int j = 0; j < m_items.Count; j++)
                    {
                        if (m_items[j].m_data == effect)
                        {
                            OnItemSelected(m_items[j]);
                            break;
                        }
                    }
                }
            });
            return;
        }

        var data = storyBaseEffect.create((storyBaseEffect.EffectType)index);
        m_data.Add(data);
        FreshList();

        // After the rebuild, the new row is found by reference and selected, which opens its
        // property panel.
        for (int i = 0; i < m_items.Count; i++)
        {
            if (m_items[i].m_data == data)
            {
                OnItemSelected(m_items[i]);
                break;
            }
        }
    }

    public void OnDeleteEffect(se_effectItem item)
    {
        if (!StoryEditor.Instance.checkEditAble)
            return;

        m_data.Remove(item.m_data);
        FreshList();
    }

    public void OnItemSelected(se_effectItem item)
    {
        if (m_selectedItem != null)
        {
            m_selectedItem.setLight(false);
            m_selectedItem = null;
        }
        if (m_currentProPanel != null)
        {
            m_currentProPanel.gameObject.SetActive(false);
            m_currentProPanel = null;
        }

        m_selectedItem = item;
        if (m_selectedItem != null)
        {
            m_selectedItem.setLight(true);
            // A queue effect opens its child list instead of a property panel. SetData pushes the
            // current list onto the parent stack, and the rebuild clears the selection that was
            // just made.
            if (m_selectedItem.m_data.m_type == storyBaseEffect.EffectType.queue)
            {
                var qe = m_selectedItem.m_data as storyQueueEffect;
                SetData(qe.m_effectList);
            }
            else
            {
                if (m_proPanels[(int)m_selectedItem.m_data.m_type] != null)
                {
                    m_currentProPanel = m_proPanels[(int)m_selectedItem.m_data.m_type];
                    m_currentProPanel.gameObject.SetActive(true);
                    m_currentProPanel.SetData(m_selectedItem.m_data);
                }
            }
        }
    }

    public void OnReturnParentListClicked()
    {
        if (m_dataPool.Count>0)
        {
            // Pops the most recent parent list and shows it.
            m_data = m_dataPool[m_dataPool.Count - 1];
            m_dataPool.RemoveAt(m_dataPool.Count - 1);

            FreshList();
            m_returnParentBtn.SetActive(m_dataPool.Count > 0);
        }
    }

    public void OnEffectReview()
    {
        if (!StoryEditor.Instance.checkEditAble)
            return;

        if (m_ReViewClicked != null)
        {
            m_ReViewClicked();
        }
    }
}
