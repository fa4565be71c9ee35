/*
 * Keeps one FontInstance alive across scene loads, spawned on first access from the
 * CoreSource/FontInstance resource, and looks fonts up by index or name in its list.
 */
using UnityEngine;
using System.Collections.Generic;

public class FontInstance : MonoBehaviour {

    public List<Font> fontList;

#region 单实例类
    private static FontInstance _instance;

    public static FontInstance Instance
    {
        get
        {
            if (_instance == null)
            {
                // _instance is filled by the spawned object's Awake, which runs once the object is
                // active, before this getter returns.
                GameObject go = Instantiate(Resources.Load("CoreSource/FontInstance")) as GameObject;
                go.SetActive(true);
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance != null)
        {
            // Any later copy destroys itself, so the first instance stays.
            DestroyObject(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }
#endregion 单实例类

    public Font GetFont(int index)
    {
        if (fontList == null)
        {
            return null;
        }
        // An index at or past Count falls back to the first font.
        if (index >= fontList.Count)
        {
            return fontList[0];
        }
        return fontList[index];
    }

    public int GetFontIndex(string fname)
    {
        for (int i = 0; i < fontList.Count; i++)
        {
            if (fname.Equals(fontList[i].name))
            {
                return i;
            }
        }
        // An unknown name also yields 0, the same as the first font.
        return 0;
    }

}
