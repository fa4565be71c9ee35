/*
 * Loads the session and story tables from CSV text resources into static lists and id-keyed
 * dictionaries. InitData clears everything, reads sessions first and then attaches each story to
 * its session by sessionId, so sessions must be loaded before stories. In both files the first
 * line is skipped as a header, and rows whose first field contains '#' are skipped. When
 * GameConfig.s_limited is set, sessions and stories with a session id above s_limitSession are
 * left out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class TableData
{
    //篇章
    public const string SESSION = "Game/table/session";
    //章节脚本数据
    public const string STORYDATA = "Game/table/data";

    public class SessionNode
    {
        public int id;
        public string name;
        public string desc;
        public List<StoryNode> storyList = new List<StoryNode>();
    }

    public class StoryNode
    {
        public int id;                  //story ID
        public int sessionId;           //所属session ID
        public string desc;             //介绍 （暂时没用）
        public StoryData data;          //已载入story数据
    }

    /// <summary>
    /// The lists keep file order, and StartPanel looks sessions up by their position in
    /// s_sessionList.
    /// </summary>
    public static List<SessionNode> s_sessionList = new List<SessionNode>();
    public static List<StoryNode> s_storyList = new List<StoryNode>();
    public static Dictionary<int, SessionNode> s_sessionDict = new Dictionary<int, SessionNode>();
    public static Dictionary<int, StoryNode> s_storyDict = new Dictionary<int, StoryNode>();

    public static SessionNode GetSessionByIndex(int index)
    {
        // An index that is negative or past the end yields null rather than throwing.
        if (index >= 0 && index < s_sessionList.Count)
        {
            return s_sessionList[index];
        }
        return null;
    }

    public static void InitData()
    {
        s_sessionList.Clear();
        s_storyList.Clear();
        s_sessionDict.Clear();
        s_storyDict.Clear();

        TextAsset txt = ResourceManager.Instance.LoadResource<TextAsset>(SESSION);
        if (txt == null)
        {
            Debug.LogError(SESSION + " is not found.");
        }
        else
        {
            using (StringReader reader = new StringReader(txt.text))
            {
                // This first read discards the header row.
                string line = reader.ReadLine();
                while ((line = reader.ReadLine()) != null)
                {
                    SessionNode node = null;
                    string[] strs = Util.SplitCsvLine(line);
                    // A '#' anywhere in the first field skips the row, not only a leading one.
                    if (!strs[0].Contains("#"))
                    {
                        node = new SessionNode();
                        int index = 0;
                        // A non-numeric id makes Convert.ToInt32 throw, a row with fewer than
                        // three fields throws on indexing, and a repeated id makes Dictionary.Add
                        // throw; any of these stops the load.
                        node.id = System.Convert.ToInt32(strs[index++]);
                        node.name = strs[index++];
                        node.desc = strs[index++];
                        if (!GameConfig.s_limited || node.id <= GameConfig.s_limitSession)              //测试版本 session限制
                        {
                            s_sessionDict.Add(node.id, node);
                            s_sessionList.Add(node);
                        }
                    }
                }
            }
        }

        txt = ResourceManager.Instance.LoadResource<TextAsset>(STORYDATA);
        if (txt == null)
        {
            Debug.LogError(STORYDATA + " is not found.");
        }
        else
        {
            using (StringReader reader = new StringReader(txt.text))
            {
                SessionNode ses = null;
                string line = reader.ReadLine();
                while ((line = reader.ReadLine()) != null)
                {
                    StoryNode node = null;
                    string[] strs = Util.SplitCsvLine(line);
                    if (!strs[0].Contains("#"))
                    {
                        node = new StoryNode();
                        int index = 0;
                        node.id = System.Convert.ToInt32(strs[index++]);
                        node.sessionId = System.Convert.ToInt32(strs[index++]);
                        node.desc = strs[index++];
                        if (!GameConfig.s_limited || node.sessionId<=GameConfig.s_limitSession)             //测试版本 session限制
                        {
                            // ses holds the last session looked up, so only a change of sessionId
                            // triggers a dictionary lookup; for example, rows with sessionId 1, 1,
                            // 2 cause two lookups.
                            if(ses==null || ses.id!=node.sessionId)
                            {
                                ses = null; 
                                s_sessionDict.TryGetValue(node.sessionId,out ses);
                            }
                            // A story whose session is missing or was left out is dropped and
                            // enters neither story collection.
                            if (ses!=null)
                            {
                                ses.storyList.Add(node);
                                s_storyDict.Add(node.id, node);
                                s_storyList.Add(node);
                            }
                        }
                    }
                }
                // Logs each session's story count once loading has finished.
                foreach (SessionNode sn in s_sessionList)
                {
                    Debug.Log("session " + sn.id + ";story count=" + sn.storyList.Count);
                }
            }
        }
    }
}
