/*
 * Global settings held as static fields; InitConfig sets the debug flag per platform.
 */
using UnityEngine;

public class GameConfig {

    public static bool s_bTestGame = false;
    public static StoryData s_testData;

    public static bool s_debug = false;
    public static bool s_splash = true;

    public static bool s_limited = true;
    public static int s_limitSession = 5;
    public static int s_makerStoryID = 40001;

    public static void InitConfig()
    {
        // Android asks a Java static method, iOS keeps false, and every other platform, editor
        // included, turns debug on.
        if (Application.platform == RuntimePlatform.Android) {
            AndroidJavaClass jo = new AndroidJavaClass("com.cyrivex.stps.GameManager");
            s_debug = jo.CallStatic<bool>("debug");
        } else if (Application.platform != RuntimePlatform.IPhonePlayer) {
            s_debug = true;
        }
    }
}
