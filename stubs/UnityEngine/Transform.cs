// Stand-in for the Unity engine: Transform and RectTransform, the parent-child tree with local and
// world positions, scale, rotation, sibling order and, for UI objects, anchors, pivot and size.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public virtual Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Transform parent { get { return m_parent; } set { SetParent(value); } }
        public Transform root { get { return m_parent == null ? this : m_parent.root; } }
        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }
        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Quaternion rotation
        {
            get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }
        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }
        public Vector3 forward
        {
            get { return rotation * new Vector3(0, 0, 1); }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localRotation * Vector3.Scale(p, localScale) + localPosition;
            return m_parent == null ? local : m_parent.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = m_parent == null ? p : m_parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            bool was = gameObject.activeInHierarchy;
            Vector3 world = position;
            Quaternion worldRotation = rotation;
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = p;
            if (p != null)
            {
                p.m_children.Add(this);
                gameObject.m_isAsset = p.gameObject.m_isAsset;
            }
            // Only world position and rotation are kept here, while Unity also changes localScale
            // so that the world scale stays the same.
            if (worldPositionStays) { position = world; rotation = worldRotation; }
            bool now = gameObject.activeInHierarchy;
            if (!was && now) Engine.Activate(gameObject);
            else if (was && !now) Engine.Deactivate(gameObject);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.m_children) if (c.name == part && !c.m_destroyed) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        public int GetSiblingIndex() { return m_parent == null ? 0 : m_parent.m_children.IndexOf(this); }
        public void SetSiblingIndex(int index)
        {
            if (m_parent == null) return;
            List<Transform> list = m_parent.m_children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        internal virtual void CopyFrom(Transform t)
        {
            localPosition = t.localPosition;
            localRotation = t.localRotation;
            localScale = t.localScale;
        }
        // Puts a RectTransform in this transform's place in the tree.
        internal void ReplaceWith(Transform t)
        {
            t.m_parent = m_parent;
            t.CopyFrom(this);
            if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(this)] = t;
            foreach (Transform c in m_children) { c.m_parent = t; t.m_children.Add(c); }
            m_children.Clear();
            m_destroyed = true;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        RectTransform ParentRect { get { return m_parent as RectTransform; } }

        // The point of the parent's rect that the anchors name, in the parent's local space.
        Vector2 AnchorPoint(Vector2 anchor)
        {
            RectTransform p = ParentRect;
            if (p == null) return Vector2.zero;
            Rect r = p.rect;
            return new Vector2(r.x + r.width * anchor.x, r.y + r.height * anchor.y);
        }
        Vector2 AnchorReference
        {
            get
            {
                Vector2 min = AnchorPoint(anchorMin), max = AnchorPoint(anchorMax);
                return new Vector2(min.x + (max.x - min.x) * pivot.x, min.y + (max.y - min.y) * pivot.y);
            }
        }

        public Vector2 anchoredPosition { get; set; }
        public override Vector3 localPosition
        {
            get { Vector2 r = AnchorReference; return new Vector3(anchoredPosition.x + r.x, anchoredPosition.y + r.y, m_localPosition.z); }
            set { Vector2 r = AnchorReference; anchoredPosition = new Vector2(value.x - r.x, value.y - r.y); m_localPosition.z = value.z; }
        }
        public Rect rect
        {
            get
            {
                Vector2 min = AnchorPoint(anchorMin), max = AnchorPoint(anchorMax);
                float w = max.x - min.x + sizeDelta.x, h = max.y - min.y + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (t is RectTransform r)
            {
                anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; sizeDelta = r.sizeDelta;
                anchoredPosition = r.anchoredPosition;
            }
        }
    }
}
