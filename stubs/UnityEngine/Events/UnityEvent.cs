// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction): working replacement, written for this headless build.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase<D> where D : System.Delegate
    {
        protected readonly List<D> calls = new List<D>();
        /// <summary>
        /// Unity also offers RemoveListener and RemoveAllListeners, which this stub lacks.
        /// </summary>
        public void AddListener(D call) { calls.Add(call); }
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
    }
}
