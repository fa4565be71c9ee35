/*
 * Hosts the story editing screen and routes editor events between its sub-panels. Awake creates
 * the preview panel and stores it in the static s_storyShowPanel, which the review methods and
 * EV_StoryReViewChange then rely on. OnEnable adds a set of event handlers and OnDisable removes
 * the same set; disabling also stops any running review. StartEditStory loads a story into the
 * panels, the save and return buttons act on that story, and OnDesc builds a help text from the
 * configured action descriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 剧情编辑面板。
/// </summary>
public class StoryEditorPanel : MonoBehaviour
{
    /// <summary>
    /// Static so other code can reach the single preview panel that Awake creates.
    /// </summary>
    public static StoryActionShowPanel s_storyShowPanel;

    public GameObject btn_reviewAll;
    public GameObject btn_reviewCurrent;
    public GameObject btn_reviewStop;

    public GameObject pfb_storyShowPanel;
    public Text m_storyID;
    public RectTransform showPanelContainer;

    /// <summary>
    /// Set by StartEditStory; saving runs only when both this id and the story data are present.
    /// </summary>
    [HideInInspector]
    public string m_storyId;
    [HideInInspector]
    public StoryData m_StoryData;
    public SE_ActionListPanel m_ActionListPanel;
    public StoryExtralPanel m_extralPanel;
    public SE_PropertyPanel m_propertyPanel;
    public SE_ChildObjectPanel m_childObjectPanel;

    private void Awake()
    {
        // The property, extra and child-object panels start hidden and are shown later by the
        // event handlers.
        m_propertyPanel.gameObject.SetActive(false);
        m_extralPanel.gameObject.SetActive(false);
        m_childObjectPanel.gameObject.SetActive(false);

        GameObject go = GameObject.Instantiate(pfb_storyShowPanel);
        go.SetActive(true);
        var showPanel = go.GetComponent<StoryActionShowPanel>();
        showPanel.RT.SetParent(showPanelContainer);
        showPanel.RT.localScale = Vector2.one;
        showPanel.RT.anchoredPosition = Vector2.zero;
        // Later callers use s_storyShowPanel without a null check, so they depend on this
        // assignment having run.
        s_storyShowPanel = showPanel;
    }

    private void OnEnable()
    {
        EventDispatcher.AddListener<List<SE_BaseAction>>(EventName.EV_ShowActionList, EV_ShowActionList);
        EventDispatcher.AddListener<SE_BaseAction>(EventName.EV_ShowProperty, EV_ShowProperty);
        EventDispatcher.AddListener<RectTransform,int,Text>(EventName.EV_SEShowExtPro, EV_SEShowExtPro);
        EventDispatcher.AddListener<StoryExtralPanel>(EventName.EV_SEExtProSave, EV_SEExtProSave);
        EventDispatcher.AddListener<as_baseItem,List<base_child_data> >(EventName.EV_SEShowChildObject, EV_SEShowChildObject);
        EventDispatcher.AddListener(EventName.EV_SEChildObjectFinish, EV_SEChildObjectFinish);
        EventDispatcher.AddListener(EventName.EV_StoryReViewChange, EV_StoryReViewChange);
        // Called once directly so the review buttons match the current review state as soon as the
        // panel is enabled.
        EV_StoryReViewChange();
    }
    private void OnDisable()
    {
        EventDispatcher.RemoveListener<List<SE_BaseAction>>(EventName.EV_ShowActionList, EV_ShowActionList);
        EventDispatcher.RemoveListener<SE_BaseAction>(EventName.EV_ShowProperty, EV_ShowProperty);
        EventDispatcher.RemoveListener<RectTransform,int,Text>(EventName.EV_SEShowExtPro, EV_SEShowExtPro);
        EventDispatcher.RemoveListener<StoryExtralPanel>(EventName.EV_SEExtProSave, EV_SEExtProSave);
        EventDispatcher.RemoveListener<as_baseItem, List<base_child_data>>(EventName.EV_SEShowChildObject, EV_SEShowChildObject);
        EventDispatcher.RemoveListener(EventName.EV_SEChildObjectFinish, EV_SEChildObjectFinish);
        EventDispatcher.RemoveListener(EventName.EV_StoryReViewChange, EV_StoryReViewChange);

        if (s_storyShowPanel != null)
        {
            s_storyShowPanel.StopReview(false);
        }
    }

    void EV_SEShowChildObject(as_baseItem baseItem,List<base_child_data> childrenList)
    {
        // Child-object editing replaces the extra-property panel; the main item is assigned before
        // Show is called.
        m_extralPanel.gameObject.SetActive(false);
        m_childObjectPanel.gameObject.SetActive(true);
        m_childObjectPanel.m_mainItem = baseItem;
        m_childObjectPanel.Show(childrenList, true);
    }

    void EV_SEChildObjectFinish()
    {
        if (m_propertyPanel.gameObject.activeSelf)
        {
            m_propertyPanel.ResetProperty();
        }
    }

    void EV_SEShowExtPro(RectTransform rt, int rotation, Text t)
    {
        // If both are null, the extra panel is hidden. Otherwise both go to
        // StoryExtralPanel.SetData, which hides the panel itself when only rt is null.
        if (rt == null && t == null)
        {
            m_extralPanel.gameObject.SetActive(false);
            return;
        }
        m_extralPanel.gameObject.SetActive(true);
        m_extralPanel.SetData(rt, rotation, t);
    }

    void EV_SEExtProSave(StoryExtralPanel panel)
    {
        // The child-object panel takes priority: while it is active it receives the saved values
        // and the property panel is not told.
        if (m_childObjectPanel.gameObject.activeSelf)
        {
            m_childObjectPanel.OnUseProperty(panel);
            return;
        }
        if (m_propertyPanel.gameObject.activeSelf)
        {
            m_propertyPanel.OnExtProSaved(panel);
        }
    }

    void EV_ShowProperty(SE_BaseAction data)
    {
        // Outside review mode, the preview is cleared before a new action's properties are shown.
        if (!StoryEditor.Instance.Review)
        {
            s_storyShowPanel.RemoveAllItems();
        }
        m_propertyPanel.gameObject.SetActive(false);
        m_childObjectPanel.gameObject.SetActive(false);

        // Both panels are hidden before ShowProperty runs.
        m_propertyPanel.ShowProperty(data);
    }
    void EV_ShowActionList(List<SE_BaseAction> data)
    {
        m_ActionListPanel.SetData(data);
    }

    void EV_StoryReViewChange()
    {
        // The two start buttons show only when no review is running, and the stop button only when
        // one is.
        btn_reviewAll.SetActive(!s_storyShowPanel.isReview);
        btn_reviewCurrent.SetActive(!s_storyShowPanel.isReview);
        btn_reviewStop.SetActive(s_storyShowPanel.isReview);
    }

    #region 
    public void StartEditStory(string storyId,StoryData data)
    {
        m_storyId = storyId;
        m_StoryData = data;
        m_storyID.text = "ID:" + storyId;
        // Any running review is stopped before the new story is shown, and both panels are
        // initialised before the action list is loaded.
        s_storyShowPanel.StopReview(false);

        m_propertyPanel.Init();
        m_ActionListPanel.Init();
        m_ActionListPanel.SetData(data.ActionList);
    }

    /// <summary>
    /// 保存剧情。
    /// </summary>
    public void OnSaveClicked()
    {
        if((m_StoryData != null)&&(!string.IsNullOrEmpty(m_storyId)))
        {
            // Shows the confirmation message only when a save was actually attempted.
            m_StoryData.Save(m_storyId);
            StoryEditor.Instance.ShowPopMsg("保存成功");
        }
    }

    /// <summary>
    /// 退出。
    /// </summary>
    public void OnReturn()
    {
        // Leaves the editor only after the user confirms the dialog.
        StoryEditor.Instance.ShowMessage("退出之前先保存数据，防止丢失。确认退出？", (_b) => {
            if (_b)
            {
                gameObject.SetActive(false);
                StoryEditor.Instance.ShowStorySelect();
            }
        },true);
    }

    /// <summary>
    /// 开始演示。
    /// </summary>
    public void OnReviewAll()
    {
        s_storyShowPanel.StartReview(m_StoryData,0);
    }

    /// <summary>
    /// 演示当前
    /// </summary>
    public void OnReviewCurrent()
    {
        // With no selected action, review starts from the first action. Otherwise it starts at the
        // selected action's position in the story's action list.
        SE_BaseAction baseAction = m_ActionListPanel.CurrentActionData;
        if (baseAction == null)
        {
            OnReviewAll();
            return;
        }
        s_storyShowPanel.StartReview(m_StoryData, m_StoryData.ActionList.IndexOf(baseAction));
    }

    public void StopView()
    {
        s_storyShowPanel.StopReview(false);
    }

    public void OnDesc()
    {
        string desc = "\n动作说明:";
        // Entry 0 of the descriptions is skipped, so numbering starts at 1.
        for (int i = 1; i < SE_Config._ActionDesc.Length;i++)
        {
            // Each entry is split on colons: the first part becomes a numbered heading and each
            // later part an indented line. Example: an entry "A:b:c" at index 2 appends "\n\n2、A",
            // then "\n    b" and "\n    c".
            string[] content = SE_Config._ActionDesc[i].Split(':');

            desc += "\n\n" + i + "、";
            desc += content[0];
            if (content.Length>1)
            {
                for (int j = 1; j < content.Length;j++)
                {
                    desc += "\n    " + content[j];
                }
            }
        }
        StoryEditor.Instance.ShowDescPanel("说明", desc);
    }
    #endregion

}
