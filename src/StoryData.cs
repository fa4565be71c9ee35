/*
 * Holds a story as a description, two id counters and a top-level list of actions, and converts it
 * to and from a binary stream through BitRecover, with a JSON dump alongside. loadStory creates a
 * new StoryData and runs readBytes between StartRead and EndRead. Save runs writeBytes and stores
 * the bytes under Resources/Game/data. The header that readBytes reads fills static state: the
 * debug flag, its expected marker value and the data version. Nested readers in other classes
 * consult that state while the same read is in progress, so two reads must not interleave.
 * GetAllItems flattens nested combined actions into their show actions.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class StoryData
{
    public enum ReadType
    {
        _storyData,
        _actionSC,
        _effectSC,
    }

    /// <summary>
    /// Chooses which of the three version fields s_currentVersion reads and writes; StartRead sets
    /// it.
    /// </summary>
    private static ReadType s_readType = ReadType._storyData;

    private static int _dataVersion = 0;   //!!!!!!!!!!!!!数据版本
    private static int _actionSCVersion = 0;   //!!!!!!!!!!!!数据版本
    private static int _effectSCVersion = 0;   //!!!!!!!!!!!!数据版本
    /// <summary>
    /// Routes to one version field according to s_readType, so the same property gives a different
    /// value after StartRead switches the type; nested readers compare it against thresholds such
    /// as 1004 or V_language.
    /// </summary>
    public static int s_currentVersion
    {
        get
        {
            if (s_readType == ReadType._effectSC)
            {
                return _effectSCVersion;
            }
            if(s_readType == ReadType._actionSC)
            {
                return _actionSCVersion;
            }
            return _dataVersion;
        }

        set
        {
            if (s_readType == ReadType._effectSC)
            {
                _effectSCVersion = value;
            }
            else if (s_readType == ReadType._actionSC)
            {
                _actionSCVersion = value;
            } else
            {
                _dataVersion = value;
            }
        }
    }

    /// <summary>
    /// Written as the first header field by writeBytes; because it is true, every written file also
    /// carries a DEBUG_DATA marker before each action.
    /// </summary>
    public const bool DEBUG = true; // 关闭后去掉效验
    public const int DEBUG_DATA = int.MaxValue;
    /// <summary>
    /// Stamped into every file by writeBytes; since it is below V_language, readers of such files
    /// take the literal-string branches rather than the language-id branches.
    /// </summary>
    public const int VERSION = 1011;    //!!!!!!!!!!!!!数据版本
    public const int V_language = 1012;    //!!!!!!!!!!!!数据版本

    public string m_desc;
    /// <summary>
    /// Next ids handed out by ActionId and ObjectId; both are saved and restored, so ids keep
    /// rising across load and save.
    /// </summary>
    public int m_actionUUID = 1;
    public int m_objectUUID = 1001;

    public List<SE_BaseAction> ActionList = new List<SE_BaseAction>();

    /// <summary>
    /// Set from a file header by readBytes and consulted by CheckDebugFlag for the rest of the same
    /// read.
    /// </summary>
    public static bool s_currentDebug;
    public static int s_currentDebugData;

    /// <summary>
    /// Returns null when the asset is null; otherwise parses its bytes into a new StoryData.
    /// </summary>
    public static StoryData loadStory(TextAsset ta)
    {
        if (ta != null)
        {
            BitRecover br = new BitRecover();
            br.StartRead(ta.bytes);
            StoryData ret = new StoryData();
            ret.readBytes(br);
            br.EndRead();
            return ret;
        }
        return null;
    }

    public static StoryData loadStory(string name)
    {
        // The path matches the folder under Resources that Save writes to, so a story saved with
        // an id can be loaded by the same name.
        TextAsset ta = ResourceManager.Instance.LoadResource<TextAsset>("Game/data/" + name);
        if (ta != null)
        {
            BitRecover br = new BitRecover();
            br.StartRead(ta.bytes);
            StoryData ret = new StoryData();
            ret.readBytes(br);
            br.EndRead();
            return ret;
        }
        return null;
    }

    public static void StartRead(ReadType t)
    {
        s_readType = t;
    }

    public void Save(string id)
    {
        string path = Path.Combine(Application.dataPath, "Resources/Game/data/" + id + ".bytes");
        if (UGFileUtil.exit(path))
        {
            UGFileUtil.deleteFile(path);
        }
        BitRecover br = new BitRecover();
        writeBytes(br);
        byte[] data = br.EndBytes();
        UGFileUtil.writeBytes(path, data);
    }

    public void SaveJson(string id)
    {
        string path = Path.Combine(Application.dataPath, "jsondata/" + id + ".json");
        if (UGFileUtil.exit(path))
        {
            UGFileUtil.deleteFile(path);
        }

        string json = JsonConvert.SerializeObject(this, Formatting.Indented);
        UGFileUtil.writeData(path, json);
    }

    /// <summary>
    /// Writes the marker that CheckDebugFlag expects; each write site must be matched by a check at
    /// the same point on the reading side.
    /// </summary>
    public static void WriteDebugFlag(BitRecover br)
    {
        br.addBytes(DEBUG_DATA);
    }

    /// <summary>
    /// Consumes an int only when the file header enabled debugging, so a file written without the
    /// flag still parses. A mismatch logs the flag text and returns false, meaning the reader has
    /// drifted from the writer's layout.
    /// </summary>
    public static bool CheckDebugFlag(BitRecover br, string flag = "")
    {
        if (s_currentDebug)
        {
            int d = br.getInt();
            if (d != s_currentDebugData)
            {
                Debug.LogError("CheckDebugFlag error:" + flag);
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Post-increment: with m_actionUUID at 1 this returns 1 and leaves 2 for the next call.
    /// </summary>
    public int ActionId()
    {
        return m_actionUUID++;
    }

    public int ObjectId()
    {
        return m_objectUUID++;
    }

    /// <summary>
    /// The field order here is the file format, and readBytes must read the same fields in the same
    /// order. Each action is preceded by a debug marker and its type as an int, so the reader can
    /// build the right subclass before reading the action's own fields.
    /// </summary>
    public void writeBytes(BitRecover br)
    {
        br.addBytes(DEBUG);
        br.addBytes(DEBUG_DATA);
        br.addBytes(VERSION);
        br.addBytes(m_desc);
        br.addBytes(m_actionUUID);
        br.addBytes(m_objectUUID);
        br.addBytes(ActionList.Count);
        for (int i = 0; i < ActionList.Count; i++)
        {
            // 调试用,规定数据解析格式
            WriteDebugFlag(br);

            br.addBytes((int)ActionList[i].actionType);
            ActionList[i].writeBytes(br);
        }
    }

    public void readBytes(BitRecover br)
    {
        s_currentDebug = br.getBoolean();
        s_currentDebugData = br.getInt();
        s_currentVersion = br.getInt();
        StartRead(ReadType._storyData);
        m_desc = br.getString();
        m_actionUUID = br.getInt();
        m_objectUUID = br.getInt();
        // Replaces the list rather than appending to it, so reading into an existing object drops
        // its old actions.
        ActionList = new List<SE_BaseAction>();
        int count = br.getInt();
        for (int i = 0; i < count; i++)
        {
            // 调试用,具体数据解析时校耑--------------------------------
            CheckDebugFlag(br, "StoryData");

            int actionType = br.getInt();
            // An unknown type gives null. Its bytes cannot be read, so the reading stops there and
            // only the actions before it are kept.
            SE_BaseAction action = SE_BaseAction.create((SE_Config.ActionType)actionType);
            if (action != null)
            {
                action.readBytes(br);
            }
            else
            {
                break;
            }
            ActionList.Add(action);
        }
    }

    //获取第一层级的action
    public void GetMainItems(List<SE_BaseAction> ret)
    {
        for (int i = 0; i < ActionList.Count; i++)
        {
            ret.Add(ActionList[i]);
        }
    }

    //获取所有action
    public void GetAllItems(List<SE_BaseAction> ret)
    {
        for (int i = 0; i < ActionList.Count; i++)
        {
            _getAllItems(ActionList[i], ret);
        }
    }

    /// <summary>
    /// Only show_text, show_image and show_ddText actions are collected. A combined action adds
    /// nothing itself but is searched recursively, and every other type is left out. Example: a
    /// combin holding a show_text and another combin with a show_image yields both, in that order.
    /// </summary>
    void _getAllItems(SE_BaseAction action, List<SE_BaseAction> ret)
    {
        if (action.actionType == SE_Config.ActionType.show_text
            || action.actionType == SE_Config.ActionType.show_image
            || action.actionType == SE_Config.ActionType.show_ddText)
        {
            ret.Add(action);
        }
        else if (action.actionType == SE_Config.ActionType.combin_actions)
        {
            SE_actionCombin a = action as SE_actionCombin;
            for (int i = 0; i < a.pActions.Count; i++)
            {
                _getAllItems(a.pActions[i], ret);
            }
        }
    }
}
