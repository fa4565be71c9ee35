/*
 * Edits the localized text tables in the Unity editor. Each language has a public and a private
 * table that map integer ids to strings, and one shared counter hands out new ids. LoadLangs fills
 * the tables from per-language byte assets; PublicCheckAdd and PrivateChange add or edit entries
 * and set a dirty flag. Save or CheckSave then writes one .bytes file per language in the layout
 * LoadLangs reads. ImportFromCSV and ExportToCSV move all tables to and from one CSV file, with a
 * row per id and a column per language.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using System.Xml.Serialization;
using UnityEngine.Profiling;
using System.Linq;
using System.Security.Cryptography;
namespace CxLanguage
{
    public class CxLanguage_Editor
    {
        /// <summary>
        /// Creates one empty public and one empty private dictionary per language, so both lists
        /// hold CxConfig.LangCount entries and list slot i belongs to the language whose enum value
        /// is i.
        /// </summary>
        public CxLanguage_Editor()
        {
            m_pubDates = new List<Dictionary<int, string>>();
   
            m_priDates = new List<Dictionary<int, string>>();

            for (int i = 0; i < CxConfig.LangCount; ++i)
            {
                m_pubDates.Add(new Dictionary<int, string>());
                m_priDates.Add(new Dictionary<int, string>());
            }
        }

        static CxLanguage_Editor _instance = null;

        /// <summary>
        /// Built lazily: the first read creates the editor and loads every language file, and later
        /// reads return that same object.
        /// </summary>
        public static CxLanguage_Editor Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new CxLanguage_Editor();
                    _instance.LoadLangs();
                }
                return _instance;
            }
        }

  

        #region 切换语言

        CxConfig.ELangs m_ltype = CxConfig.ELangs.zh;

        public CxConfig.ELangs LangType
        {
            get
            {
                return m_ltype;
            }
            set
            {
                // All files are reloaded and the event is broadcast only on a real change. Setting
                // the same language does nothing. Unsaved edits are saved first, so the reload keeps
                // them.
                if (value != m_ltype)
                {
                    m_ltype = value;
                    CheckSave();
                    LoadLangs();
                    EventDispatcher.Broadcast(EventName.EV_EditorLangChanged);
                }
            }
        }

        public string LangName
        {
            get
            {
                return CxConfig.LangNames[(int)LangType];
            }
        }

        public void UseNextLanguage()
        {
            //取下一个种类的文本库
            int index = (int)m_ltype;
            index++;
            // Wraps around: stepping past the last language goes back to zh.
            if (index >= (int)CxConfig.ELangs.max)
                index = (int)CxConfig.ELangs.zh; 
            // Assigning through LangType rather than m_ltype makes the switch save pending edits,
            // reload the files and broadcast the event.
            LangType = (CxConfig.ELangs)index;
        }
        

        #endregion

        /// <summary>
        /// Dirty flag set by both add/edit methods and cleared by Save; CheckSave uses it to skip
        /// writing when nothing changed.
        /// </summary>
        bool _changed = false;

        /// <summary>
        /// Last id handed out. New entries take ++m_index, so an id is unique across both tables
        /// and all languages as long as this stays at or above every loaded or imported id.
        /// </summary>
        int m_index = CxConfig.autioIndexStart;

        /// <summary>
        /// Public entries, one dictionary per language. Every add writes the id into each language,
        /// with empty text where none was given, so all languages share one id set.
        /// </summary>
        public List<Dictionary<int, string>> m_pubDates;

        /// <summary>
        /// Private entries, with the same layout and shared id set as m_pubDates, but added without
        /// the text dedupe that PublicCheckAdd does.
        /// </summary>
        public List<Dictionary<int, string>> m_priDates;

        /// <summary>
        /// 从resource读入bytes文件
        /// </summary>
        public void LoadLangs()
        {
            // Reset so the counter is taken from the language files being loaded rather than kept
            // from before.
            m_index = CxConfig.autioIndexStart;
            for (int i = 0; i < CxConfig.LangCount; ++i)
            {
                Dictionary<int, string> pDate = m_pubDates[i];
                Dictionary<int, string> priDate = m_priDates[i];
                pDate.Clear();
                priDate.Clear();

                CxConfig.ELangs l = (CxConfig.ELangs)i;

                // A language with no asset keeps empty tables instead of failing.
                TextAsset ta = Resources.Load<TextAsset>(CxConfig.pathInResource + l.ToString());
                if (ta != null)
                {
                    CxlangBit bit = new CxlangBit();
                    bit.StartRead(ta.bytes);
                    // Layout, matching Save: the id counter, the public count, that many id and
                    // text pairs, then the private count and its pairs.
                    int autoIndex = bit.getInt();
                    int pcount = bit.getInt();

                    // Only the first file whose stored counter differs from the start value sets
                    // m_index; the counters in later files are read and ignored.
                    if (m_index == CxConfig.autioIndexStart)
                    {
                        m_index = autoIndex;
                    }

                    for (int k = 0; k < pcount; ++k)
                    {
                        // Dictionary.Add throws if a file repeats an id.
                        pDate.Add(bit.getInt(), bit.getString());
                    }
                    pcount = bit.getInt();
                    for (int k = 0; k < pcount; ++k)
                    {
                        priDate.Add(bit.getInt(), bit.getString());
                    }
                }
            }
        }

        /// <summary>
        /// Normalizes text so stored values hold no real line breaks: trailing carriage returns are
        /// dropped, then each remaining CR and each LF becomes the two characters backslash and n.
        /// For example a, CR, LF, b, CR loses its last CR, then the CR and the LF each become
        /// backslash-n, giving a\n\nb written literally.
        /// </summary>
        string _string(string value)
        {
            while (value.EndsWith("\r"))
                value = value.Substring(0, value.Length - 1);
            value = value.Replace("\r", "\\n");
            //根据编辑器不同，回车在这里可能被转换成\r
            value = value.Replace("\n", "\\n");
            return value;
        }

        public int PrivateChange(int index, string value)
        {
            return PrivateChange(index, value, LangType);
        }
        /// <summary>
        /// Edits a private entry when index already exists in language l. Otherwise index is
        /// ignored and a fresh id is added to every language's private table, holding value in l
        /// and empty text elsewhere. The id actually used is returned, so callers must keep it in
        /// place of the one they passed.
        /// </summary>
        public int PrivateChange(int index,string value, CxConfig.ELangs l)
        {
            Dictionary<int, string> dic = m_priDates[(int)l];
            value = _string(value);
            if (dic.ContainsKey(index))
            {
                dic[index] = value;
            }
            else
            {
                m_index++;
                index = m_index;
                for (int i = 0; i < m_pubDates.Count; ++i)
                {
                    if (i == (int)l)
                    {
                        m_priDates[i].Add(index, value);
                    }
                    else
                    {
                        m_priDates[i].Add(index, string.Empty);
                    }
                    
                }
                Debug.Log("添加新文本:" + value);
            }
            _changed = true;
            return index;
        }

        public int PublicCheckAdd(string value)
        {
            return PublicCheckAdd(value, LangType);
        }

        /// <summary>
        /// Returns the id of public text value in language l, adding it if needed. Null or empty
        /// input returns -1 and changes nothing. If the normalized text already exists in l's
        /// public table, the first key found with that text is returned and nothing is marked
        /// changed; only l's public table is searched.
        /// </summary>
        public int PublicCheckAdd(string value, CxConfig.ELangs l)
        {
            if(string.IsNullOrEmpty(value))
            {
                return -1;
            }
            Dictionary<int, string> dic = m_pubDates[(int)l];
            value = _string(value);
            if (dic.ContainsValue(value))
            {
                foreach (int key in dic.Keys)
                {
                    if (dic[key].Equals(value))
                    {
                        return key;
                    }
                }
            }
            // No match: a new id goes into every language's public table, holding value in l and
            // empty text in the others.
            m_index++;
            int index = m_index;
            for (int i = 0; i < m_pubDates.Count; ++i)
            {
                if (i == (int)l)
                {
                    m_pubDates[i].Add(index, value);
                }
                else
                {
                    m_pubDates[i].Add(index, string.Empty);
                }

            }
            Debug.Log("添加新文本:" + value);
            _changed = true;
            return index;
        }

        /// <summary>
        /// 获取非空文本
        /// </summary>
        public string GetText(int k)
        {
            string content = string.Empty;
            // Searches the current language's public table first, then its private one. An id
            // missing from both gives an empty string, and so does an id whose text in this
            // language is still the empty placeholder.
            if (m_pubDates[(int)m_ltype].TryGetValue(k, out content))
                return content;
            if (m_priDates[(int)m_ltype].TryGetValue(k, out content))
                return content;
            return string.Empty;
        }

        /// <summary>
        /// Called before a language switch so that pending edits reach disk before LoadLangs
        /// replaces the tables.
        /// </summary>
        public void CheckSave()
        {
            if (!_changed)
                return;
            Save();
        }

        /// <summary>
        /// Writes each language's tables to CxConfig.langDirPath as the language name plus .bytes,
        /// in the layout LoadLangs reads; every file gets the same shared counter.
        /// </summary>
        public void Save()
        {
            _changed = false;
            for(int lang = 0;lang < m_pubDates.Count;++lang)
            {
                CxlangBit bit = new CxlangBit();
                bit.StartBytes();

                Dictionary<int,string> pDate = m_pubDates[lang];
                Dictionary<int, string> priDate = m_priDates[lang];
                CxConfig.ELangs l = (CxConfig.ELangs)lang;
                Debug.Log("保存多语言:" + l + ";公共部分=" + pDate.Count + ";私有部分=" + priDate.Count + ";总共=" + (pDate.Count + priDate.Count));
                //先写自动编号
                bit.addBytes(m_index);

                bit.addBytes(pDate.Count);
                List<int> ks = new List<int>();
                foreach (int k in pDate.Keys)
                {
                    ks.Add(k);
                }
                // Ids are written in ascending order, so the same data always produces the same
                // bytes.
                ks.Sort();
                for (int i = 0; i < ks.Count; ++i)
                {
                    bit.addBytes(ks[i]);
                    bit.addBytes(pDate[ks[i]]);
                }

                bit.addBytes(priDate.Count);
                ks.Clear();
                foreach (int k in priDate.Keys)
                {
                    ks.Add(k);
                }
                ks.Sort();
                for (int i = 0; i < ks.Count; ++i)
                {
                    bit.addBytes(ks[i]);
                    bit.addBytes(priDate[ks[i]]);
                }
                string path = Path.Combine(CxConfig.langDirPath, l.ToString() + ".bytes");
                if (File.Exists(path))
                    File.Delete(path);
                File.WriteAllBytes(path, bit.EndBytes());
            }
            
        }

        /// <summary>
        /// 从CSV读入一个完整版本
        /// </summary>
        public void ImportFromCSV()
        {
            // Does nothing when the CSV file is missing. Otherwise the CSV replaces all in-memory
            // tables and Save then writes them to every language file.
            if(!File.Exists(CxConfig.langcsvPath))
            {
                return;
            }
            // Fresh dictionaries replace the old ones, so nothing from the loaded files survives
            // the import.
            m_pubDates.Clear();//转excel节省内存
            m_priDates.Clear();
            for (int i = 0; i < CxConfig.LangCount; ++i)
            {
                m_pubDates.Add(new Dictionary<int, string>());
                m_priDates.Add(new Dictionary<int, string>());
            }

            // The counter restarts and rises to the largest id imported, so later additions get
            // ids above all imported rows.
            m_index = CxConfig.autioIndexStart;

            using (StringReader reader = new StringReader(File.ReadAllText(CxConfig.langcsvPath)))
            {
                // The first line is the header that ExportToCSV writes, and it is skipped.
                string line = reader.ReadLine();
                while ((line = reader.ReadLine()) != null)
                {
                    string[] fields = Util.SplitCsvLine(line);
                    if (!fields[0].Contains("#"))
                    {
                        int startIndex = 0;
                        int key = int.Parse(fields[startIndex++]);
                        // Columns are the id, the flag (0 public, any other number private), then
                        // one text per language in enum order. With two languages, the row
                        // 105,0,A,B stores A for language 0 and B for language 1 under public id
                        // 105. A non-numeric id or flag makes int.Parse throw, and a repeated id
                        // makes Add throw.
                        int isPrivate = int.Parse(fields[startIndex++]);
                        if (key > m_index)
                            m_index = key;
                        string log = "导入语言:" + key;
                        if (isPrivate == 0)
                        {
                            for (int i = 0; i < CxConfig.LangCount; i++)
                            {
                                // Doubled quotes are collapsed back to single ones, undoing the
                                // escaping that Export_CSV applies.
                                string value = fields[startIndex++].Replace("\"\"", "\"");
                                log += ";" + (CxConfig.ELangs)i + "=" + value;
                                m_pubDates[i].Add(key, value);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < CxConfig.LangCount; i++)
                            {
                                string value = fields[startIndex++].Replace("\"\"", "\"");
                                log += ";" + (CxConfig.ELangs)i + "=" + value;
                                m_priDates[i].Add(key, value);
                            }
                        }
                        Debug.Log(log);
                    }
                }
            }
            Save();
        }

        public void ExportToCSV()
        {
            string path = CxConfig.langcsvPath;

            // When there are no language tables, nothing is written and any existing file is kept.
            if (m_pubDates.Count == 0)
                return;
           
            if (File.Exists(path))
                File.Delete(path);
            Export_CSV _exp = new Export_CSV();
            _exp.StartWrite();

            List<string> list = new List<string>();
            list.Add("id");
            list.Add("共有0，独占1");

            for (int i = 0; i < m_pubDates.Count; ++i)
            {
                list.Add(((CxConfig.ELangs)i).ToString());
            }

            _exp.AppendLine(list);

            // The id list comes from language 0 only. Reading m_pubDates[j][k] for the other
            // languages relies on every language holding the same ids, which the add methods and
            // the import keep; otherwise it throws KeyNotFoundException.
            Dictionary<int, string> pDate = m_pubDates[0];
            Dictionary<int, string> priDate = m_priDates[0];


            List<int> ks = new List<int>();
            foreach (int k in pDate.Keys)
            {
                ks.Add(k);
            }
            ks.Sort();
            for (int i = 0; i < ks.Count; ++i)
            {
                int k = ks[i];
                list.Clear();
                list.Add(k.ToString());
                // Public rows get flag 0 and come first in ascending id order; private rows follow
                // with flag 1, which is the layout ImportFromCSV reads back.
                list.Add("0");

                string s = ks[i] + "=";
                for (int j = 0; j < CxConfig.LangCount; ++j)
                {
                    s += m_pubDates[j][k] + ",";
                    list.Add(m_pubDates[j][k]);
                }
                Debug.Log(s);

                _exp.AppendLine(list);
            }

            ks.Clear();
            foreach (int k in priDate.Keys)
            {
                ks.Add(k);
            }
            ks.Sort();
            for (int i = 0; i < ks.Count; ++i)
            {
                int k = ks[i];
                list.Clear();
                list.Add(k.ToString());
                list.Add("1");

                string s = ks[i] + "=";
                for (int j = 0; j < CxConfig.LangCount; ++j)
                {
                    s += m_priDates[j][k] + ",";
                    list.Add(m_priDates[j][k]);
                }
                Debug.Log(s);

                _exp.AppendLine(list);
            }

            _exp.EndWrite(path);
            Debug.Log("export " + m_pubDates[0].Count);
        }
        
    }
}
