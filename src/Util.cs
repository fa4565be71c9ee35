/*
 * Stateless helpers used around the game: forced garbage collection with asset unloading, clock
 * formatting, Transform hierarchy search and layer setting, text conversion of vectors and
 * quaternions, and a CSV line splitter that the language loader runs each row through. The vector
 * and quaternion converters use the invariant culture for both writing and parsing, so their text
 * round-trips on any locale. The plain float helpers use the current culture instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public class Util
{
    public static void GCCollect()
    {
        System.GC.Collect();
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.Collect();
    }

    public static string timeString(int sec)
    {
        // 3725 gives "1:02:05", 125 gives "2:05" and 45 gives "45s"; hours are neither padded nor
        // capped at 24.
        int hour = sec / 3600;
        int min = (sec % 3600) / 60;
        int second = sec % 60;

        if (hour > 0)
        {
            return string.Format("{0}:{1:D2}:{2:D2}", hour, min, second);
        }
        else
        {
            if (min > 0)
            {
                return string.Format("{0}:{1:D2}", min, second);
            }
            else
            {
                return string.Format("{0}s", second);
            }

        }
    }

    //Set the layer to "src" itself and its child
    public static void SetLayerInChildren(Transform transform, int layer)
    {

        transform.gameObject.layer = layer;

        // childCount includes inactive children, so the whole subtree changes layer.
        for (int i = 0; i < transform.childCount; i++)
        {
            SetLayerInChildren(transform.GetChild(i), layer);
        }

    }

    public static void SetLayerInChildren(Transform transform, string layerName)
    {
        SetLayerInChildren(transform, LayerMask.NameToLayer(layerName));
    }

    // (Clone), (Instance)
    public static string GetWithoutClone(string src)
    {
        // Cuts at the first "(Clone)" and then at the first "(Instance)", dropping everything
        // after them; "Cube(Clone)" becomes "Cube", and "Mat (Instance)" keeps its trailing space
        // as "Mat ".
        if (src.Contains("(Clone)"))
        {
            src = src.Substring(0, src.IndexOf("(Clone)"));
        }
        if (src.Contains("(Instance)"))
        {
            src = src.Substring(0, src.IndexOf("(Instance)"));
        }

        return src;
    }

    // Look at point in (0,0,0)
    public static Quaternion LookRotation(Vector3 forward)
    {

        // A zero vector returns identity with a warning instead of being passed to
        // Quaternion.LookRotation.
        if (forward.sqrMagnitude <= 0 || forward == Vector3.zero)
        {
            Debug.LogWarning("Look rotation viewing vector is zero!");
            return Quaternion.identity;
        }
        else
        {
            return Quaternion.LookRotation(forward);
        }
    }

    public static Transform SearchTransform(Transform tr, string name)
    {

        if (tr.name == name)
        {
            return tr;
        }

        // GetComponentsInChildren(true) lists tr and all its descendants, inactive ones included,
        // in depth-first order. tr itself is skipped and each descendant is searched in turn, so
        // the first match in that order is returned, or null if there is none.
        Transform[] trc = tr.GetComponentsInChildren<Transform>(true);
        foreach (Transform c in trc)
        {
            if (c != tr)
            {
                Transform f = SearchTransform(c, name);
                if (f != null)
                {
                    return f;
                }
            }
        }

        return null;
    }

    public static Transform SearchTransformByPartialName(Transform tr, string indexName)
    {

        // Substring match: "Hand" matches "LeftHand_01".
        if (tr.name.IndexOf(indexName) != -1)
        {
            return tr;
        }

        Transform[] trc = tr.GetComponentsInChildren<Transform>(true);
        foreach (Transform c in trc)
        {
            if (c != tr)
            {
                Transform f = SearchTransformByPartialName(c, indexName);
                if (f != null)
                {
                    return f;
                }
            }
        }

        return null;
    }

    public static GameObject SearchGameObject(GameObject p, string name)
    {

        Transform t = SearchTransform(p.transform, name);
        if (t)
        {
            return t.gameObject;
        }
        else
        {
            return null;
        }
    }

    public static void RemoveChilds(Transform t)
    {
        // Destroy takes effect after the current frame, so childCount does not shrink during the
        // loop and every child is reached; the children still exist until then.
        for (int i = 0; i < t.childCount; i++)
        {
            GameObject child = t.GetChild(i).gameObject;
            UnityEngine.Object.Destroy(child);
        }
    }


    public static void PlayFullScreenMovie(string movieName)
    {
    }

    public static int Ftoi(float val)
    {
        // The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
        return (int)val;
    }

    public static string FloatToString(float f)
    {
        return Convert.ToString(f);
    }

    public static float StringToFloat(string str)
    {
        return float.Parse(str);
    }

    public static string Vector2ToString(Vector2 v)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0},{1}", v.x, v.y);
    }

    public static Vector2 StringToVector2(string str)
    {

        // A wrong component count logs an error and returns zero; a component that fails to parse
        // throws FormatException from float.Parse.
        string[] result = str.Split(',');
        if (result.Length != 2)
        {
            Debug.LogError("StringToVector2 is error: " + str);
            return Vector2.zero;
        }
        return new Vector2(float.Parse(result[0], CultureInfo.InvariantCulture), float.Parse(result[1], CultureInfo.InvariantCulture));
    }

    public static string Vector3ToString(Vector3 v)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", v.x, v.y, v.z);
    }

    public static Vector3 StringToVector3(string str)
    {

        string[] result = str.Split(',');
        if (result.Length != 3)
        {
            Debug.LogError("StringToVector3 is error: " + str);
            return Vector3.zero;
        }
        return new Vector3(float.Parse(result[0], CultureInfo.InvariantCulture), float.Parse(result[1], CultureInfo.InvariantCulture), float.Parse(result[2], CultureInfo.InvariantCulture));
    }

    public static string QuaternionToString(Quaternion q)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", q.x, q.y, q.z, q.w);
    }

    public static Quaternion StringToQuaternion(string str)
    {

        string[] result = str.Split(',');
        if (result.Length != 4)
        {
            Debug.LogError("StringToQuaternion is error: " + str);
            return Quaternion.identity;
        }
        return new Quaternion(float.Parse(result[0], CultureInfo.InvariantCulture), float.Parse(result[1], CultureInfo.InvariantCulture), float.Parse(result[2], CultureInfo.InvariantCulture), float.Parse(result[3], CultureInfo.InvariantCulture));
    }

    public static Color Vector3ToColor(Vector3 v)
    {
        // Components are byte values from 0 to 255, not 0 to 1. Convert.ToByte rounds to the
        // nearest value and throws OverflowException outside that range. Alpha is always 255.
        return new Color32(Convert.ToByte(v.x), Convert.ToByte(v.y), Convert.ToByte(v.z), 255);
    }

    public static string[] SplitCsvLine(string line)
    {
        List<string> ls = new List<string>();
        // Each match is one cell: an empty cell (a lookahead at a comma or newline), a quoted cell
        // with its outer quotes dropped but its doubled quotes kept, or an unquoted run, followed
        // by an optional comma that is consumed. With ExplicitCapture only group x is numbered, so
        // Groups[1] is the cell. a,"b,c",,"x""y" gives a, b,c, an empty cell, and x""y.
        foreach (Match m in Regex.Matches(line,
                @"(((?<x>(?=[,\r\n]+))|""(?<x>([^""]|"""")+)""|(?<x>[^,\r\n]+)),?)",
                RegexOptions.ExplicitCapture))
            ls.Add(m.Groups[1].Value);
        // A final comma leaves no text for another match, so the empty last cell is added here.
        if (line.EndsWith(","))
            ls.Add("");
        return ls.ToArray();
    }
}
