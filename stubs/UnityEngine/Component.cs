// Stand-in for Unity's Component, Behaviour and MonoBehaviour (UnityEngine): working replacement, written for this headless build.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectField;
        public GameObject gameObject { get { return gameObjectField; } }
        public Transform transform { get { return gameObjectField?.transform; } }
        public override string name { get { return gameObjectField?.name; } set { gameObjectField.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public bool CompareTag(string t) { return gameObject.tag == t; }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type t) { return gameObject.GetComponent(t); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public void BroadcastMessage(string method, object value = null) { gameObject.BroadcastMessage(method, value); }

        internal override void DestroyNow()
        {
            // Destroying a Transform is silently ignored here; Unity refuses it with an error.
            if (destroyed || this is Transform) return;
            if (this is MonoBehaviour mb) mb.Teardown();
            gameObjectField.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour mb) mb.Refresh();
            }
        }
        public bool isActiveAndEnabled { get { return enabledField && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        internal bool awoken, live, started;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int args = 0)
        {
            if (methods.TryGetValue((type, name, args), out var m)) return m;
            for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(type, name, args)] = m;
        }

        internal object Call(MethodInfo m, object[] args = null)
        {
            try
            {
                var r = m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (r is IEnumerator e && !destroyed && gameObject.activeInHierarchy) StartCoroutine(e);
                return r;
            }
            catch (Exception ex) { Debug.LogException(ex); return null; }
        }
        internal void Message(string name, params object[] args)
        {
            var m = FindMethod(GetType(), name, args.Length);
            if (m != null) Call(m, args.Length == 0 ? null : args);
        }

        internal void Refresh()
        {
            if (destroyed || gameObject.building) return;
            if (!awoken && gameObject.activeInHierarchy) { awoken = true; Message("Awake"); }
            if (destroyed) return;
            bool want = enabledField && gameObject.activeInHierarchy;
            if (want == live) return;
            live = want;
            if (want) Message("OnEnable");
            else
            {
                if (!gameObject.activeInHierarchy) StopAllCoroutines();
                Message("OnDisable");
            }
        }

        internal void Teardown()
        {
            if (live) { live = false; Message("OnDisable"); }
            if (awoken) Message("OnDestroy");
            StopAllCoroutines();
            CancelInvoke();
            all.Remove(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? FindMethod(GetType(), methodName, 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return StartCoroutine((IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null), methodName);
        }
        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, methodName);
            EngineLoop.coroutines.Add(c);
            c.Step();
            return c;
        }
        public void StopCoroutine(IEnumerator routine) { Stop(c => c.root == routine); }
        public void StopCoroutine(Coroutine routine) { Stop(c => c == routine); }
        public void StopCoroutine(string methodName) { Stop(c => c.method == methodName); }
        public void StopAllCoroutines() { Stop(c => true); }
        void Stop(Func<Coroutine, bool> match)
        {
            foreach (var c in EngineLoop.coroutines.ToArray())
                if (c.owner == this && match(c)) c.Finish();
        }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.invokes.Add(new EngineLoop.Invocation { owner = this, method = methodName, at = Time.time + time, rate = repeatRate, frame = Time.frameCount });
        }
        public void CancelInvoke() { EngineLoop.invokes.RemoveAll(i => i.owner == this); }
        public void CancelInvoke(string methodName) { EngineLoop.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }
    }
}
