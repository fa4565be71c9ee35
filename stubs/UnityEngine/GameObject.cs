// Stand-in for the Unity engine: GameObject, holding its components and its active state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_keepOnLoad;
        internal bool m_isAsset;   // a prefab held by Resources: no calls run on it
        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_isAsset = Engine.s_buildingAsset;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Attach(rect ? new RectTransform() : new Transform());
            Engine.s_objects.Add(this);
            foreach (Type t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public Transform transform { get { return (Transform)m_components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get { return !m_destroyed && !m_isAsset && m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            if (t == typeof(RectTransform) && !(transform is RectTransform))
            {
                var rt = new RectTransform();
                rt.m_gameObject = this;
                transform.ReplaceWith(rt);
                m_components[0] = rt;
                return rt;
            }
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_type) == null) AddComponent(r.m_type);
            Component c = (Component)Activator.CreateInstance(t, true);
            Attach(c);
            if (activeInHierarchy) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type t)
        {
            foreach (Component c in m_components) if (!c.m_destroyed && t.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_components) if (!c.m_destroyed && c is T x) list.Add(x);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.m_activeSelf) return;
            list.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.m_children) Collect(child, includeInactive, list);
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.s_objects.ToArray())
                if (go.activeInHierarchy && go.name == name) return go;
            return null;
        }

        // Builds a copy of a hierarchy with every reference inside it pointed at the copies; the calls
        // of the copy run once it stands in its parent.
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            bool building = Engine.s_buildingAsset;
            Engine.s_buildingAsset = true;
            GameObject root = CloneTree(original, map);
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) Object.CopyFields(from, pair.Value, map);
            Engine.s_buildingAsset = building;
            root.name = original.name + "(Clone)";
            foreach (Object o in map.Values) if (o is GameObject g) g.m_isAsset = building;
            root.transform.SetParent(parent, false);
            if (root.activeInHierarchy) Engine.Activate(root);
            return root;
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.m_activeSelf = src.m_activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            if (src.transform is RectTransform) go.AddComponent(typeof(RectTransform));
            go.transform.CopyFrom(src.transform);
            map[src.transform] = go.transform;
            for (int i = 1; i < src.m_components.Count; i++)
            {
                Component from = src.m_components[i];
                if (from.m_destroyed) continue;
                Component c = (Component)Activator.CreateInstance(from.GetType(), true);
                go.Attach(c);
                map[from] = c;
            }
            foreach (Transform child in src.transform.m_children)
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }
    }
}
