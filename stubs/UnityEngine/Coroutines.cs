// Stand-in for Unity's coroutine and yield types (UnityEngine): working replacement, written for this headless build.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string method;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        float resumeAt;
        int frame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string method)
        {
            this.owner = owner; this.root = root; this.method = method;
            stack.Push(root);
        }

        internal void Finish() { done = true; EngineLoop.coroutines.Remove(this); }

        internal bool AtEndOfFrame { get { return wait is WaitForEndOfFrame; } }

        internal bool Ready
        {
            get
            {
                if (wait is WaitForEndOfFrame || frame >= Time.frameCount) return false;
                if (wait is WaitForSeconds) return Time.time >= resumeAt;
                if (wait is Coroutine c) return c.done;
                if (wait is AsyncOperation a) return a.isDone;
                if (wait is CustomYieldInstruction y) return !y.keepWaiting;
                return true;
            }
        }

        internal void Step()
        {
            while (!done)
            {
                if (owner.destroyed) { Finish(); return; }
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(); return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                wait = top.Current;
                frame = Time.frameCount;
                if (wait is IEnumerator e && !(wait is CustomYieldInstruction)) { stack.Push(e); continue; }
                if (wait is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// This is always true here, so a coroutine waiting on one resumes on the next frame; in
        /// Unity it stays false until the operation completes.
        /// </summary>
        public virtual bool isDone { get { return true; } }
        public int priority;
    }
}
