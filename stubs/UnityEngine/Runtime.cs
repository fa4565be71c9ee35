// Stand-in for the Unity engine: the player's static services (Application, Time, Debug, Input,
// Screen, Random, LayerMask, Gizmos) on a desktop player with no input device and no rendering.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer, LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        public static string dataPath { get; internal set; } = "";
        public static string persistentDataPath { get; internal set; } = "";
        public static string streamingAssetsPath { get { return System.IO.Path.Combine(dataPath, "StreamingAssets"); } }
        /// <summary>
        /// This stub always reports LinuxPlayer, whatever machine runs it, while Unity reports the
        /// platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isPlaying { get { return true; } }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public static class Debug
    {
        // Each line is stamped with the frame time.
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        static void Write(string kind, object message)
        {
            Console.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[{0,6:0.00}] {1}{2}", Time.time, kind, message));
        }
    }

    public enum KeyCode { None, A, S, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, LeftAlt }

    // No input device: nothing is ever held or pressed.
    public static class Input
    {
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static float GetAxis(string axisName) { return 0; }
    }

    public static class Screen
    {
        /// <summary>
        /// These sizes are fixed here, while Unity reports the current window or display size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public static class Random
    {
        static readonly System.Random s_random = new System.Random();
        public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }
        /// <summary>
        /// This stub never returns max, while Unity's float Range can return max itself.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }
    }

    public static class LayerMask
    {
        static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>
        /// Only six layer names are known here, so any other name gives -1, while Unity also finds
        /// the layer names set in the project.
        /// </summary>
        public static int NameToLayer(string layerName) { return Array.IndexOf(s_names, layerName); }
    }

    // Scene-view drawing: nothing is drawn.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    // A desktop player never reaches Android's Java classes.
    public class AndroidJavaClass
    {
        public AndroidJavaClass(string className) { throw new PlatformNotSupportedException(className); }
        public T CallStatic<T>(string methodName, params object[] args) { throw new PlatformNotSupportedException(methodName); }
    }
}
