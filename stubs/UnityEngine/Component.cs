// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour, with coroutines and Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awake;
        public GameObject gameObject { get { return m_gameObject; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type t) { return m_gameObject.GetComponent(t); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        // Work of the engine's own components that goes on over frames (fades, sound).
        internal virtual void Tick(float dt) { }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_awake && gameObject.activeInHierarchy) Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            Engine.s_coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_done = true; }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in Engine.s_coroutines) if (co.m_routine == routine) co.m_done = true;
        }

        public void Invoke(string methodName, float time) { Engine.s_invokes.Add(new Engine.Invocation(this, methodName, Time.time + time)); }
    }

    // A running coroutine; it steps once a frame, or when what it waits on is done.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        internal bool m_done;
        internal bool m_atEndOfFrame;
        internal int m_frame;
        object m_waitOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_routine = routine; }

        internal bool Ready()
        {
            if (m_waitOn is Coroutine c) return c.m_done;
            if (m_waitOn is WWW w) return w.isDone;
            return true;
        }

        internal void Step()
        {
            if (m_done) return;
            if (m_owner == null || !m_owner.gameObject.activeInHierarchy) { m_done = true; return; }
            m_frame = Time.frameCount;
            if (!m_routine.MoveNext()) { m_done = true; return; }
            object y = m_routine.Current;
            m_waitOn = null;
            m_atEndOfFrame = y is WaitForEndOfFrame;
            if (y is IEnumerator inner) m_waitOn = m_owner.StartCoroutine(inner);
            else if (y is Coroutine || y is WWW) m_waitOn = y;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
