// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object, with Unity's
// null for destroyed objects, Destroy at the end of the frame and Instantiate cloning a hierarchy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId = 1;
        readonly int m_id = s_nextId++;
        internal bool m_destroyed;
        string m_name = "";
        public virtual string name { get { return m_name; } set { m_name = value; } }

        public int GetInstanceID() { return m_id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object u ? this == u : o == null && IsNull(this); }
        public override int GetHashCode() { return m_id; }
        // A destroyed object prints as "null", as in Unity.
        public override string ToString() { return m_destroyed ? "null" : name + " (" + GetType().Name + ")"; }

        // Takes effect at the end of the frame, as in Unity.
        public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.QueueDestroy(obj); }
        public static void DestroyObject(Object obj) { Destroy(obj); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static Object Instantiate(Object original) { return Instantiate(original, null); }
        public static Object Instantiate(Object original, Transform parent)
        {
            if (original is GameObject go) return GameObject.Clone(go, parent);
            if (original is Component c)
            {
                GameObject clone = GameObject.Clone(c.gameObject, parent);
                int index = c.gameObject.m_components.IndexOf(c);
                return clone.m_components[index];
            }
            Object copy = (Object)original.MemberwiseClone();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // Copies the serialized fields of one component onto its clone, as Unity does, pointing
        // references inside the cloned hierarchy at the clones; other fields keep their initial values.
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    object v = f.GetValue(from);
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) v = mapped;
                    else if (v is System.Collections.IList list)
                    {
                        var copy = v is Array a ? (System.Collections.IList)Array.CreateInstance(f.FieldType.GetElementType(), a.Length)
                                                : (System.Collections.IList)Activator.CreateInstance(f.FieldType);
                        for (int i = 0; i < list.Count; i++)
                        {
                            object e = list[i] is Object eo && map.TryGetValue(eo, out Object m) ? m : list[i];
                            if (copy.IsFixedSize) copy[i] = e; else copy.Add(e);
                        }
                        v = copy;
                    }
                    // A serializable class held in a field or list is shared here between the
                    // original and its clone. Unity copies such values, so its clone gets its own
                    // instance.
                    f.SetValue(to, v);
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) return false;
            return IsSerializable(f.FieldType);
        }
        static bool IsSerializable(Type t)
        {
            if (t.IsArray) return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (t.IsValueType && t.Namespace == typeof(Object).Namespace) || (t.IsSerializable && !t.IsGenericType && t.IsClass && !typeof(Delegate).IsAssignableFrom(t));
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type m_type;
        public RequireComponent(Type t) { m_type = t; }
    }
}
