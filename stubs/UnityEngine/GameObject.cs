// Stand-in for Unity's GameObject (UnityEngine): working replacement, written for this headless build.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true, building, dontDestroyOnLoad;
        /// <summary>
        /// Any string can be set as the tag here, while Unity throws when the tag is not defined in
        /// its tag manager.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { all.Add(this); }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool building)
        {
            this.name = name;
            this.building = building;
            AddComponent<Transform>();
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfField; } }
        public bool activeInHierarchy
        {
            get { var p = transform.parentField; return activeSelfField && !destroyed && (p == null || p.gameObject.activeInHierarchy); }
        }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            RefreshActive();
        }

        internal void RefreshActive()
        {
            if (building || destroyed) return;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) mb.Refresh();
            foreach (Transform ch in transform.children.ToArray()) ch.gameObject.RefreshActive();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { rc.m_Type0, rc.m_Type1 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            return AddComponentOnly(t);
        }
        internal Component AddComponentOnly(Type t)
        {
            if (components.Count > 0 && typeof(Transform).IsAssignableFrom(t))
            {
                if (t == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                return transform;
            }
            var c = (Component)Activator.CreateInstance(t, true);
            Object.SerializerDefaults(c);
            c.gameObjectField = this;
            components.Add(c);
            if (c is MonoBehaviour m)
            {
                MonoBehaviour.all.Add(m);
                if (!building && activeInHierarchy) m.Refresh();
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type t) { return components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)); }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }

        IEnumerable<GameObject> Tree(bool includeInactive, bool root = true)
        {
            if (!root && !includeInactive && !activeSelfField) yield break;
            yield return this;
            foreach (Transform ch in transform.children.ToArray())
                foreach (var g in ch.gameObject.Tree(includeInactive, false)) yield return g;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type t, bool includeInactive = false) { return Tree(includeInactive).Select(g => g.GetComponent(t)).FirstOrDefault(c => c != null); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray(); }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        /// <summary>
        /// Inactive objects are searched here too, while Unity's GetComponentInParent skips
        /// inactive game objects unless includeInactive is passed.
        /// </summary>
        public Component GetComponentInParent(Type t)
        {
            for (Transform x = transform; x != null; x = x.parentField)
            {
                var c = x.gameObject.GetComponent(t);
                if (c != null) return c;
            }
            return null;
        }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var g in all.ToArray())
            {
                if (g.destroyed || g.name != parts[0] || !g.activeInHierarchy || rooted && g.transform.parentField != null) continue;
                if (parts.Length == 1) return g;
                var t = g.transform.Find(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// A message that reaches no receiver passes silently here, where Unity's default
        /// SendMessageOptions.RequireReceiver logs an error.
        /// </summary>
        public void BroadcastMessage(string method, object value = null)
        {
            foreach (var g in Tree(false)) g.Send(method, value);
        }
        void Send(string method, object value)
        {
            if (!activeInHierarchy) return;
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
            {
                var m = MonoBehaviour.FindMethod(mb.GetType(), method, 1) ?? MonoBehaviour.FindMethod(mb.GetType(), method);
                if (m != null) mb.Call(m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform ch in transform.children.ToArray()) ch.gameObject.DestroyNow();
            foreach (var c in components.ToArray()) if (!(c is Transform)) c.DestroyNow();
            transform.parentField?.children.Remove(transform);
            transform.parentField = null;
            transform.destroyed = true;
            destroyed = true;
            all.Remove(this);
        }
    }
}
