/*
 * Loads localized text for a Unity game and switches languages at runtime. UI strings come from
 * two CSV text assets and are read into one dictionary per language; the session table's keys
 * carry a prefix so both tables can share those dictionaries. Numbered strings come from a binary
 * pack per language, decoded by CxlangBit, which reads and writes big-endian integers and
 * length-prefixed UTF-8 strings at a moving cursor. CxLanguage is a lazy singleton: LoadUILangs
 * must run before GetUIText, and setting LangType swaps the active UI dictionary, reloads the pack
 * and broadcasts change events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;

namespace CxLanguage
{
    public class CxConfig
    {
        /// <summary>
        /// ELangs.max counts the values before it, so this is 3; it sizes m_uiDates and sets how
        /// many language columns are read from each CSV row.
        /// </summary>
        public static int LangCount { get { return (int)ELangs.max; } }  //语言的数量

        /// <summary>
        /// Each value's number indexes LangNames, m_uiDates and the CSV language columns, and its
        /// name is the pack asset name, so new languages go before max and in column order.
        /// </summary>
        public enum ELangs
        {
            zh,
            zh_tw,
            en,  
            max,

        }

        public static string[] LangNames = new string[] { "简体中文", "繁体中文", "English" };


        public static string pro_session = "session_";//session的文本前缀

        public static int autioIndexStart = 10000;//自动生成的文本号码开始序号
        /// <summary>
        /// LoadLangs appends the enum name to this, e.g. "langs/zh_tw".
        /// </summary>
        public static string pathInResource = "langs/";         //放在Resource里的路径，
        public static string langDirPath = System.IO.Path.Combine(Application.dataPath, "CxLanguage/Resources/langs/");   //生成的语言包路径
        public static string langcsvPath = System.IO.Path.Combine(Application.dataPath, "CxLanguage/lang.csv");      //原始的语言文件csv 
        public static string langXlsPath = System.IO.Path.Combine(Application.dataPath, "CxLanguage/lang.xls");      //原始的语言文件xls 

    }
    public class CxlangBit
    {
        private int startIndex = 0;
        private byte[] s_bytes;
        /// <summary>
        /// Write side, kept apart from the read cursor: the chunks appended by addBytes, with
        /// allLen as their running total so EndBytes can allocate once.
        /// </summary>
        List<byte[]> allBytes = new List<byte[]>();
        int allLen = 0;

        public CxlangBit()
        {

        }

        public void StartRead(byte[] data)
        {
            startIndex = 0;
            s_bytes = data;
        }
        public void EndRead()
        {
            s_bytes = null;
        }
        public short getInt16()
        {
            // Integers are stored big-endian and converted to host order here, matching the
            // addBytes overloads.
            short rtn = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(s_bytes, startIndex));
            startIndex += 2;
            return rtn;
        }
        public Int32 getInt32()
        {
            Int32 rtn = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(s_bytes, startIndex));
            startIndex += 4;
            return rtn;
        }
        public Vector2 getVector2()
        {
            // Components are stored as ints scaled by 100, as addBytes(Vector2) writes them, so
            // 150 reads back as 1.5.
            int x = getInt();
            int y = getInt();
            return new Vector2(x / 100f, y / 100f);
        }
        public Vector3 getVector3()
        {
            int x = getInt();
            int y = getInt();
            int z = getInt();
            return new Vector3(x / 100f, y / 100f, z / 100f);
        }
        public Color getColor()
        {
            int r = getInt();
            int g = getInt();
            int b = getInt();
            int a = getInt();
            return new Color(r / 100f, g / 100f, b / 100f, a / 100f);
        }
        public int getInt()
        {
            return getInt32();
        }
        public long getLong()
        {
            long rtn = IPAddress.NetworkToHostOrder(BitConverter.ToInt64(s_bytes, startIndex));
            startIndex += 8;
            return rtn;
        }
        public Double getDouble()
        {
            // Doubles and booleans are not reordered on either side, so they use the platform's
            // native byte order, unlike the integers.
            Double rtn = BitConverter.ToDouble(s_bytes, startIndex);
            startIndex += 8;
            return rtn;
        }

        public Boolean getBoolean()
        {
            Boolean rtn = BitConverter.ToBoolean(s_bytes, startIndex);
            startIndex += 1;
            return rtn;
        }

        public byte getByte()
        {
            byte rtn = this.s_bytes[startIndex];
            startIndex += 1;
            return rtn;
        }
        public string getString()
        {
            // The layout is a big-endian int16 byte count followed by that many UTF-8 bytes; a
            // count of 0 gives an empty string.
            short leng = getInt16();
            byte[] strb = new byte[leng];
            Array.Copy(this.s_bytes, startIndex, strb, 0, leng);
            startIndex += leng;

            return Encoding.UTF8.GetString(strb);
        }

        public void addBytes(short v)
        {
            byte[] bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(v));
            _addBytes(bytes);
        }
        public void addBytes(int v)
        {
            byte[] bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(v));
            _addBytes(bytes);
        }
        public void addBytes(long v)
        {
            byte[] bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(v));
            _addBytes(bytes);
        }

        public void addBytes(double v)
        {
            byte[] bytes = BitConverter.GetBytes(v);
            _addBytes(bytes);
        }

        public void addBytes(bool v)
        {
            byte[] bytes = BitConverter.GetBytes(v);
            _addBytes(bytes);
        }

        public void addBytes(byte v)
        {
            byte[] bytes = new byte[1];
            bytes[0] = v;
            _addBytes(bytes);
        }

        public void addBytes(Vector2 v)
        {
            // The cast truncates toward zero and keeps two decimals: 1.237 becomes 123 and reads
            // back as 1.23.
            addBytes((int)(v.x * 100));
            addBytes((int)(v.y * 100));
        }
        public void addBytes(Vector3 v)
        {
            addBytes((int)(v.x * 100));
            addBytes((int)(v.y * 100));
            addBytes((int)(v.z * 100));
        }
        public void addBytes(Color c)
        {
            addBytes((int)(c.r * 100));
            addBytes((int)(c.g * 100));
            addBytes((int)(c.b * 100));
            addBytes((int)(c.a * 100));
        }
        public void addBytes(string v)
        {
            byte[] strb = Encoding.UTF8.GetBytes(v);
            // The byte count is cast to short, so a string must stay within 32767 UTF-8 bytes for
            // getString to read it back.
            byte[] leng = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)strb.Length));
            byte[] all = new byte[strb.Length + leng.Length];
            leng.CopyTo(all, 0);
            strb.CopyTo(all, leng.Length);

            _addBytes(all);
        }

        /// <summary>
        /// EndBytes does not clear the chunks, so each new batch must start here or its result will
        /// still contain the previous batch.
        /// </summary>
        public void StartBytes()
        {
            allBytes.Clear();
            allLen = 0;
        }

        void _addBytes(byte[] bytes)
        {
            allBytes.Add(bytes);
            allLen += bytes.Length;
        }

        public byte[] EndBytes()
        {
            // Joins the chunks in the order they were added: addBytes(1) then addBytes("ab") gives
            // 4 + 2 + 2 = 8 bytes.
            byte[] all = new byte[allLen];
            int count = allBytes.Count;
            int last = 0;
            for (int i = 0; i < count; ++i)
            {
                byte[] tb = allBytes[i];
                tb.CopyTo(all, last);
                last += tb.Length;
            }
            return all;
        }
    }
    public class CxLanguage
    {
        static CxLanguage _instance = null;
        /// <summary>
        /// Points to the m_uiDates entry for the current language and stays null until LoadUILangs
        /// runs, so GetUIText throws before that.
        /// </summary>
        private Dictionary<string, string> m_uiLangs;
        private CxConfig.ELangs m_ltype;
        private List<Dictionary<string, string>> m_uiDates = new List<Dictionary<string, string>>();

        /// <summary>
        /// Numbered texts from the current pack, replaced only when LoadLangs finds an asset.
        /// </summary>
        private Dictionary<int, string> m_dates = new Dictionary<int, string>();

        public CxLanguage()
        {

            // m_ltype still holds its default zh here, so construction loads the zh pack but no UI
            // texts.
            LoadLangs(m_ltype);
        }
        public static CxLanguage Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CxLanguage();
                }
                return _instance;
            }
        }
        #region ui langs
        public void LoadUILangs()
        {
            // Every per-language dictionary is rebuilt, so a second call replaces the keys instead
            // of adding duplicates.
            m_uiDates.Clear();
            for (int j = 0; j < CxConfig.LangCount; j++)
            {
                m_uiDates.Add(new Dictionary<string, string>());
            }

            _loadUILanguage("Game/table/language_ui", "");
            _loadUILanguage("Game/table/language_session", CxConfig.pro_session);


            m_uiLangs = m_uiDates[(int)m_ltype];

            EventDispatcher.Broadcast(EventName.EV_UILangChanged);

        }
        //加载指定文本
        public string GetUIText(string key)
        {
            string text = string.Empty;
            // TryGetValue sets text to null on a miss, so an unknown key returns null, not
            // string.Empty.
            m_uiLangs.TryGetValue(key, out text);
            return text;
        }

        // session文本
        public string GetSessionText(string key)
        {
            // The key "intro" looks up "session_intro", which is the form the session table was
            // stored under.
            return this.GetUIText(CxConfig.pro_session + key);
        }

        bool _loadUILanguage(string path, string keypro)
        {
            TextAsset uiTextFile = Resources.Load<TextAsset>(path);
            if (uiTextFile == null)
            {
                Debug.Log("load language_ui failed:" + path);
                return false;
            }
            using (StringReader sr = new StringReader(uiTextFile.text))
            {
                //按行读取，先读取csv的第一行，没用直接跳过
                string line = sr.ReadLine();
                //csv中的逗号表示一个单元格的结束，读取下一个单元格，不能直接用line.split(',')去分割，因为单元格内容中也可能含有逗号
                //按行读取内容
                while ((line = sr.ReadLine()) != null)
                {
                    string[] fields = Util.SplitCsvLine(line);//sLine.split(',')———不能分割单元格中的特殊符号
                    //  一行的第一个单元格为注释，也跳过
                    if (fields[0].Contains("#"))
                    {


                        continue;
                    }


                    // The cells are the key and then one text per language in ELangs order; a row
                    // with fewer than 1 + LangCount cells throws here.
                    int index = 0;
                    string key = keypro + fields[index++];
                    string log = "导入语言:" + key;
                    for (int j = 0; j < CxConfig.LangCount; j++)
                    {
                        // SplitCsvLine keeps a quoted cell's doubled quotes, and this line
                        // unescapes them, so "say ""hi""" yields say "hi".
                        string lang = fields[index++].Replace("\"\"", "\"");

                        log += ";" + (CxConfig.ELangs)j + "=" + lang;

                        // Add throws on a repeated key, so each key may occur only once across
                        // both tables after prefixing.
                        m_uiDates[j].Add(key, lang);
                    }
                    Debug.Log(log);
                }
            }

            return true;
        }

        #endregion

        public string LangName
        {
            get
            {
                return CxConfig.LangNames[(int)LangType];
            }
        }

        public void UseNextLanguage()
        {
            // Wraps around: from en (2) the index becomes 3, which equals LangCount, so it returns
            // to zh (0).
            int l = (int)LangType;
            l++;
            if (l >= CxConfig.LangCount)
                l = 0;
            LangType = (CxConfig.ELangs)l;
        }

        public CxConfig.ELangs LangType
        {
            set
            {
                if (value != m_ltype)
                {

                    // Before LoadUILangs has run, only the pack is switched.
                    if (m_uiDates != null && m_uiDates.Count > 0)
                    {
                        m_uiLangs = m_uiDates[(int)value];
                        EventDispatcher.Broadcast(EventName.EV_UILangChanged);
                    }

                    // m_ltype, and with it LangName, changes only when the pack for value exists;
                    // EV_LangChanged is broadcast either way.
                    if (LoadLangs(value))
                    {
                        m_ltype = value;

                    }
                    EventDispatcher.Broadcast(EventName.EV_LangChanged);
                }
            }
            get
            {

                return m_ltype;
            }
        }

        
        public bool LoadLangs(CxConfig.ELangs l)
        {
            TextAsset tfile = Resources.Load<TextAsset>(CxConfig.pathInResource + l.ToString());
            if (tfile != null)
            {
                // Clearing happens only after the asset is found, so a missing pack keeps the
                // previous texts.
                m_dates.Clear();
                CxlangBit cxpack = new CxlangBit();
                cxpack.StartRead(tfile.bytes);
                //最后下标没用
                int perJcount = cxpack.getInt();
                int allCount = cxpack.getInt();
                string log = "LoadLangs:" + l+";puc count="+ allCount;

                // Public and private entries share one dictionary, so a key repeated in either
                // group makes Add throw. Arguments are evaluated left to right, so each key is
                // read before its string, matching the written order.
                for (int i = 0; i < allCount; ++i)
                {
                    m_dates.Add(cxpack.getInt(), cxpack.getString());

                }
                allCount = cxpack.getInt();
                log += ";pri count=" + allCount;
                for (int i = 0; i < allCount; ++i)
                {
                    m_dates.Add(cxpack.getInt(), cxpack.getString());
                    
                }

                Debug.Log(log);
                return true;
            }
            return false;

        }

        public string GetText(int k)
        {
            string text;
            bool found = m_dates.TryGetValue(k, out text);
            return found ? text : string.Empty;
        }
    }
}
