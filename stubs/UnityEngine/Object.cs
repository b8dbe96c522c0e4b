// Stand-in for Unity's Object (UnityEngine): working replacement, written for this headless build.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string objName;
        internal bool destroyed;
        public HideFlags hideFlags;

        public virtual string name { get { return objName; } set { objName = value; } }
        public int GetInstanceID() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override bool Equals(object o) { return o is Object x ? this == x : o == null && destroyed; }
        public override int GetHashCode() { return id; }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object o) { Destroy(o, 0f); }
        public static void Destroy(Object o, float t)
        {
            if (IsNull(o)) return;
            EngineLoop.ScheduleDestroy(o, t);
        }
        public static void DestroyImmediate(Object o) { DestroyImmediate(o, false); }
        public static void DestroyImmediate(Object o, bool allowDestroyingAssets)
        {
            if (IsNull(o)) return;
            // allowDestroyingAssets is ignored here, while Unity refuses to destroy an asset
            // unless it is true.
            o.DestroyNow();
        }
        internal virtual void DestroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            // A child object marks its root as kept here, while Unity keeps only root objects (or
            // components on them) and just warns for others.
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type t) { return FindObjectsOfType(t).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type t)
        {
            var r = new List<Object>();
            foreach (var go in GameObject.all.ToArray())
            {
                // Only live GameObjects and their components are searched, while Unity's
                // FindObjectsOfType also returns other loaded objects of the type, such as
                // materials.
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (t.IsInstanceOfType(go)) r.Add(go);
                foreach (var c in go.components)
                    if (t.IsInstanceOfType(c)) r.Add(c);
            }
            return r.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, null, null, false); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, position, rotation, true); }

        static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot, bool worldStays)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.id = ++nextId;
                copy.objName = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component c) CopyFields(c, (Component)kv.Value, map);
            Transform rt = root.transform;
            if (parent != null) rt.SetParent(parent, false);
            if (pos == null && (parent == null || worldStays)) { pos = srcGo.transform.position; rot = srcGo.transform.rotation; }
            if (pos != null) { rt.position = pos.Value; rt.rotation = rot.Value; }
            foreach (GameObject g in map.Values.OfType<GameObject>()) g.building = false;
            GameObject.all.AddRange(map.Values.OfType<GameObject>());
            root.RefreshActive();
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, true);
            go.tag = src.tag; go.layer = src.layer; go.activeSelfField = src.activeSelf;
            map[src] = go;
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            map[src.transform] = go.transform;
            foreach (var c in src.components)
                if (!(c is Transform)) map[c] = go.AddComponentOnly(c.GetType());
            foreach (Transform ch in src.transform.children)
            {
                var cg = CloneTree(ch.gameObject, map);
                cg.transform.parentField = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] CopyableFields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (Type x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(Behaviour) && x != typeof(Component) && x != typeof(Transform); x = x.BaseType)
            {
                bool engine = x.Namespace != null && x.Namespace.StartsWith("UnityEngine");
                foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || !engine && f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
                }
            }
            return fieldCache[t] = list.ToArray();
        }

        // As Unity's serializer does for a new script: serialized strings are "", arrays and lists empty, never null.
        internal static void SerializerDefaults(Component c)
        {
            if (!(c is MonoBehaviour) || c.GetType().Namespace?.StartsWith("UnityEngine") == true) return;
            foreach (var f in CopyableFields(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType == typeof(string)) f.SetValue(c, "");
                else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Transform st)
            {
                var dt = (Transform)dst;
                dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
                if (st is RectTransform sr && dt is RectTransform dr)
                { dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta; dr.anchoredPosition = sr.anchoredPosition; }
                return;
            }
            if (src is Behaviour sb) ((Behaviour)dst).enabledField = sb.enabledField;
            foreach (var f in CopyableFields(src.GetType()))
                if (!(f.GetValue(src) is Delegate)) f.SetValue(dst, Remap(f.GetValue(src), map));
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object Remap(object v, Dictionary<Object, Object> map, int depth = 0)
        {
            if (v is Object o) return o != null && map.TryGetValue(o, out var m) ? m : v;
            if (v is Delegate) return null;
            // Beyond depth 8 the value is handed back shared with the original instead of copied,
            // while Unity's serializer stops at a depth limit of 10.
            if (v == null || v is string || v is byte[] || depth > 8) return v;
            Type t = v.GetType();
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) if (!(e is Delegate)) nl.Add(Remap(e, map, depth + 1));
                return nl;
            }
            bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
            bool serializable = t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
            if (!t.IsClass || !(engine || serializable)) return v;
            var copy = memberwiseClone.Invoke(v, null);
            for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
                foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, Remap(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }

    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }
}
