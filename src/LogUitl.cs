/*
 * Writes timestamped messages to the Unity console through private helpers that each check
 * s_logEnable first. Info lines also carry a counter that wraps back to 0 after passing 100.
 */
using System;
using UnityEngine;

public class LogUitl
{
    public static bool s_logEnable = true;

    private static int index = 0;
    public static void Log(string str, params object[] x)
    {
        // The string is formatted before logging, so the braces in str must match the arguments or
        // string.Format throws.
        Log(string.Format(str, x));
    }
    public static void debugLog(string str)
    {
        Log(str);
    }
    

    public static void Log(string str)
    {
        var t = DateTime.Now.TimeOfDay.ToString();
        var i = index++;
        D(t+i.ToString () + "=>" + str);
        // The counter is read before it is incremented and resets once it reaches 101, so printed
        // values run from 0 to 100, glued straight after the time.
        if (index > 100)
        {
            index = 0;
        }
    }
    public static void Log(object obj)
    {
        var t = DateTime.Now.TimeOfDay.ToString();
        var i = index++;
        // The prefix and the object appear as two separate console entries.
        D(t + i.ToString() + "=>");
        if (index > 100)
        {
            index = 0;
        }
        if (s_logEnable)
        {
            Debug.Log(obj);
        }
    }

    public static void Log(bool b)
    {
        if (b)
        {
            Log("true");
        }
        else
        {
            Log("false");
        }
    }
    public static void LogWarning(string str)
    {
        W(DateTime.Now.TimeOfDay.ToString()+"=>" + str);
    }

    public static void LogError(string str)
    {
        E(DateTime.Now.TimeOfDay.ToString()+"=>" + str);
    }
    private static void D(string s)
    {

        if (!s_logEnable)
        {
            return;
        }
        Debug.Log(s);
    }
    private static void W(string s)
    {

        if (!s_logEnable)
        {
            return;
        }
        Debug.LogWarning(s);
    }
    private static void E(string s)
    {

        if (!s_logEnable)
        {
            return;
        }
        Debug.LogError(s);
    }
}
