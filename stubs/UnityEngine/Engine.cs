// Stand-in for the Unity engine: the player loop. The public members are the few that the host
// needs and Unity lacks (advance a frame, set the data folders, hand in the scene and prefab
// source); the rest is Unity's order of calls, found by name on each script as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly List<Object> s_toDestroy = new List<Object>();
        static string s_pendingScene;
        internal static bool s_buildingAsset;

        /// <summary>Builds a prefab for a Resources path, or gives null when there is none.</summary>
        public static Func<string, GameObject> PrefabSource;
        /// <summary>Builds the content of a scene when it is loaded.</summary>
        public static Action<string> SceneSource;

        public static void SetFolders(string dataPath, string persistentDataPath)
        {
            Application.dataPath = dataPath;
            Application.persistentDataPath = persistentDataPath;
            // As in Unity, the persistent data folder is there from the start.
            System.IO.Directory.CreateDirectory(persistentDataPath);
            PlayerPrefs.Reload();
        }

        /// <summary>Builds a prefab: objects made inside run no calls until they are instantiated.</summary>
        public static GameObject BuildAsset(Func<GameObject> build)
        {
            bool was = s_buildingAsset;
            s_buildingAsset = true;
            try { return build(); }
            finally { s_buildingAsset = was; }
        }

        /// <summary>Wires a toggle as a prefab does: its group, and the method of a script that its changes call.</summary>
        public static void WireToggle(UI.Toggle toggle, UI.ToggleGroup group, MonoBehaviour handler, string method)
        {
            toggle.m_group = group;
            group.m_toggles.Add(toggle);
            toggle.m_onValueChanged = handler;
            toggle.m_onValueChangedMethod = method;
        }

        /// <summary>Ends the current scene with everything in it, kept objects and loaded prefabs too.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
                if (go != null && go.transform.parent == null) DestroyNow(go);
            s_objects.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_toDestroy.Clear();
            s_pendingScene = null;
            Contacts2D.Reset();
            Resources.s_loaded.Clear();
            Time.time = 0;
            Time.frameCount = 0;
        }

        /// <summary>The root objects of the scene.</summary>
        public static List<GameObject> Roots()
        {
            return s_objects.FindAll(go => !go.m_destroyed && !go.m_isAsset && go.transform.parent == null);
        }

        /// <summary>Runs one frame that lasts dt seconds.</summary>
        public static void Step(float dt)
        {
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            List<MonoBehaviour> scripts = Running();
            foreach (MonoBehaviour b in scripts)
                if (!b.m_started && Runs(b)) { b.m_started = true; Call(b, "Start"); }
            Contacts2D.Step();
            foreach (MonoBehaviour b in scripts) if (b.m_started && Runs(b)) Call(b, "Update");
            foreach (Invocation i in s_invokes.ToArray())
            {
                if (i.at > Time.time || !s_invokes.Contains(i)) continue;
                s_invokes.Remove(i);
                if (Runs(i.owner)) Call(i.owner, i.method);
            }
            StepCoroutines(false);
            foreach (MonoBehaviour b in scripts) if (b.m_started && Runs(b)) Call(b, "LateUpdate");
            foreach (GameObject go in s_objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_components.ToArray()) if (!c.m_destroyed) c.Tick(dt);
            StepCoroutines(true);
            EndOfFrame();
        }

        static bool Runs(MonoBehaviour b) { return !b.m_destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        static List<MonoBehaviour> Running()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in s_objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_components)
                        if (c is MonoBehaviour b && b.m_awake && b.enabled) list.Add(b);
            return list;
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (co.m_atEndOfFrame == endOfFrame && co.m_frame != Time.frameCount && co.Ready()) co.Step();
            s_coroutines.RemoveAll(c => c.m_done);
        }

        static void EndOfFrame()
        {
            while (s_toDestroy.Count > 0)
            {
                Object o = s_toDestroy[0];
                s_toDestroy.RemoveAt(0);
                DestroyNow(o);
            }
            if (s_pendingScene != null)
            {
                string name = s_pendingScene;
                s_pendingScene = null;
                foreach (GameObject go in s_objects.ToArray())
                    if (!go.m_destroyed && !go.m_isAsset && go.transform.parent == null && !go.m_keepOnLoad) DestroyNow(go);
                SceneSource?.Invoke(name);
                SceneManagement.SceneManager.Loaded(name);
            }
        }

        internal static void LoadScene(string name) { s_pendingScene = name; }
        internal static void QueueDestroy(Object o) { if (!s_toDestroy.Contains(o)) s_toDestroy.Add(o); }

        internal static void DestroyNow(Object o)
        {
            if (o.m_destroyed) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
                go.transform.m_parent = null;
            }
            else if (o is Transform t) DestroyNow(t.gameObject);
            else if (o is Component c)
            {
                if (c is Behaviour b && b.enabled && c.m_awake && c.gameObject.activeInHierarchy) Call(c, "OnDisable");
                if (c.m_awake) Call(c, "OnDestroy");
                c.m_destroyed = true;
                c.gameObject.m_components.Remove(c);
            }
            else o.m_destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.m_children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.m_components.ToArray())
            {
                if (c.m_awake) Call(c, "OnDestroy");
                c.m_destroyed = true;
            }
            go.m_destroyed = true;
            s_objects.Remove(go);
        }

        // Awake once, then OnEnable, for a script of an object that is active in the scene.
        internal static void Wake(Component c)
        {
            if (c.m_awake || c.m_destroyed) return;
            c.m_awake = true;
            Call(c, "Awake");
            if (c is Behaviour b && b.enabled && !c.m_destroyed && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!c.m_awake) Wake(c);
                else if (c is Behaviour b && b.enabled && !c.m_destroyed) Call(c, "OnEnable");
            }
            foreach (Transform child in go.transform.m_children.ToArray())
                if (child.gameObject.m_activeSelf) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
                if (c is Behaviour b && b.enabled && c.m_awake && !c.m_destroyed) Call(c, "OnDisable");
            foreach (Transform child in go.transform.m_children.ToArray())
                if (child.gameObject.m_activeSelf) Deactivate(child.gameObject);
            foreach (Coroutine co in s_coroutines)
                if (co.m_owner != null && co.m_owner.gameObject == go) co.m_done = true;
        }

        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        internal static void Call(object target, string method)
        {
            Type type = target.GetType();
            if (!s_methods.TryGetValue((type, method), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_methods[(type, method)] = m;
            }
            if (m == null) return;
            // As in Unity, a script's exception is logged and the frame goes on.
            try { m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal sealed class Invocation
        {
            public readonly MonoBehaviour owner;
            public readonly string method;
            public readonly float at;
            public Invocation(MonoBehaviour owner, string method, float at)
            {
                this.owner = owner; this.method = method; this.at = at;
            }
        }
    }
}
