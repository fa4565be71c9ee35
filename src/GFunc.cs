/*
 * Helpers wrap text in Unity rich-text color and size tags, strip the clone suffix from object
 * names, resolve type names with error logging, and look up a city name from a coordinate pair
 * through an HTTP geocoding request. The Color and byte color overloads both build a Color32 and
 * hand it to the Color32 overload, which does the formatting. The city lookup is an instance
 * method that returns nothing and reports its result only through the supplied callback.
 */
using System;
using UnityEngine;

using System.Security.Cryptography;
using UnityEngine.UI;


public class GFunc
{
    //改变 string 颜色
    public static string StringColor(string str, Color c)
    {
        // Each channel in 0..1 is scaled by 255 and floored, so 1.0 gives 255 and 0.5 gives 127.
        return GFunc.StringColor(str, new Color32((byte)Mathf.FloorToInt(c.r * 0xFF), (byte)Mathf.FloorToInt(c.g * 0xFF), (byte)Mathf.FloorToInt(c.b * 0xFF), (byte)Mathf.FloorToInt(c.a * 0xFF)));
    }
    public static string StringColor(string str, Color32 c)
    {
        // Null or empty text yields an empty string rather than an empty tag pair.
        if (string.IsNullOrEmpty(str))
            return string.Empty;
        // Channels print as two hex digits each in RGBA order, so opaque red (255,0,0,255) becomes
        // <color=#FF0000FF>.
        return string.Format(@"<color=#{0:X2}{1:X2}{2:X2}{3:X2}>{4}</color>", c.r, c.g, c.b, c.a, str);
    }
    public static string StringColor(string str, byte r, byte g, byte b, byte a)
    {
        return GFunc.StringColor(str, new Color32(r, g, b, a));
    }

    public static string StringSize(string str, int size)
    {
        if (string.IsNullOrEmpty(str))
            return string.Empty;
        return string.Format(@"<size={0}>{1}</size>", size, str);
    }

    public static string NameWithOutClone(string name)
    {
        // Null or empty names map to a fixed placeholder, so callers always get a usable name.
        if (string.IsNullOrEmpty(name))
            return "GameObject_noName";
        // Every "(Clone)" occurrence is removed, so "Enemy(Clone)" becomes "Enemy".
        return name.Replace("(Clone)", string.Empty);
    }

    public static Type GetType(string scName)
    {
        // Without an assembly qualifier, Type.GetType searches only the executing assembly and
        // mscorlib; a failure is logged and null is returned.
        Type t = Type.GetType(scName);
        if (t == null)
        {
            LogUitl.LogError("get Type failed:" + scName);
            return null;
        }
        return t;
    }

    /// <summary>
    /// 根据经纬度获取城市名字
    /// </summary>
    public void GetCityNameByJWD(string position, Action<string> ac, UnityEngine.Object obj)
    {
        if (!string.IsNullOrEmpty(position))
        {
            // The position must be exactly two parts split by '&', so "30.5&114.3" puts
            // location=30.5,114.3 in the query; any other count reports an empty name.
            string[] ps = position.Split('&');
            if (ps != null && ps.Length == 2)
            {
                string url = string.Format("http://api.map.baidu.com/geocoder?location={0},{1}", ps[0], ps[1]);
                HttpHelper.Instance().HttpGet(url, delegate (bool result, string str, string strBack)
                {
                    if (result)
                    {
                        // A successful request with an empty body logs strBack and reports an
                        // empty name.
                        if (string.IsNullOrEmpty(str))
                        {
                            Debug.Log("获取经纬度失败"+ strBack);
                            if (obj != null)
                            {
                                ac(string.Empty);
                            }
                            return;
                        }
                        int iStart = str.IndexOf("<city>") + 6;  //市中文名称
                        int iEnd = str.IndexOf("</city");
                        // IndexOf returns -1 for a missing tag, which makes iStart 5, so iStart >
                        // 6 rejects that case; for example, "<r><city>X</city>" gives iStart 9 and
                        // iEnd 10, which yields "X".
                        if (iStart > 6 && iEnd > 0 && iEnd > iStart)
                        {
                            string sAdCode = str.Substring(iStart, iEnd - iStart);
                            // The callback runs only while obj is non-null; a response with no city
                            // calls back with an empty name, as a failure does.
                            if (obj != null)
                            {
                                ac(sAdCode);
                            }
                        }
                        else if (obj != null)
                        {
                            ac(string.Empty);
                        }
                    }
                    else
                    {
                        if (obj != null)
                        {
                            ac(string.Empty);
                        }
                    }
                }, url);


            }
            else
            {
                ac(string.Empty);
            }
        }
        else
        {
            // An empty position calls back here, as a malformed one does, without checking obj.
            ac(string.Empty);
        }
    }

}
