/*
 * Edits an object-animation action. The user picks one show-text, show-image or show-DD-text
 * object from a dropdown, sets whether to wait for the end, and lists effects in an effect editor
 * sub-panel. The dropdown index is used directly as an index into m_allItems, whose slot 0 is a
 * null placeholder, and the chosen object's uuid is what gets saved. OnEffectReview plays the
 * effects on the preview copy of the object and restores that copy once the effects are done.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Pro_ObjectAni : Pro_BaseAction
{
    public Dropdown m_target;
    public Toggle waitEnd;

    [HideInInspector]
    public SE_StoryEffectEdit m_effectPanel;

    public SE_actionObjectAni m_data;
    List<SE_BaseAction> m_allItems;
    /// <summary>
    /// Dropdown index of the current selection, restored when the dropdown is changed in review
    /// mode.
    /// </summary>
    int m_lastIndex = 0;

    /// <summary>
    /// Builds the effect editor once, whichever of OnStart or SetData runs first, and pins it
    /// top-centre, 265 units below this panel's top edge.
    /// </summary>
    private void InitEffectPanel()
    {
        if(null == m_effectPanel)
        {
            GameObject obj = Instantiate(StoryEditor.Instance.pfb_effectEditor);
            obj.SetActive(true);
            m_effectPanel = obj.GetComponent<SE_StoryEffectEdit>();
            m_effectPanel.RT.SetParent(gameObject.GetComponent<RectTransform>());
            m_effectPanel.RT.localScale = Vector2.one;
            m_effectPanel.RT.pivot = new Vector2(0.5f,1);
            m_effectPanel.RT.anchorMin = new Vector2(0.5f, 1.0f);
            m_effectPanel.RT.anchorMax = new Vector2(0.5f, 1.0f);
            m_effectPanel.RT.anchoredPosition = new Vector2(0, -265f);
        }
    }

    public override void OnStart()
    {
        base.OnStart();
        InitEffectPanel();
    }

    public override void SetData(SE_BaseAction actionData)
    {
        base.SetData(actionData);
        InitEffectPanel();
        m_data = actionData as SE_actionObjectAni;
        waitEnd.isOn = m_data.waitEnd;
        m_allItems = StoryEditor.Instance.GetCurentAllItems();
        // Inserting null at 0 lines up the list indices with the dropdown indices, whose index 0
        // is the placeholder option.
        m_allItems.Insert(0, null);
        List<string> options = new List<string>();
        options.Add("请选择对象");
        m_lastIndex = 0;
        // The loop also finds the index of the stored uuid. For example, a stored uuid of 7 found
        // at list index 3 sets m_lastIndex to 3.
        for(int i =1;i<m_allItems.Count;i++)
        {
            SE_BaseAction action = m_allItems[i];
            // Only the three show types are matched. A stored uuid of 0 never matches, because the
            // test needs uuid > 0.
            switch(m_allItems[i].actionType)
            {
                case SE_Config.ActionType.show_text:
                    SE_actionShowText item = action as SE_actionShowText;
                    if(m_data.uuid >0 && item.uuid == m_data.uuid)
                    {
                        m_lastIndex = i;
                    }
                    options.Add("对象id:"+item.uuid+" "+action.ActionTypeName);
                    break;
                case SE_Config.ActionType.show_image:
                    SE_actionShowImage itemImage = action as SE_actionShowImage;
                    if(m_data.uuid >0 && itemImage.uuid == m_data.uuid)
                    {
                        m_lastIndex = i;
                    }
                    options.Add("对象id:" + itemImage.uuid + " " + action.ActionTypeName);
                    break;
                case SE_Config.ActionType.show_ddText:
                    SE_actionShowDDText itemddText = action as SE_actionShowDDText;
                    if(m_data.uuid >0 && itemddText.uuid == m_data.uuid)
                    {
                        m_lastIndex = i;
                    }
                    options.Add("对象id:" + itemddText.uuid + " " + action.ActionTypeName);
                    break;
            }
        }
        m_target.ClearOptions();
        m_target.AddOptions(options);
        // A stored uuid that matched nothing means the target is gone, so the user is told and the
        // action's uuid is reset to 0.
        if(m_data.uuid > 0 && m_lastIndex == 0)
        {
            StoryEditor.Instance.ShowMessage("当前控制的对象已经不存在:" + m_data.uuid, null, false);
            m_data.uuid = 0;
            m_lastIndex = 0;
        }
        m_target.value = m_lastIndex;
        m_effectPanel.SetData(null);
        m_effectPanel.SetData(m_data.effects);
        // The callback is reassigned on every SetData and checks edit permission before calling
        // OnEffectReview.
        m_effectPanel.m_ReViewClicked = () =>
          {
              if(!StoryEditor.Instance.checkEditAble)
              {
                  return;
              }
              OnEffectReview();
          };
        // Outside review mode the preview is reset to only the selected object, or left empty when
        // nothing is chosen.
        if (null != m_showPanel && !StoryEditor.Instance.Review)
        {
            m_showPanel.RemoveAllItems();
            if (m_lastIndex > 0)
                m_showPanel.AddItem(m_allItems[m_lastIndex]);
        }
    }

    void OnEffectReview()
    {
        if (!StoryEditor.Instance.checkEditAble)
        {
            return;
        }
        // Nothing plays without a selected target, a saved uuid and at least one effect. The uuid
        // is set only by OnSaveClicked, so a new selection must be saved before it can be
        // reviewed.
        if(m_target.value ==0 || m_data.uuid == 0 || m_data.effects.Count == 0)
        {
            return;
        }
        SE_BaseAction item = m_allItems[m_target.value];
        if(null == item)
        {
            StoryEditor.Instance.ShowPopMsg("先选择要操作的对象");
            return;
        }
        if (null != m_showPanel)
        {
            // The preview is rebuilt with only the target, so the effects run on that object
            // alone.
            m_showPanel.RemoveAllItems();
            m_showPanel.AddItem(item);
            as_baseItem obj = m_showPanel.SelectObject<as_baseItem>(m_data.uuid);
            if(null != obj)
            {
                float maxTime = 0;
                bool haveWaitEnd = true;
                // All effects start at once and maxTime tracks the longest duration. Once any
                // effect's actionTime returns false, haveWaitEnd stays false and later times are
                // ignored.
                for(int i =0;i<m_data.effects.Count;i++)
                {
                    AcAction action = m_data.effects[i].createUIEffect();
                    if(null != action)
                    { 
                        obj.UB.runAction(action);
                        float aTime = 0.0f;

                        // Example: times of 1.0 and 2.5 that both return true give a maxTime of
                        // 2.5. If the second returns false, no restore is scheduled.
                        haveWaitEnd = haveWaitEnd&& m_data.effects[i].actionTime(out aTime);
                        if(haveWaitEnd && aTime > maxTime)
                        {
                            maxTime = aTime;
                        }
                    }
                }
                // When every effect reports a length, the object is removed and re-added 0.5 s
                // after the longest one ends (at 3.0 s for a 2.5 s maximum), which brings it back
                // in its pre-effect state.
                if(haveWaitEnd&&maxTime>0)
                {
                    AcQueue pAc = new AcQueue();
                    pAc.addAction(new AcDelayTime(maxTime + 0.5f));
                    pAc.addAction(new AcCallFuncOAction((GameObject obj2) =>
                      {
                          m_showPanel.RemoveItem(m_data.uuid);
                          m_showPanel.AddItem(item);
                      }));
                    obj.UB.runAction(pAc);
                }
            }
        }
    }
    public void OnTargetIndexChanged()
    {
        // In review mode the change is undone by restoring the previous index.
        if(StoryEditor.Instance.Review)
        {
            m_target.value = m_lastIndex;
            return;
        }
        Debug.Log("object selected");
        if(null!=m_showPanel)
        {
             m_showPanel.RemoveAllItems();
        }
        m_lastIndex = m_target.value;
        if(m_target.value != 0)
        {
            SE_BaseAction item = m_allItems[m_lastIndex];
            if (null != m_showPanel)
            {
                m_showPanel.AddItem(item);
            }
        }
    }

    public void OnSaveClicked()
    {
        if (!StoryEditor.Instance.checkEditAble)
        {
            return;
        }
        // Saving needs a real object. The uuid is then cleared and taken from the chosen item by
        // its type, so a type outside the three cases saves 0.
        if (m_target.value == 0)
        {
            StoryEditor.Instance.ShowPopMsg("请选择有效的操作对象");
            return;
        }
        m_data.waitEnd = waitEnd.isOn;
        m_data.uuid = 0;
        if (m_target.value !=0 )
        {
            SE_BaseAction action = m_allItems[m_target.value];
            switch (action.actionType)
            {
                case SE_Config.ActionType.show_text:
                    SE_actionShowText item = action as SE_actionShowText;
                    m_data.uuid = item.uuid;
                    break;
                case SE_Config.ActionType.show_image:
                    SE_actionShowImage itemImage = action as SE_actionShowImage;
                    m_data.uuid = itemImage.uuid;
                    break;
                case SE_Config.ActionType.show_ddText:
                    SE_actionShowDDText itemddText = action as SE_actionShowDDText;
                    m_data.uuid = itemddText.uuid ;
                    break;
            }
        }
        SaveFinished();
    }
}
