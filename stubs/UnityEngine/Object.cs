// Stands in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and the
// attributes and yield instructions scripts use. The frame loop that drives them is in Player.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        int m_Id = ++s_NextId;
        string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name { get => m_Name; set => m_Name = value; }
        public int GetInstanceID() => m_Id;

        // A destroyed object compares equal to null and is false as a bool, as in Unity.
        static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && m_Destroyed;
        public override int GetHashCode() => m_Id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Player.Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Player.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        public static Object Instantiate(Object original) => Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        /// <summary>
        /// Only components are searched in this stub, so asking for GameObject gives null, unlike
        /// Unity, which also finds active GameObjects this way. FindObjectsOfType behaves the same.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            var all = Player.FindComponents(typeof(T));
            return all.Count > 0 ? (T)(Object)all[0] : null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => Player.FindComponents(typeof(T)).ConvertAll(c => (T)(Object)c).ToArray();

        // Instantiate: a GameObject is cloned with its children and components; fields that point
        // into the cloned hierarchy are remapped to the clones. Other objects are copied shallowly.
        static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.m_Id = ++s_NextId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(go, null, map);
            root.name = go.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
            root.m_Template = false;
            if (parent != null) root.transform.SetParentInternal(parent, false);
            else Player.s_Roots.Add(root);
            if (root.activeInHierarchy) Player.Activate(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, true, src.transform is RectTransform);
            map[src] = dst;
            dst.m_Active = src.m_Active;
            dst.layer = src.layer;
            Transform st = src.transform, dt = dst.transform;
            map[st] = dt;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            if (st is RectTransform sr) ((RectTransform)dt).sizeDelta = sr.sizeDelta;
            if (parent != null) { dst.m_Template = false; dt.m_Parent = parent; parent.m_Children.Add(dt); }
            foreach (var c in src.m_Components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = dst;
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                dst.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in st.m_Children) CopyTree(child.gameObject, dt, map);
            return dst;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !IsSerialized(f.FieldType)) continue;
                    // A private field of a script type is never copied, even when marked
                    // SerializeField, so the clone keeps the value its constructor gave it. Unity
                    // copies such fields.
                    if (!engine && !f.IsPublic) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        // What Unity would serialize: plain values, engine structs, object references, and arrays or
        // lists of those. Delegates, events, dictionaries and other classes are left as constructed.
        static bool IsSerialized(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // A struct declared outside the engine assembly is not copied, although Unity
            // serializes structs and classes marked Serializable.
            if (t.IsValueType) return t.Assembly == typeof(Object).Assembly;
            if (t.IsArray) return IsSerialized(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerialized(t.GetGenericArguments()[0]);
            return false;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList l)
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) nl.Add(CopyValue(e, map));
                return nl;
            }
            return v;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_Active = true;
        internal bool m_Template;   // a loaded prefab: outside the scene, never active
        internal bool m_KeepOnLoad; // DontDestroyOnLoad

        public GameObject(string name) : this(name, false, false) { }
        internal GameObject(string name, bool template, bool rect)
        {
            this.name = name;
            m_Template = template;
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!template) Player.s_Roots.Add(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public int layer { get; set; }
        public bool activeSelf => m_Active;
        public bool activeInHierarchy =>
            m_Active && !m_Destroyed && (m_Transform.m_Parent != null ? m_Transform.m_Parent.gameObject.activeInHierarchy : !m_Template);

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            Player.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_Transform;
            if (type == typeof(RectTransform)) return MakeRect();
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy) Player.Awake(mb);
            return c;
        }

        // Swaps the plain Transform for a RectTransform, keeping its place and values.
        RectTransform MakeRect()
        {
            if (m_Transform is RectTransform rt) return rt;
            var old = m_Transform;
            rt = new RectTransform { m_GameObject = this, m_Parent = old.m_Parent, m_Children = old.m_Children };
            rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
            foreach (var ch in rt.m_Children) ch.m_Parent = rt;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_Components.Find(type.IsInstanceOfType);
        public T[] GetComponents<T>() => m_Components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();
        public Component[] GetComponents(Type type) => m_Components.FindAll(type.IsInstanceOfType).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, typeof(T), includeInactive, c => list.Add((T)(object)c));
            return list.ToArray();
        }
        static void Collect(GameObject go, Type type, bool includeInactive, Action<Component> add)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.m_Components) if (type.IsInstanceOfType(c)) add(c);
            foreach (var ch in go.m_Transform.m_Children) Collect(ch.gameObject, type, includeInactive, add);
        }

        public T GetComponentInParent<T>()
        {
            // In this stub, parents that are inactive are searched too. Unity's
            // GetComponentInParent skips inactive GameObjects unless includeInactive is passed.
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        // By name, or by path: "/Root/Child" from a root, "a/b" below any object. Active objects only.
        public static GameObject Find(string name)
        {
            bool absolute = name.StartsWith("/");
            var parts = name.TrimStart('/').Split('/');
            foreach (var root in Player.s_Roots.ToArray())
            {
                var found = absolute ? Match(root.transform, parts, 0) : Search(root.transform, parts);
                if (found != null) return found.gameObject;
            }
            return null;
        }
        static Transform Search(Transform t, string[] parts)
        {
            var m = Match(t, parts, 0);
            if (m != null) return m;
            if (!t.gameObject.activeInHierarchy) return null;
            foreach (var ch in t.m_Children) { var f = Search(ch, parts); if (f != null) return f; }
            return null;
        }
        static Transform Match(Transform t, string[] parts, int i)
        {
            if (t.name != parts[i] || !t.gameObject.activeInHierarchy) return null;
            if (i == parts.Length - 1) return t;
            foreach (var ch in t.m_Children) { var f = Match(ch, parts, i + 1); if (f != null) return f; }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public Component[] GetComponents(Type type) => m_GameObject.GetComponents(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && mb.m_Awoken && gameObject.activeInHierarchy)
                    Player.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => m_Enabled && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started;

        public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.m_Done = true; }
        public void StopAllCoroutines() => Player.StopCoroutines(this);

        public void Invoke(string methodName, float time) => Player.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Player.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke(string methodName) => Player.s_Invokes.RemoveAll(i => i.m_Owner == this && i.m_Method == methodName);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // A running coroutine: a stack of enumerators (nested IEnumerators) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done, m_EndOfFrame;
        internal int m_ResumeFrame;
        internal float m_ResumeTime;
        internal object m_WaitFor; // a Coroutine or an AsyncOperation
    }
}
