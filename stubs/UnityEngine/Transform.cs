// Stands in for Unity's Transform and RectTransform: the hierarchy, local and world placement
// (position, rotation, scale), Find by relative or absolute path.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();
        Vector3 m_Position;
        Quaternion m_Rotation = Quaternion.identity;
        Vector3 m_Scale = Vector3.one;

        public Vector3 localPosition { get => m_Position; set => m_Position = value; }
        public Quaternion localRotation { get => m_Rotation; set => m_Rotation = value; }
        public Vector3 localScale { get => m_Scale; set => m_Scale = value; }

        public Vector3 position
        {
            get => m_Parent != null ? m_Parent.TransformPoint(m_Position) : m_Position;
            set => m_Position = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value;
        }
        public Quaternion rotation
        {
            get => m_Parent != null ? m_Parent.rotation * m_Rotation : m_Rotation;
            set => m_Rotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_Scale) : m_Scale;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = m_Position + m_Rotation * Vector3.Scale(m_Scale, p);
            return m_Parent != null ? m_Parent.TransformPoint(local) : local;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_Parent != null) p = m_Parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(m_Rotation) * (p - m_Position);
            return new Vector3(Div(v.x, m_Scale.x), Div(v.y, m_Scale.y), Div(v.z, m_Scale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException in this stub, where
        /// Unity throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => m_Children[index];
        public void SetAsLastSibling()
        {
            var list = m_Parent != null ? m_Parent.m_Children : null;
            if (list != null) { list.Remove(this); list.Add(this); }
            else if (Player.s_Roots.Remove(gameObject)) Player.s_Roots.Add(gameObject);
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            bool was = gameObject.activeInHierarchy;
            SetParentInternal(p, worldPositionStays);
            Player.ActiveChanged(gameObject, was);
        }

        internal void SetParentInternal(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else Player.s_Roots.Remove(gameObject);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            else if (!gameObject.m_Template) Player.s_Roots.Add(gameObject);
            if (!worldPositionStays) return;
            position = pos;
            rotation = rot;
            var ps = p != null ? p.lossyScale : Vector3.one;
            m_Scale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }

        // "a/b/c" below this transform (inactive ones too); "/Root/a" from a scene root.
        public Transform Find(string path)
        {
            var parts = path.Split('/');
            if (path.StartsWith("/"))
            {
                foreach (var r in Player.s_Roots.ToArray())
                    if (r.name == parts[1]) { var f = r.transform.FindParts(parts, 2); if (f != null) return f; }
                return null;
            }
            return FindParts(parts, 0);
        }
        public Transform FindChild(string path) => Find(path);

        Transform FindParts(string[] parts, int i)
        {
            if (i == parts.Length) return this;
            foreach (var ch in m_Children)
                if (ch.name == parts[i]) { var f = ch.FindParts(parts, i + 1); if (f != null) return f; }
            return null;
        }
    }

    // anchoredPosition is the local x/y here (anchors and pivot are not modelled).
    public class RectTransform : Transform
    {
        Vector2 m_SizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
    }
}
