/*
 * Holds player progress and settings, lazily loaded from one JSON string in PlayerPrefs and
 * written back by Save. The first access with no stored key, or with JSON that deserializes to
 * null, creates defaults and saves them at once. Callers change fields on Data and must call Save
 * themselves to persist them.
 */
using UnityEngine;
using Newtonsoft.Json;

public class PlayerData
{
    const string KEY = "_player_data";

    public bool finished = false;                   //是否已经完成所有篇章
    public int sessionIndex = 0;                    //English: Session Index in TableData ; 中文 ： 篇章table的index
    public int storyIndex = 0;                      //English: Story Index in Session ; 中文 ： 故事在session中的index
    public int languageType;
    public bool fastDDText = false;
    static PlayerData _data = null;

    public static PlayerData Data
    {
        get
        {
            if (_data == null)
            {
                if (PlayerPrefs.HasKey(KEY))
                {
                    string jsonStr = PlayerPrefs.GetString(KEY);
                    _data = JsonConvert.DeserializeObject<PlayerData>(jsonStr);
                }
                if (_data == null)
                {
                    _data = new PlayerData();
                    // _data is already set at this point, so Save writes the fresh defaults
                    // instead of skipping.
                    PlayerData.Save();
                }
            }
            return _data;
        }
    }

    public static void Save()
    {
        if (_data != null)
        {
            string jsonStr = JsonConvert.SerializeObject(_data);
            PlayerPrefs.SetString(KEY, jsonStr);
        }
    }
}
