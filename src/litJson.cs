/*
 * Parses JSON text into JsonData and reads typed fields from it, falling back to a default value.
 * Each reader catches any exception from a missing key, a non-object value or a failed conversion
 * and returns its fallback, so a caller can't tell a missing key from a bad value.
 */
using UnityEngine;
using LitJson;
using System;

public class litJson
{
    public static JsonData getJson(string s)
    {
        if (s == null || s == string.Empty)
        {
            return null;
        }
        JsonData jsData = null;
        try
        {
            // Any parse error is swallowed, so malformed text returns null, just as null or empty
            // input does.
            jsData = JsonMapper.ToObject(s);
        }
        catch (System.Exception)
        {
        }

        return jsData;
    }

    public static string stringValue(JsonData jsData, string key, string s = "")
    {
        try
        {
            // Non-string values fall back to ToString, so the number 5 yields "5".
            if (!jsData[key].IsString)
            {
                return jsData[key].ToString();
            }
            else
                return (string)jsData[key];
        }
        catch (System.Exception)
        {
            return s;
        }
    }

    public static int intValue(JsonData jsData, string key, int d = 0)
    {
        try
        {
            if (!jsData[key].IsInt)
            {
                // A non-int value is cast to string and then parsed, so "42" gives 42; a value
                // that is not a string makes the cast throw, and d is returned.
                return int.Parse((string)jsData[key]);
            }
            else
                return (int)jsData[key];
        }
        catch (System.Exception)
        {
            return d;
        }
    }

    public static float flatValue(JsonData jsData, string key, float d = 0)
    {
        try
        {
            if (!jsData[key].IsDouble)
            {
                // String values such as "1.5" are parsed with float.Parse under the current
                // culture.
                return float.Parse((string)jsData[key]);
            }
            else
                return (float)(double)jsData[key];
        }
        catch (System.Exception)
        {
            return d;
        }
    }

    public static bool have(JsonData jsData, string key)
    {
        try
        {
            if (jsData[key] != null)
                return true;
            else
                return false;
        }
        catch (System.Exception)
        {
            return false;
        }
    }
}
