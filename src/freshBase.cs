/*
 * Walks the actions of a StoryData depth first and lets subclasses act on each action and on the
 * child items it holds. StartFresh takes top-level actions in order, but before moving on it
 * drains a pending list that the _processAction and _processItem overloads fill with nested
 * actions, so each action's nested actions are walked right after it. FreshStart and FreshEnd
 * bracket the walk. freshLanguage sets texts looked up from language ids, getLanguage registers
 * texts and stores the returned ids, getAllString collects texts, and freshStory saves the story
 * at the end when m_changed is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class freshBase {

    /// <summary>
    /// The story id given to StartFresh; it appears in the log lines, and freshStory saves under
    /// it.
    /// </summary>
    protected string m_storyID;
    protected StoryData m_data;
    /// <summary>
    /// freshStory.FreshEnd reads this to decide whether to save.
    /// </summary>
    protected bool m_changed;

    List<SE_BaseAction> m_ActionsList = new List<SE_BaseAction>();
    /// <summary>
    /// Pending nested actions. Index 0 is the next one taken, and _addChildAction inserts at index
    /// 0, so the list works as a stack.
    /// </summary>
    List<SE_BaseAction> m_ChildActions = new List<SE_BaseAction>();
    /// <summary>
    /// When data is null this logs an error and returns before FreshStart, so neither FreshStart
    /// nor FreshEnd runs.
    /// </summary>
    public void StartFresh(StoryData data, string id)
    {
        m_data = data;
        m_storyID = id;
        if (m_data == null)
        {
            Debug.LogError("freshBase load story failed");
            return;
        }
        FreshStart();
        m_ActionsList = m_data.ActionList;
        m_ChildActions.Clear();
        SE_BaseAction action = null;
        // index is the last top-level position taken. Starting at -1, an empty list ends at once
        // because -1 >= 0 - 1, and a three-action list takes indexes 0, 1 and 2 before FreshEnd.
        int index = -1;
        while (true)
        {
            // Pending nested actions always come before the next top-level one, which gives the
            // depth-first order.
            if (m_ChildActions.Count > 0)
            {
                action = m_ChildActions[0];
                m_ChildActions.RemoveAt(0);
            }
            else
            {
                if (index >= m_ActionsList.Count - 1)
                {
                    FreshEnd();
                    return;
                }
                else
                {
                    index += 1;
                    action = m_ActionsList[index];
                }
            }
            StartAction(action);
        }
    }

    protected virtual void FreshStart()
    {
        Debug.Log("freshBase FreshStart" + m_storyID);
    }

    protected virtual void FreshEnd()
    {
        Debug.Log("freshBase FreshEnd" + m_storyID);
    }

    /// <summary>
    /// Null actions are skipped; any other action goes to the front of the pending list.
    /// </summary>
    void _addChildAction(SE_BaseAction action)
    {
        if(action == null)
        {
            return;
        }
        m_ChildActions.Insert(0, action);
    }

    /// <summary>
    /// Each case casts to the class that matches the actionType value, and the cast must agree with
    /// the enum value for the overload to get a non-null action. Types not listed are only logged.
    /// </summary>
    void StartAction(SE_BaseAction action)
    {
        switch (action.actionType)
        {
            case SE_Config.ActionType.combin_actions:
                _processAction(action as SE_actionCombin);
                break;
            case SE_Config.ActionType.play_delay:
                _processAction(action as SE_actionDelay);
                break;
            case SE_Config.ActionType.play_voice:
                _processAction(action as SE_actionVoicePlay);
                break;
            case SE_Config.ActionType.stop_voice:
                _processAction(action as SE_actionVoiceStop);
                break;
            case SE_Config.ActionType.show_text:
                _processAction(action as SE_actionShowText);
                break;
            case SE_Config.ActionType.show_image:
                _processAction(action as SE_actionShowImage);
                break;
            case SE_Config.ActionType.show_ddText:
                _processAction(action as SE_actionShowDDText);
                break;
            case SE_Config.ActionType.object_ani:
                _processAction(action as SE_actionObjectAni);
                break;
            case SE_Config.ActionType.object_del:
                _processAction(action as SE_actionRemoveObject);
                break;
            case SE_Config.ActionType.jump_action:
                _processAction(action as SE_actionJump);
                break;
            case SE_Config.ActionType.connect_text:
                _processAction(action as SE_actionConnectText);
                break;
            case SE_Config.ActionType.single_answer:
                _processAction(action as SE_actionSingleAnswer);
                break;
            case SE_Config.ActionType.mutiple_answer:
                _processAction(action as SE_actionMutipleAnswer);
                break;
            case SE_Config.ActionType.shake_screen:
                _processAction(action as SE_actionShakeScreen);
                break;
            case SE_Config.ActionType.fade_inout:
                _processAction(action as SE_actionFadeInOut);
                break;
            case SE_Config.ActionType.single_select:
                _processAction(action as SE_actionSingleSelect);
                break;
            case SE_Config.ActionType.load_prefab:
                _processAction(action as SE_actionLoadPrefab);
                break;
            case SE_Config.ActionType.create_title:
                _processAction(action as SE_actionTitle);
                break;
            case SE_Config.ActionType.change_title:
                _processAction(action as SE_actionChangeTitle);
                break;
            case SE_Config.ActionType.hide_title:
                _processAction(action as SE_actionHideTitle);
                break;
            case SE_Config.ActionType.jump_story:
                _processAction(action as SE_actionJumpStory);
                break;
            default:
                Debug.LogError("not process action:" + action.actionType.ToString());
                break;
        }
    }

    protected virtual void _processAction(SE_actionDelay action)
    {

    }
    protected virtual void _processAction(SE_actionShowText action)
    {

    }
    protected virtual void _processAction(SE_actionShowDDText action)
    {

    }
    /// <summary>
    /// The base walk only visits the image's child objects; subclasses add their own handling
    /// around the call to base.
    /// </summary>
    protected virtual void _processAction(SE_actionShowImage action)
    {
        for (int i = 0; i < action.m_childObjects.Count; i++)
        {
            _processItem(action.m_childObjects[i]);
        }
    }
    protected virtual void _processAction(SE_actionVoiceStop action)
    {

    }
    protected virtual void _processAction(SE_actionVoicePlay action)
    {

    }
    /// <summary>
    /// Pushes from last to first so the children come off the front in their original order: for
    /// actions A, B, C it inserts C, then B, then A, leaving A, B, C.
    /// </summary>
    protected virtual void _processAction(SE_actionCombin action)
    {
        for (int i = action.ActionCount -1; i >= 0; i--)
        {
            _addChildAction(action.ActionAt(i));
        }
    }
    protected virtual void _processAction(SE_actionObjectAni action)
    {

    }
    protected virtual void _processAction(SE_actionRemoveObject action)
    {

    }
    protected virtual void _processAction(SE_actionJump action)
    {

    }
    /// <summary>
    /// Child items are visited before the branch actions are pushed. The right action goes in first
    /// and the error action in front of it, so the error branch is walked first and the right
    /// branch after.
    /// </summary>
    protected virtual void _processAction(SE_actionConnectText action)
    {
        _processItem(action.m_player);
        _processItem(action.m_title);
        for (int i = 0; i < action.m_items.Count; i++)
        {
            _processItem(action.m_items[i]);
        }
        for (int i = 0; i < action.m_errorItems.Count; i++)
        {
            _processItem(action.m_errorItems[i]);
        }
        _addChildAction(action.m_rightAction);
        _addChildAction(action.m_errorAction);
    }
    /// <summary>
    /// Visits the same items as the connect-text walk, without a title, and pushes only the error
    /// branch.
    /// </summary>
    protected virtual void _processAction(SE_actionSingleAnswer action)
    {
        _processItem(action.m_player);
        for (int i = 0; i < action.m_items.Count; i++)
        {
            _processItem(action.m_items[i]);
        }
        for (int i = 0; i < action.m_errorItems.Count; i++)
        {
            _processItem(action.m_errorItems[i]);
        }
        _addChildAction(action.m_errorAction);
    }
    protected virtual void _processAction(SE_actionMutipleAnswer action)
    {
        _processItem(action.m_player);
        _processItem(action.m_title);
        for (int i = 0; i < action.m_items.Count; i++)
        {
            _processItem(action.m_items[i]);
        }
        for (int i = 0; i < action.m_errorItems.Count; i++)
        {
            _processItem(action.m_errorItems[i]);
        }
        _addChildAction(action.m_rightAction);
        _addChildAction(action.m_errorAction);
    }
    protected virtual void _processAction(SE_actionShakeScreen action)
    {

    }
    protected virtual void _processAction(SE_actionFadeInOut action)
    {

    }
    /// <summary>
    /// Only the listed items are visited here, and no action is pushed.
    /// </summary>
    protected virtual void _processAction(SE_actionSingleSelect action)
    {
        for (int i = 0; i < action.m_items.Count; i++)
        {
            _processItem(action.m_items[i]);
        }
    }
    protected virtual void _processAction(SE_actionLoadPrefab action)
    {

    }
    /// <summary>
    /// The five title parts are visited in this fixed order, and subclasses see them in that order.
    /// </summary>
    protected virtual void _processAction(SE_actionTitle action)
    {
        _processItem(action.m_bgImage);
        _processItem(action.m_inerImage);
        _processItem(action.m_headIcon);
        _processItem(action.m_title);
        _processItem(action.m_speeker);
    }
    protected virtual void _processAction(SE_actionChangeTitle action)
    {

    }
    protected virtual void _processAction(SE_actionHideTitle action)
    {

    }
    protected virtual void _processAction(SE_actionJumpStory action)
    {

    }

    /// <summary>
    /// Routes by m_type to the text, image or com overload; any other type is left alone.
    /// </summary>
    protected virtual void _processItem(base_child_data item)
    {
        if (item.m_type == base_child_data.E_Type.text)
        {
            _processItem(item as text_child_data);
        }
        else if (item.m_type == base_child_data.E_Type.image)
        {
            _processItem(item as image_child_data);
        }
        else if (item.m_type == base_child_data.E_Type.com)
        {
            _processItem(item as com_child_data);
        }
    }
    /// <summary>
    /// A com item holds other items in datas, and each one is visited recursively through the
    /// dispatcher.
    /// </summary>
    protected virtual void _processItem(com_child_data item)
    {
        for (int i = 0; i < item.datas.Count; i++)
        {
            _processItem(item.datas[i]);
        }
    }
    protected virtual void _processItem(image_child_data item)
    {

    }

    protected virtual void _processItem(text_child_data item)
    {

    }
    protected virtual void _processItem(SE_PlayerInfo item)
    {

    }
    /// <summary>
    /// These item types carry an action of their own, which is pushed onto the pending list.
    /// </summary>
    protected virtual void _processItem(SE_ImageTextInfo item)
    {
        _addChildAction(item.m_action);
    }

    protected virtual void _processItem(SE_selectionInfo item)
    {
        _addChildAction(item.m_action);
    }

}

/// <summary>
/// Fills texts from their language ids through the given CxLanguage, turning ids into texts. Each
/// override calls base first, so any nested actions are already pushed before the text is set.
/// </summary>
public class freshLanguage : freshBase
{
    CxLanguage.CxLanguage m_lang;
    public freshLanguage(CxLanguage.CxLanguage lang)
    {
        m_lang = lang;
    }

    protected override void _processAction(SE_actionChangeTitle action)
    {
        base._processAction(action);
        action.m_text = m_lang.GetText(action.m_lanID);
    }

    protected override void _processAction(SE_actionShowImage action)
    {
        base._processAction(action);
        action.m_text = m_lang.GetText(action.m_lanID);
    }

    protected override void _processAction(SE_actionShowText action)
    {
        base._processAction(action);
        action.m_text = m_lang.GetText(action.m_lanID);
    }

    /// <summary>
    /// Rebuilds m_texts from scratch with one looked-up text per id in m_langIDs, so both lists end
    /// with the same length and order.
    /// </summary>
    protected override void _processAction(SE_actionShowDDText action)
    {
        base._processAction(action);
        action.m_texts.Clear();
        for(int i = 0; i < action.m_langIDs.Count; i++)
        {
            action.m_texts.Add(m_lang.GetText(action.m_langIDs[i]));
        }
        action.m_text = m_lang.GetText(action.m_lanID);
    }

    /// <summary>
    /// The main text and the info text each come from their own id.
    /// </summary>
    protected override void _processItem(SE_ImageTextInfo item)
    {
        base._processItem(item);
        item.m_text = m_lang.GetText(item.m_lanID);
        item.m_info = m_lang.GetText(item.m_infoLangID);
    }

    protected override void _processItem(text_child_data item)
    {
        base._processItem(item);
        item.m_text = m_lang.GetText(item.m_lanID);
    }
    protected override void _processItem(SE_selectionInfo item)
    {
        base._processItem(item);
        item.m_text = m_lang.GetText(item.m_lanID);
        item.m_info = m_lang.GetText(item.m_infoLangID);
    }
}

/// <summary>
/// Saves the story under its id after the walk, but only when m_changed is set.
/// </summary>
public class freshStory : freshBase
{

    protected override void FreshEnd()
    {
        base.FreshEnd();
        if (m_changed)
        {
            m_data.Save(m_storyID);
        }
    }
}

/// <summary>
/// Gathers the text of the visited actions and items into m_strings in walk order.
/// </summary>
public class getAllString : freshBase
{
    public List<string> m_strings = new List<string>();
    /// <summary>
    /// Cleared at the start so a reused instance holds only the latest walk's strings.
    /// </summary>
    protected override void FreshStart()
    {
        base.FreshStart();
        m_strings.Clear();
    }

    /// <summary>
    /// These three action overloads add the text even when it is empty, unlike the overloads below,
    /// which skip empty strings.
    /// </summary>
    protected override void _processAction(SE_actionChangeTitle action)
    {
        base._processAction(action);
        m_strings.Add(action.m_text);
    }

    protected override void _processAction(SE_actionShowImage action)
    {
        base._processAction(action);
        m_strings.Add(action.m_text);
    }

    protected override void _processAction(SE_actionShowText action)
    {
        base._processAction(action);
        m_strings.Add(action.m_text);
    }

    /// <summary>
    /// Adds each non-empty entry of m_texts, then m_text if it is non-empty.
    /// </summary>
    protected override void _processAction(SE_actionShowDDText action)
    {
        base._processAction(action);
        for(int i = 0; i < action.m_texts.Count; i++)
        {
            if(action.m_texts[i].Length > 0)
            {
                m_strings.Add(action.m_texts[i]);
            }
        }

        if(action.m_text.Length > 0)
        {
            m_strings.Add(action.m_text);
        }
    }

    protected override void _processItem(SE_ImageTextInfo item)
    {
        base._processItem(item);
        if(item.m_text.Length > 0)
        {
            m_strings.Add(item.m_text);
        }
    }

    protected override void _processItem(text_child_data item)
    {
        base._processItem(item);
        if(item.m_text.Length > 0)
        {
            m_strings.Add(item.m_text);
        }
    }
    /// <summary>
    /// Selection items contribute both their text and their info, each only when non-empty.
    /// </summary>
    protected override void _processItem(SE_selectionInfo item)
    {
        base._processItem(item);
        if(item.m_text.Length > 0)
        {
            m_strings.Add(item.m_text);
        }

        if(item.m_info.Length > 0)
        {
            m_strings.Add(item.m_info);
        }
    }
}

/// <summary>
/// Registers each text with the CxLanguage_Editor under zh and stores the id it returns, turning
/// texts into the ids that freshLanguage later turns back into texts.
/// </summary>
public class getLanguage : freshBase
{
    CxLanguage.CxLanguage_Editor m_lang;
    public getLanguage(CxLanguage.CxLanguage_Editor lang)
    {
        m_lang = lang;
    }

    protected override void FreshEnd()
    {
        base.FreshEnd();
    }

    protected override void _processAction(SE_actionChangeTitle action)
    {
        base._processAction(action);
        action.m_lanID = m_lang.PublicCheckAdd(action.m_text, CxLanguage.CxConfig.ELangs.zh);
    }

    protected override void _processAction(SE_actionShowImage action)
    {
        base._processAction(action);
        action.m_lanID =  m_lang.PublicCheckAdd(action.m_text, CxLanguage.CxConfig.ELangs.zh);
    }

    protected override void _processAction(SE_actionShowText action)
    {
        base._processAction(action);
        action.m_lanID = m_lang.PublicCheckAdd(action.m_text, CxLanguage.CxConfig.ELangs.zh);
    }

    /// <summary>
    /// Rebuilds m_langIDs with one id per entry of m_texts, in the same order, then sets the main
    /// id.
    /// </summary>
    protected override void _processAction(SE_actionShowDDText action)
    {
        base._processAction(action);
        action.m_langIDs.Clear();
        for (int i = 0; i < action.m_texts.Count; i++)
        {
            action.m_langIDs.Add(m_lang.PublicCheckAdd(action.m_texts[i], CxLanguage.CxConfig.ELangs.zh));
        }
        action.m_lanID = m_lang.PublicCheckAdd(action.m_text, CxLanguage.CxConfig.ELangs.zh);
    }

    protected override void _processItem(SE_ImageTextInfo item)
    {
        base._processItem(item);
        item.m_lanID = m_lang.PublicCheckAdd(item.m_text, CxLanguage.CxConfig.ELangs.zh);
        item.m_infoLangID = m_lang.PublicCheckAdd(item.m_info, CxLanguage.CxConfig.ELangs.zh);
    }

    /// <summary>
    /// Text child items go through PrivateChange, which takes the item's current id along with the
    /// text, instead of through PublicCheckAdd.
    /// </summary>
    protected override void _processItem(text_child_data item)
    {
        base._processItem(item);
        item.m_lanID = m_lang.PrivateChange(item.m_lanID , item.m_text, CxLanguage.CxConfig.ELangs.zh);
    }
    protected override void _processItem(SE_selectionInfo item)
    {
        base._processItem(item);
        item.m_lanID = m_lang.PublicCheckAdd(item.m_text, CxLanguage.CxConfig.ELangs.zh);
        item.m_infoLangID = m_lang.PublicCheckAdd(item.m_info, CxLanguage.CxConfig.ELangs.zh);
    }
}
