/*
 * Defines the action types a story editor can place in a story, and how each one is saved to and
 * loaded from a binary stream. Every action derives from SE_BaseAction, and its create factory
 * turns an ActionType into a new subclass instance. Each subclass writes its fields to a shared
 * BitRecover after the base header (two jump types write theirs before it), and the matching
 * readBytes must take them back in exactly that order. Readers check StoryData.s_currentVersion so
 * that data saved by older versions, which lacks some fields, can still be read. SE_actionCombin
 * nests other actions, and the question actions own selection items plus combined actions for
 * their outcomes. asNewAction gives an action and everything it owns fresh ids from the editor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/*
 * 故事编辑器表演编辑类
 */
public class SE_BaseAction
{
    /// <summary>
    /// Each subclass constructor sets this. It is saved as an int, and SE_actionCombin also uses it
    /// to pick which subclass to create when reading.
    /// </summary>
    public SE_Config.ActionType actionType;
    public bool   ispAction;
    public bool   waitEnd;
    public int    actionUUID;
    /// <summary>
    /// Starts as an empty string rather than null, so writeBytes always has a string to add.
    /// </summary>
    public string desc = String.Empty;
    public string otherInfo = String.Empty;//对象的额外属性需写到这里

    public SE_BaseAction(){ }
    /// <summary>
    /// Display name that SE_Config gives for the current actionType.
    /// </summary>
    public string ActionTypeName
    {
        get
        {
            return SE_Config.ActionName(actionType);
        }
    }

    /// <summary>
    /// Factory used when reading nested actions. For each listed type it returns a new instance
    /// with its constructor defaults, and it returns null for any type not listed. A new action
    /// subclass needs a case here, or it cannot be rebuilt inside a combined action.
    /// </summary>
    public static SE_BaseAction create(SE_Config.ActionType type)
    {
        switch(type)
        {
        case SE_Config.ActionType.combin_actions:       return new SE_actionCombin();
        case SE_Config.ActionType.play_voice:           return new SE_actionVoicePlay();
        case SE_Config.ActionType.stop_voice:           return new SE_actionVoiceStop();
        case SE_Config.ActionType.play_delay:           return new SE_actionDelay();
        case SE_Config.ActionType.show_text:            return new SE_actionShowText();
        case SE_Config.ActionType.show_image:           return new SE_actionShowImage();
        case SE_Config.ActionType.show_ddText:          return new SE_actionShowDDText();
        case SE_Config.ActionType.object_ani:           return new SE_actionObjectAni();
        case SE_Config.ActionType.object_del:           return new SE_actionRemoveObject();
        case SE_Config.ActionType.jump_action:          return new SE_actionJump();
        case SE_Config.ActionType.connect_text:         return new SE_actionConnectText();
        case SE_Config.ActionType.single_answer:        return new SE_actionSingleAnswer();
        case SE_Config.ActionType.mutiple_answer:       return new SE_actionMutipleAnswer();
        case SE_Config.ActionType.shake_screen:         return new SE_actionShakeScreen();
        case SE_Config.ActionType.fade_inout:           return new SE_actionFadeInOut();
        case SE_Config.ActionType.single_select:        return new SE_actionSingleSelect();
        case SE_Config.ActionType.load_prefab:          return new SE_actionLoadPrefab();
        case SE_Config.ActionType.create_title:         return new SE_actionTitle();
        case SE_Config.ActionType.change_title:         return new SE_actionChangeTitle();
        case SE_Config.ActionType.hide_title:           return new SE_actionHideTitle();
        case SE_Config.ActionType.jump_story:           return new SE_actionJumpStory();
        }
        return null;
    }
    /// <summary>
    /// Writes the shared header in a fixed order: type, ispAction, desc, otherInfo, waitEnd,
    /// actionUUID, then a debug flag. readBytes must follow this order field for field.
    /// </summary>
    public virtual void writeBytes(BitRecover br)
    {
        br.addBytes((int)actionType);
        br.addBytes(ispAction);
        br.addBytes(desc);
        br.addBytes(otherInfo);

        br.addBytes(waitEnd);
        br.addBytes(actionUUID);
        StoryData.WriteDebugFlag(br);
    }

    public virtual void readBytes(BitRecover br)
    {
        // The type is read here again, even when a caller has already read a copy of it to choose
        // the subclass.
        actionType = (SE_Config.ActionType)br.getInt();
        ispAction = br.getBoolean();
        desc = br.getString();
        otherInfo = br.getString();
        waitEnd = br.getBoolean();
        actionUUID = br.getInt();
        // Checks the debug flag written at the end of the header. The message names the action
        // type, which helps find where a stream got out of step.
        StoryData.CheckDebugFlag(br, "SE_BaseAction check flag:" + actionType);
    }
    /// <summary>
    /// Gives this action a new id from the editor's edit data. Subclasses override this to also
    /// renew the ids of the items and actions they own.
    /// </summary>
    public virtual void asNewAction()
    {
        actionUUID = StoryEditor.Instance.EditData.ActionId();
    }
}

//组合action
public class SE_actionCombin : SE_BaseAction
{
    //节点动作，表示从上往下执行table顺序中的非节点动作，一直执行到下一个节点动作
    public List<SE_BaseAction> pActions = new List<SE_BaseAction>();

    public SE_actionCombin()
    {
        actionType = SE_Config.ActionType.combin_actions;
    }
    /// <summary>
    /// Renews this node's own id first and then each child's, so combined actions nested inside are
    /// renewed recursively.
    /// </summary>
    public override void asNewAction()
    {
        base.asNewAction();
        for(var i=0; i<pActions.Count; ++i)
        {
            pActions[i].asNewAction();
        }
    }

    public int ActionCount
    {
        get
        {
            return pActions.Count;
        }
    }
    /// <summary>
    /// Returns null instead of throwing when the index is outside 0..Count-1, for example
    /// ActionAt(-1) or ActionAt(Count).
    /// </summary>
    public SE_BaseAction ActionAt(int index)
    {
        if(index<0 || index>=pActions.Count) return null;
        return pActions[index];
    }
    /// <summary>
    /// List.Remove removes only the first matching reference and does nothing if the action is not
    /// present.
    /// </summary>
    public virtual void RemoveAction(SE_BaseAction action)
    {
        pActions.Remove(action);
    }
    public virtual void AddAction(SE_BaseAction action)
    {
        pActions.Add(action);
    }

    /// <summary>
    /// Layout: base header, child count, then for each child its type int, a debug flag, and the
    /// child's full data, which starts with its type again. With two children A and B the stream
    /// holds: header, 2, A, flag, A's data, B, flag, B's data.
    /// </summary>
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(pActions.Count);
        for(var i=0; i<pActions.Count; ++i)
        {
            br.addBytes((int)(pActions[i].actionType));
            StoryData.WriteDebugFlag(br);
            pActions[i].writeBytes(br);
        }
    }

    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        // The type read before each child lets create build the right subclass before that child's
        // own readBytes runs.
        var len = br.getInt();
        for(var i=0; i<len; ++i)
        {
            var type = br.getInt();
            StoryData.CheckDebugFlag(br, $"SE_actionCombin start read:{i}   type={(SE_Config.ActionType)type}");
            var subAct = SE_BaseAction.create((SE_Config.ActionType)type);
            subAct.readBytes(br);
            // Children are appended to pActions and do not replace it, so reading into an instance
            // that already holds actions keeps those actions.
            pActions.Add(subAct);
        }
    }
}


//连线，连对者为正确
public class SE_actionConnectText : SE_BaseAction
{
    public SE_FinishTime m_finishTime   = new SE_FinishTime();
    public SE_PlayerInfo m_player       = new SE_PlayerInfo();
    public SE_ImageTextInfo m_title     = new SE_ImageTextInfo();
    public List<SE_selectionInfo> m_items = new List<SE_selectionInfo>();
    /// <summary>
    /// Saved as its own count-prefixed list, right after m_items.
    /// </summary>
    public List<SE_selectionInfo> m_errorItems = new List<SE_selectionInfo>();
    
    /// <summary>
    /// The combined actions for the wrong and the right outcome. Both are always written, even when
    /// empty, so readers always expect two more combined-action blocks.
    /// </summary>
    public SE_actionCombin m_errorAction= new SE_actionCombin();
    public SE_actionCombin m_rightAction = new SE_actionCombin();

    /// <summary>
    /// The title starts aligned middle right by default.
    /// </summary>
    public SE_actionConnectText()
    {
        actionType = SE_Config.ActionType.connect_text;
        m_title.m_fontAl = (int)TextAnchor.MiddleRight;
    }
    
    /// <summary>
    /// Order: header, finish time, player, title, item list, error item list, error action, right
    /// action. readBytes takes them in the same order.
    /// </summary>
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        m_finishTime.writeBytes(br);
        m_player.writeBytes(br);
        m_title.writeBytes(br);
        
        br.addBytes(m_items.Count);
        for(var i=0; i<m_items.Count; ++i)
        {
            m_items[i].writeBytes(br);
        }

        br.addBytes(m_errorItems.Count);
        for(var i=0; i<m_errorItems.Count; ++i)
        {
            m_errorItems[i].writeBytes(br);
        }

        m_errorAction.writeBytes(br);
        m_rightAction.writeBytes(br);
    }

    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        // The finish time is only present in data saved at version 1009 or later. For older data
        // it keeps its constructor default.
        if(StoryData.s_currentVersion >= 1009)
        {
            m_finishTime.readBytes(br);
        }
        m_player.readBytes(br);
        m_title.readBytes(br);
        // The list is cleared before reading, so the count in the stream alone decides its
        // contents.
        m_items.Clear();
        var len = br.getInt();
        for(var i=0; i<len; ++i)
        {
            var item = new SE_selectionInfo();
            item.readBytes(br);
            m_items.Add(item);
        }

        m_errorItems.Clear();
        len = br.getInt();
        for(var i=0; i<len; ++i)
        {
            var item = new SE_selectionInfo();
            item.readBytes(br);
            m_errorItems.Add(item);
        }

        // The owned combined actions read their header and child list in place, without going
        // through create.
        m_errorAction.readBytes(br);
        m_rightAction.readBytes(br);
    }

    /// <summary>
    /// Renews the ids of this action, the title, every item, every error item, and both owned
    /// combined actions.
    /// </summary>
    public override void asNewAction()
    {
        base.asNewAction();

        m_title.asNewAction();
        for(var i=0; i<m_items.Count; ++i)
        {
            m_items[i].asNewAction();
        }

        for(var i=0; i<m_errorItems.Count; ++i)
        {
            m_errorItems[i].asNewAction();
        }

        m_errorAction.asNewAction();
        m_rightAction.asNewAction();
    }
}

//多选正确的一个或几个
public class SE_actionMutipleAnswer : SE_BaseAction
{
    public SE_FinishTime m_finishTime   = new SE_FinishTime();
    public SE_PlayerInfo m_player       = new SE_PlayerInfo();
    public SE_ImageTextInfo m_title     = new SE_ImageTextInfo();
    public List<SE_selectionInfo> m_items = new List<SE_selectionInfo>();
    public List<SE_selectionInfo> m_errorItems = new List<SE_selectionInfo>();

    public SE_actionCombin m_errorAction= new SE_actionCombin();
    public SE_actionCombin m_rightAction= new SE_actionCombin();

    /// <summary>
    /// The title starts aligned middle right by default.
    /// </summary>
    public SE_actionMutipleAnswer()
    {
        actionType = SE_Config.ActionType.mutiple_answer;
        m_title.m_fontAl = (int)TextAnchor.MiddleRight;
    }

    /// <summary>
    /// Same stream layout as the connect-text action: header, finish time, player, title, both item
    /// lists, then the error and right actions.
    /// </summary>
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        m_finishTime.writeBytes(br);
        m_player.writeBytes(br);
        m_title.writeBytes(br);

        br.addBytes(m_items.Count);
        for(var i=0; i<m_items.Count; ++i)
        {
            m_items[i].writeBytes(br);
        }

        br.addBytes(m_errorItems.Count);
        for(var i=0; i<m_errorItems.Count; ++i)
        {
            m_errorItems[i].writeBytes(br);
        }

        m_errorAction.writeBytes(br);
        m_rightAction.writeBytes(br);
    }

    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        // Same version check as the other question actions: the finish time exists only from
        // version 1009.
        if(StoryData.s_currentVersion >= 1009)
        {
            m_finishTime.readBytes(br);
        }
        m_player.readBytes(br);
        m_title.readBytes(br);
        m_items.Clear();
        var len = br.getInt();
        for(var i=0; i<len; ++i)
        {
            var item = new SE_selectionInfo();
            item.readBytes(br);
            m_items.Add(item);
        }

        m_errorItems.Clear();
        len = br.getInt();
        for(var i=0; i<len; ++i)
        {
            var item = new SE_selectionInfo();
            item.readBytes(br);
            m_errorItems.Add(item);
        }

        m_errorAction.readBytes(br);
        m_rightAction.readBytes(br);
    }

    /// <summary>
    /// Renews ids in the same places as the connect-text action, so copies of either type get
    /// distinct ids throughout.
    /// </summary>
    public override void asNewAction()
    {
        base.asNewAction();
        m_title.asNewAction();
        for(var i=0; i<m_items.Count; ++i)
        {
            m_items[i].asNewAction();
        }

        for(var i=0; i<m_errorItems.Count; ++i)
        {
            m_errorItems[i].asNewAction();
        }
        m_errorAction.asNewAction();
        m_rightAction.asNewAction();
    }
}

//单选
public class SE_actionSingleAnswer : SE_BaseAction
{
    public SE_FinishTime m_finishTime   = new SE_FinishTime();
    public SE_PlayerInfo m_player       = new SE_PlayerInfo();
    public List<SE_selectionInfo> m_items = new List<SE_selectionInfo>();
    public List<SE_selectionInfo> m_errorItems = new List<SE_selectionInfo>();

    /// <summary>
    /// This type has only an error outcome. Its data has no right action and no title.
    /// </summary>
    public SE_actionCombin m_errorAction= new SE_actionCombin();

    public SE_actionSingleAnswer()
    {
        actionType = SE_Config.ActionType.single_answer;
    }
    public override void asNewAction()
    {
        base.asNewAction();
        for(var i=0; i<m_items.Count; ++i)
        {
            m_items[i].asNewAction();
        }
        for(var i=0; i<m_errorItems.Count; ++i)
        {
            m_errorItems[i].asNewAction();
        }
        m_errorAction.asNewAction();
    }
    /// <summary>
    /// Unlike the multi-answer layout, there is no title between the player and the items, and only
    /// the error action comes at the end.
    /// </summary>
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        m_finishTime.writeBytes(br);
        m_player.writeBytes(br);
        br.addBytes(m_items.Count);
        for(var i=0; i<m_items.Count; ++i)
        {
            m_items[i].writeBytes(br);
        }

        br.addBytes(m_errorItems.Count);
        for(var i=0; i<m_errorItems.Count; ++i)
        {
            m_errorItems[i].writeBytes(br);
        }
        m_errorAction.writeBytes(br);
    }

    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        if(StoryData.s_currentVersion >= 1009)
        {
            m_finishTime.readBytes(br);
        }
        m_player.readBytes(br);
        m_items.Clear();
        var len = br.getInt();
        for(var i=0; i<len; ++i)
        {
            var item = new SE_selectionInfo();
            item.readBytes(br);
            m_items.Add(item);
        }

        m_errorItems.Clear();
        len = br.getInt();
        for(var i=0; i<len; ++i)
        {
            var item = new SE_selectionInfo();
            item.readBytes(br);
            m_errorItems.Add(item);
        }

        m_errorAction.readBytes(br);
    }
}

//单选
public class SE_actionSingleSelect : SE_BaseAction
{
    /// <summary>
    /// Holds only a list of items, with no finish time, player or outcome actions.
    /// </summary>
    public List<SE_selectionInfo> m_items = new List<SE_selectionInfo>();
    public SE_actionSingleSelect()
    {
        actionType = SE_Config.ActionType.single_select;
    }
    public override void asNewAction()
    {
        base.asNewAction();
        for(var i=0; i<m_items.Count; ++i)
        {
            m_items[i].asNewAction();
        }
    }
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(m_items.Count);
        for(var i=0; i<m_items.Count; ++i)
        {
            m_items[i].writeBytes(br);
        }
    }

    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        // Cleared first, so the stream's count decides the final number of items.
        m_items.Clear();
        var len = br.getInt();
        for(var i=0; i<len; ++i)
        {
            var item = new SE_selectionInfo();
            item.readBytes(br);
            m_items.Add(item);
        }
    }
}


//延时,需求某节点后等待一段时间再执行下一个节点
public class SE_actionDelay : SE_BaseAction
{
    /// <summary>
    /// Stored and saved as a double, unlike the float times used by other actions.
    /// </summary>
    public double delayTime;

    public SE_actionDelay()
    {
        actionType = SE_Config.ActionType.play_delay;
    }

    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(delayTime);
    }

    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        delayTime = br.getDouble();
    }
}

//播放音效，在指定的节点上执行
public class SE_actionVoicePlay : SE_BaseAction
{
    public bool        m_bg;
    public string      voice = String.Empty;
    public int         loop = -1;//<0为循环播放

    /// <summary>
    /// Voice playback starts with waitEnd set to true, while the base class leaves it false.
    /// </summary>
    public SE_actionVoicePlay()
    {
        waitEnd = true;
        actionType = SE_Config.ActionType.play_voice;
    }

    /// <summary>
    /// After the header come voice, loop, then m_bg. Reading them has no version check.
    /// </summary>
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(voice);
        br.addBytes(loop);
        br.addBytes(m_bg);
    }

    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        voice = br.getString();
        loop = br.getInt();
        m_bg = br.getBoolean();
    }
}

//停止音效播放
public class SE_actionVoiceStop : SE_BaseAction
{
    /// <summary>
    /// Carries only the base header; nothing else is written.
    /// </summary>
    public SE_actionVoiceStop()
    {
        actionType = SE_Config.ActionType.stop_voice;
    }
}
//显示文本，节点上执行
public class SE_actionShowText : SE_BaseAction
{
    public int  uuid;//对应的唯一id

    public bool m_onebyone;//是否一个字一个字的显示
    public float m_time;//显示需要的时间
    public int  font;//字体
    public int m_fontAl;//alignment
    
    /// <summary>
    /// Default box is 300 by 80 at the origin, with unit scale and no rotation.
    /// </summary>
    public FVector2 m_size  = new FVector2(300, 80);
    public FVector2 m_pos   = FVector2.zero;
    public FVector3 m_scale = FVector3.one;
    public FVector3 m_rotate = FVector3.zero;

    public int      m_fontSize = 30;
    public IColor   m_fontColor = IColor.white;
    public string   m_text = String.Empty;
    /// <summary>
    /// -1 means no language entry. A value is only read for data at or after StoryData.V_language.
    /// </summary>
    public int      m_lanID = -1;

    public List<storyBaseEffect> m_effects = new List<storyBaseEffect>();

    public SE_actionShowText()
    {
        waitEnd = true;
        actionType = SE_Config.ActionType.show_text;
    }
    /// <summary>
    /// Also takes a new object id for uuid, which is separate from the action id.
    /// </summary>
    public override void asNewAction()
    {
        base.asNewAction();
        uuid = StoryEditor.Instance.EditData.ObjectId();
    }
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(uuid);
        br.addBytes(m_size);
        br.addBytes(m_pos);
        br.addBytes(m_scale);
        br.addBytes(m_rotate);

        br.addBytes(m_fontSize);
        br.addBytes(m_fontColor);

        br.addBytes(m_text);
        br.addBytes(m_onebyone);
        // Time is saved as whole milliseconds. 1.5 becomes 1500, and anything below a millisecond
        // is cut off, so 0.0125 becomes 12.
        br.addBytes((int)(m_time * 1000));
        br.addBytes(font);
        br.addBytes(m_fontAl);

        br.addBytes(m_effects.Count);
        for(var i=0; i<m_effects.Count; ++i)
        {
            br.addBytes((int)(m_effects[i].m_type));
            m_effects[i].writeBytes(br);
        }
    }

    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        uuid = br.getInt();
        m_size = br.getVector2();
        m_pos = br.getVector2();
        m_scale = br.getVector3();
        m_rotate = br.getVector3();

        m_fontSize = br.getInt();
        m_fontColor = br.getColor();

        // Data older than StoryData.V_language holds the text itself in this place. Later data
        // holds a language id here instead.
        if(StoryData.s_currentVersion < StoryData.V_language)
        {
            m_text = br.getString();
        }
        else
        {
            m_lanID = br.getInt();
        }

        m_onebyone = br.getBoolean();
        // Undoes the millisecond encoding: 1500 is read back as 1.5.
        m_time = br.getInt() / 1000.0f;

        this.font = br.getInt();
        m_fontAl = br.getInt();

        // Each effect is preceded by its type so storyBaseEffect.create can build the right
        // subclass. Effects are appended to the existing list.
        var len = br.getInt();
        for(var i=0; i<len; ++i)
        {
            var type = (storyBaseEffect.EffectType)br.getInt();
            var eff = storyBaseEffect.create(type);
            eff.readBytes(br);
            m_effects.Add(eff);
        }
    }
}

//显示图像
public class SE_actionShowImage : SE_BaseAction
{
    public int   uuid;//对应的唯一id
    public bool m_9sprite;
    public bool m_onebyone;//是否一个字一个字的显示
    public float m_time;//显示需要的时间
    public int  m_font;//字体
    public int m_fontAl;//alignment

    public string m_path = String.Empty;
    public FVector2 m_pos = FVector2.zero;
    /// <summary>
    /// Default image is 100 by 100 at the origin.
    /// </summary>
    public FVector2 m_size = new FVector2(100,100);
    public FVector2 m_scale = FVector2.one;
    public FVector3 m_rotate = FVector3.zero;
    
    public string   m_text = String.Empty;
    public int      m_lanID = -1;
    public int      m_fontSize = 30;
    /// <summary>
    /// Text defaults to black here, while the plain text action defaults to white.
    /// </summary>
    public IColor   m_fontColor = IColor.black;

    public List<base_child_data> m_childObjects = new List<base_child_data>();
    public List<storyBaseEffect> m_effects = new List<storyBaseEffect>();

    public SE_actionShowImage()
    {
        waitEnd = false;
        actionType = SE_Config.ActionType.show_image;
    }
    /// <summary>
    /// Renews the action id, the object uuid, and the ids of every child object.
    /// </summary>
    public override void asNewAction()
    {
        base.asNewAction();
        uuid = StoryEditor.Instance.EditData.ObjectId();
        for(var i=0; i<m_childObjects.Count; ++i)
        {
            m_childObjects[i].asNewAction();
        }
    }
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(uuid);
        br.addBytes(m_path);
        br.addBytes(m_pos);
        br.addBytes(m_size);
        br.addBytes(m_scale);
        br.addBytes(m_rotate);
        br.addBytes(m_9sprite);
        br.addBytes(m_onebyone);
        // Time is written as a float here, unlike the millisecond int used by the text action.
        br.addBytes(m_time);
        br.addBytes(m_text);
        br.addBytes(m_fontSize);
        br.addBytes(m_fontColor);
        br.addBytes(m_font);
        br.addBytes(m_fontAl);

        br.addBytes(m_childObjects.Count);
        for(var i=0; i<m_childObjects.Count; ++i)
        {
            br.addBytes((int)m_childObjects[i].m_type);
            m_childObjects[i].writeBytes(br);
        }

        br.addBytes(m_effects.Count);
        for(var i=0; i<m_effects.Count; ++i)
        {
            br.addBytes((int)(m_effects[i].m_type));
            m_effects[i].writeBytes(br);
        }
    }

    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        uuid = br.getInt();
        m_path = br.getString();
        m_pos = br.getVector2();
        m_size = br.getVector2();
        m_scale = br.getVector2();
        m_rotate = br.getVector3();
        // The nine-slice flag exists only from version 1004. For older data it stays false.
        if(StoryData.s_currentVersion >= 1004)
        {
            m_9sprite = br.getBoolean();
        }
        m_onebyone = br.getBoolean();
        // From version 1005 the time is a float. Before that it was whole milliseconds, so 2000 is
        // read as 2.0.
        if(StoryData.s_currentVersion >= 1005)
        {
            m_time = br.getFloat();
        }
        else
        {
            m_time = br.getInt() / 1000.0f;
        }

        if(StoryData.s_currentVersion < StoryData.V_language)
        {
            m_text = br.getString();
        }
        else
        {
            m_lanID = br.getInt();
        }

        m_fontSize = br.getInt();
        m_fontColor = br.getColor();
        m_font = br.getInt();
        m_fontAl = br.getInt();

        m_childObjects.Clear();
        var len = br.getInt();
        for(var i=0; i<len; ++i)
        {
            // Each child is preceded by its type, which base_child_data.Create uses to pick the
            // subclass.
            var type = (base_child_data.E_Type)br.getInt();
            var base_data = base_child_data.Create(type);
            // Only a non-null result from Create has its data read and is added to the list.
            if(base_data != null)
            {
                base_data.readBytes(br);
                m_childObjects.Add(base_data);
            }
        }

        // The effects list is cleared here, unlike in the text action's reader.
        m_effects.Clear();
        len = br.getInt();
        for(var i=0; i<len; ++i)
        {
            var type = (storyBaseEffect.EffectType)br.getInt();
            var eff = storyBaseEffect.create(type);
            eff.readBytes(br);
            m_effects.Add(eff);
        }
    }
}

//标题
public class SE_actionTitle : SE_BaseAction
{
    public image_child_data m_bgImage = new image_child_data();
    public image_child_data m_inerImage = new image_child_data();
    public image_child_data m_headIcon = new image_child_data();
    public text_child_data m_title = new text_child_data();
    public text_child_data m_speeker = new text_child_data();

    /// <summary>
    /// Default layout: background and inner image both at (0, 831) with size 1080 by 350, head icon
    /// at (-414, 840), speaker at (-429, 703), title at (111, 812), both texts at font size 40.
    /// </summary>
    public SE_actionTitle()
    {
        actionType = SE_Config.ActionType.create_title;
        m_bgImage.pos   = new FVector2(0,   831);
        m_bgImage.size  = new FVector2(1080, 350);
        m_inerImage.pos  = new FVector2(0,   831);
        m_inerImage.size = new FVector2(1080, 350);

        m_headIcon.pos  = new FVector2(-414, 840);
        m_headIcon.size = new FVector2(200, 200);

        m_speeker.pos   = new FVector2(-429, 703);
        m_speeker.size  = new FVector2(100, 50);
        m_speeker.fontSize = 40;

        m_title.pos     = new FVector2(111, 812);
        m_title.size    = new FVector2(800, 200);
        m_title.fontSize = 40;
    }

    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        m_bgImage.readBytes(br);
        m_headIcon.readBytes(br);
        m_title.readBytes(br);
        m_speeker.readBytes(br);

        // The inner image comes last in the stream and is only read for data at version 1011 or
        // later. For older data it keeps its constructor layout.
        if (StoryData.s_currentVersion >= 1011)
        {
            m_inerImage.readBytes(br);
        }
    }
    /// <summary>
    /// Same order as readBytes: background, head icon, title, speaker, then inner image, even
    /// though the inner image is declared second.
    /// </summary>
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        m_bgImage.writeBytes(br);
        m_headIcon.writeBytes(br);
        m_title.writeBytes(br);
        m_speeker.writeBytes(br);
        m_inerImage.writeBytes(br);
    }
}

public class SE_actionChangeTitle : SE_BaseAction
{
    public String m_text = String.Empty;
    /// <summary>
    /// Stays -1 until a language id is read.
    /// </summary>
    public int    m_lanID = -1;
    public SE_actionChangeTitle()
    {
        m_text = String.Empty;
        actionType = SE_Config.ActionType.change_title;
    }

    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        // Before V_language the text is read; from then on a language id is read in its place.
        if(StoryData.s_currentVersion < StoryData.V_language)
        {
            m_text = br.getString();
        }
        else
        {
            m_lanID = br.getInt();
        }
    }
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(m_text);
    }
}

public class SE_actionHideTitle : SE_BaseAction
{
    /// <summary>
    /// Saves only the base header.
    /// </summary>
    public SE_actionHideTitle()
    {
        actionType = SE_Config.ActionType.hide_title;
    }
}

/// <summary>
/// Extends the show-text action, so its stream holds all show-text fields first, then a voice name
/// and a count-prefixed list of texts.
/// </summary>
public class SE_actionShowDDText : SE_actionShowText
{
    public string m_voice = String.Empty;
    public List<string> m_texts = new List<string>();
    public List<int> m_langIDs = new List<int>();

    public SE_actionShowDDText()
    {
        waitEnd = true;
        actionType = SE_Config.ActionType.show_ddText;
    }

    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(m_voice);
        br.addBytes(m_texts.Count);
        for(var i=0; i<m_texts.Count; ++i)
        {
            br.addBytes(m_texts[i]);
        }
    }
    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        m_voice = br.getString();
        // The count is read before the lists are cleared. That one count then decides how many
        // strings (before V_language) or language ids (from then on) are read.
        var len = br.getInt();
        m_texts.Clear();
        m_langIDs.Clear();
        if(StoryData.s_currentVersion < StoryData.V_language)
        {
            for(var i=0; i<len; ++i)
            {
                var txt = br.getString();
                m_texts.Add(txt);
            }
        }
        else
        {
            for(var i=0; i<len; ++i)
            {
                m_langIDs.Add(br.getInt());
            }
        }
    }
}

//隐藏表现层的对象
public class SE_actionRemoveObject : SE_BaseAction
{
    public SE_Config.RemoveType m_removeType;
    /// <summary>
    /// Ids of the target objects, saved as a count followed by each int.
    /// </summary>
    public List<int> m_targets = new List<int>();

    public SE_actionRemoveObject()
    {
        actionType = SE_Config.ActionType.object_del;
    }

    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes((int)m_removeType);
        br.addBytes(m_targets.Count);
        for(var i=0; i<m_targets.Count; ++i)
        {
            br.addBytes(m_targets[i]);
        }
    }
    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        // Stored as an int and cast back to SE_Config.RemoveType, with no range check.
        m_removeType = (SE_Config.RemoveType)br.getInt();
        m_targets.Clear();
        var len = br.getInt();
        for(var i=0; i<len; ++i)
        {
            m_targets.Add(br.getInt());
        }
    }
}

//物体的动画控制
public class SE_actionObjectAni : SE_BaseAction
{
    /// <summary>
    /// Id of the object these effects apply to.
    /// </summary>
    public int uuid;
    public List<storyBaseEffect> effects = new List<storyBaseEffect>();

    public SE_actionObjectAni()
    {
        actionType = SE_Config.ActionType.object_ani;
    }
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(uuid);
        br.addBytes(effects.Count);
        for(var i=0; i<effects.Count; ++i)
        {
            br.addBytes((int)(effects[i].m_type));
            effects[i].writeBytes(br);
        }
    }

    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        uuid = br.getInt();
        var len = br.getInt();
        // Effects are appended without clearing the list first.
        for(var i=0; i<len; ++i)
        {
            var type = (storyBaseEffect.EffectType)br.getInt();
            var eff = storyBaseEffect.create(type);
            eff.readBytes(br);
            effects.Add(eff);
        }
    }
}

//跳转节点，仅仅用于运行时
public class SE_actionJump : SE_BaseAction
{
    public int targetUUID;
    public SE_actionJump()
    {
        actionType = SE_Config.ActionType.jump_action;
    }
    /// <summary>
    /// Unlike most actions, the target id is written before the base header, so readBytes must read
    /// it first too. Inside a combined action, the target id therefore comes right after the outer
    /// type and debug flag.
    /// </summary>
    public override void writeBytes(BitRecover br)
    {
        br.addBytes(targetUUID);
        base.writeBytes(br);
    }

    public override void readBytes(BitRecover br)
    {
        targetUUID = br.getInt();
        base.readBytes(br);
    }
}

//跳转节点，仅仅用于运行时
public class SE_actionJumpStory : SE_BaseAction
{
    public int targetUUID;
    public bool finishReturn;//跳到新的故事，返回播放老的后续动作
    public SE_actionJumpStory()
    {
        actionType = SE_Config.ActionType.jump_story;
    }
    /// <summary>
    /// Both the target id and finishReturn are written ahead of the base header.
    /// </summary>
    public override void writeBytes(BitRecover br)
    {
        br.addBytes(targetUUID);
        br.addBytes(finishReturn);
        base.writeBytes(br);
    }

    public override void readBytes(BitRecover br)
    {
        targetUUID = br.getInt();
        // finishReturn is present only from version 1010. It sits between the target id and the
        // header.
        if (StoryData.s_currentVersion >= 1010)
        {
            finishReturn = br.getBoolean();
        }
        base.readBytes(br);       
    }
}

//屏幕震动,仅播放时使用
public class SE_actionShakeScreen : SE_BaseAction
{
    public float m_shakeTime;
    public int   m_shakeX;
    public int   m_shakeY;
    public SE_actionShakeScreen()
    {
        actionType = SE_Config.ActionType.shake_screen;
    }

    /// <summary>
    /// Reads the time as a float, then x and y as ints, matching writeBytes.
    /// </summary>
    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        m_shakeTime = br.getFloat();
        m_shakeX = br.getInt();
        m_shakeY = br.getInt();
    }
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(m_shakeTime);
        br.addBytes(m_shakeX);
        br.addBytes(m_shakeY);
    }
}

//屏幕淡入淡出,仅播放时使用
public class SE_actionFadeInOut : SE_BaseAction
{
    public SE_Config.EFadeType m_fadeType;
    /// <summary>
    /// Defaults to 1. It is saved before the fade type.
    /// </summary>
    public float m_fadeTime = 1;

    public SE_actionFadeInOut()
    {
        actionType = SE_Config.ActionType.fade_inout;
    }

    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        m_fadeTime = br.getFloat();
        m_fadeType = (SE_Config.EFadeType)br.getInt();
    }
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(m_fadeTime);
        br.addBytes((int)m_fadeType);
    }
}

//加载指定的prefab
public class SE_actionLoadPrefab : SE_BaseAction
{
    public string m_pfbName = String.Empty;
    public string m_params = String.Empty;
    public SE_actionLoadPrefab()
    {
        actionType = SE_Config.ActionType.load_prefab;
        m_pfbName = String.Empty;
        m_params = String.Empty;
    }

    /// <summary>
    /// After the header come the prefab name, then the parameter string.
    /// </summary>
    public override void writeBytes(BitRecover br)
    {
        base.writeBytes(br);
        br.addBytes(m_pfbName);
        br.addBytes(m_params);
    }
    public override void readBytes(BitRecover br)
    {
        base.readBytes(br);
        m_pfbName = br.getString();
        m_params = br.getString();
    }
}
