// Stand-in for the Unity engine: 2D trigger contacts. Once a frame, before Update, two enabled box
// colliders of active objects whose boxes (the size about the object's origin, turned and scaled as
// the object is, in world space) begin to overlap send OnTriggerEnter2D, with the other collider, to
// the scripts of both objects. No bodies and no collision response.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Contacts2D
    {
        static HashSet<(int, int)> s_touching = new HashSet<(int, int)>();

        internal static void Reset() { s_touching.Clear(); }

        internal static void Step()
        {
            var boxes = new List<(BoxCollider2D c, Vector2[] corners)>();
            foreach (GameObject go in Engine.s_objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_components)
                        if (c is BoxCollider2D box && box.enabled && !box.m_destroyed) boxes.Add((box, Corners(box)));
            var now = new HashSet<(int, int)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    if (!Overlap(boxes[i].corners, boxes[j].corners)) continue;
                    var key = (boxes[i].c.GetInstanceID(), boxes[j].c.GetInstanceID());
                    now.Add(key);
                    if (s_touching.Contains(key)) continue;
                    Send(boxes[i].c.gameObject, boxes[j].c);
                    Send(boxes[j].c.gameObject, boxes[i].c);
                }
            s_touching = now;
        }

        static Vector2[] Corners(BoxCollider2D box)
        {
            float w = box.size.x / 2, h = box.size.y / 2;
            Transform t = box.transform;
            return new Vector2[] { t.TransformPoint(new Vector2(-w, -h)), t.TransformPoint(new Vector2(w, -h)),
                t.TransformPoint(new Vector2(w, h)), t.TransformPoint(new Vector2(-w, h)) };
        }

        // Two convex quads overlap unless an edge normal of either separates them (touching counts).
        static bool Overlap(Vector2[] a, Vector2[] b)
        {
            foreach (Vector2[] poly in new[] { a, b })
                for (int i = 0; i < poly.Length; i++)
                {
                    Vector2 e = poly[(i + 1) % poly.Length] - poly[i];
                    var n = new Vector2(-e.y, e.x);
                    float amin = float.MaxValue, amax = float.MinValue, bmin = float.MaxValue, bmax = float.MinValue;
                    foreach (Vector2 p in a) { float d = p.x * n.x + p.y * n.y; amin = Math.Min(amin, d); amax = Math.Max(amax, d); }
                    foreach (Vector2 p in b) { float d = p.x * n.x + p.y * n.y; bmin = Math.Min(bmin, d); bmax = Math.Max(bmax, d); }
                    if (amax < bmin || bmax < amin) return false;
                }
            return true;
        }

        // As in Unity, the message reaches disabled scripts too; a script's exception is logged.
        static void Send(GameObject go, Collider2D other)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour) || !c.m_awake || c.m_destroyed) continue;
                MethodInfo m = null;
                for (Type t = c.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod("OnTriggerEnter2D", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(Collider2D) }, null);
                if (m == null) continue;
                try { m.Invoke(c, new object[] { other }); }
                catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
            }
        }
    }
}
