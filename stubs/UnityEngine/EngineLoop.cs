// Stand-in for Unity's player loop (UnityEngine): working replacement, written for this headless build.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal sealed class Invocation { public MonoBehaviour owner; public string method; public float at, rate; public int frame; }
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();

        public static bool QuitRequested { get; internal set; }

        internal static void ScheduleDestroy(Object o, float delay) { destroys.Add(new KeyValuePair<Object, float>(o, Time.time + delay)); }

        static void Each(string message)
        {
            foreach (var mb in MonoBehaviour.all.ToArray())
                if (mb.live && mb.started && !mb.destroyed) mb.Message(message);
        }

        public static void Frame()
        {
            foreach (var mb in MonoBehaviour.all.ToArray())
                if (!mb.destroyed && !mb.gameObject.building && mb.gameObject.activeInHierarchy && (!mb.awoken || mb.live != mb.enabled)) mb.Refresh();
            for (int n = 0; n < MonoBehaviour.all.Count; n++)
                if (MonoBehaviour.all[n] is var mb && mb.live && !mb.started && !mb.destroyed) { mb.started = true; mb.Message("Start"); }
            // No FixedUpdate is sent in this loop, unlike Unity's, which runs it before Update.
            Each("Update");
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.Ready) c.Step();
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || i.at > Time.time || i.frame >= Time.frameCount) continue;
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.rate > 0f) { i.at += i.rate; i.frame = Time.frameCount; } else invokes.Remove(i);
                i.owner.Message(i.method);
            }
            Each("LateUpdate");
            // OnGUI is sent once per frame here; Unity calls it several times per frame, once for
            // each GUI event such as Layout and Repaint.
            Each("OnGUI");
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.AtEndOfFrame) c.Step();
            foreach (var d in destroys.ToArray())
                if (d.Value <= Time.time) { destroys.Remove(d); d.Key.DestroyNow(); }
            Time.frameCount++;
            // Each frame moves game time forward by timeScale/30 and unscaled time by 1/30, a
            // fixed step, where Unity uses the real length of the frame.
            Time.t += (double)Time.timeScale / 30;
            Time.ut += 1.0 / 30;
        }

        public static void Run(float seconds)
        {
            double end = Time.ut + seconds - 0.5 / 30;
            while (Time.ut < end) Frame();
        }

        public static void Quit()
        {
            foreach (var mb in MonoBehaviour.all.ToArray())
                if (!mb.destroyed && mb.gameObject.activeInHierarchy) mb.Message("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static void Reset()
        {
            for (int i = 0; i < 5 && GameObject.all.Count > 0; i++)
                foreach (var g in GameObject.all.ToArray()) g.DestroyNow();
            GameObject.all.Clear();
            MonoBehaviour.all.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            Time.Reset();
            Random.rng = new System.Random(12345);
            QuitRequested = false;
            PlayerPrefs.Reload();
            Input.Reset();
            GUI.Reset();
            UnityEngine.SceneManagement.SceneManager.Reset();
        }
    }
}
