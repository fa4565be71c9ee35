// Stand-in for the Unity engine: SceneManager, whose scenes the host builds, and the Profiler's namespace.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // The scene changes at the end of the frame.
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }

        internal static void Loaded(string name) { sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single); }
    }
}

namespace UnityEngine.Profiling
{
    // Named by a using directive only.
    public static class Profiler { }
}
