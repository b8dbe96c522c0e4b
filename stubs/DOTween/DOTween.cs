// Stands in for DOTween (DG.Tweening, Demigiant): working replacement. Tweens move their value over game time
// (Time.deltaTime, Out-Quad ease as DOTween's default), driven from a hidden MonoBehaviour's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LogBehaviour
    {
        ErrorsOnly
    }

    public static class DOTween
    {
        /// <summary>
        /// Ignores all three arguments in this stub; DOTween's Init applies them as its recycling,
        /// safe-mode and logging settings.
        /// </summary>
        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour)
        {
        }

        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return TweenRunner.Add(new Tweener(null, getter, setter, endValue, duration));
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return TweenRunner.Add(new Tweener(target, () => target.localPosition, v => target.localPosition = v, endValue, duration));
        }
    }

    public class Tweener
    {
        readonly UnityEngine.Object target;
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Vector3 endValue;
        readonly float duration;
        Vector3 from, to;
        float elapsed;
        bool started, paused, relative;
        TweenCallback onComplete;

        internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
        }

        public Tweener SetRelative()
        {
            relative = true;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public void Pause()
        {
            paused = true;
        }

        // Returns false once the tween is finished (or its target destroyed) and must be dropped.
        internal bool Step(float dt)
        {
            if (!ReferenceEquals(target, null) && target == null)
                return false;
            if (paused)
                return true;
            if (!started)
            {
                started = true;
                from = getter();
                to = relative ? from + endValue : endValue;
            }
            elapsed += dt;
            float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
            setter(from + (to - from) * (t * (2f - t)));
            if (t < 1f)
                return true;
            if (onComplete != null)
                onComplete();
            return false;
        }
    }

    internal class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        readonly List<Tweener> tweens = new List<Tweener>();

        internal static Tweener Add(Tweener tween)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            instance.tweens.Add(tween);
            return tween;
        }

        void Update()
        {
            foreach (Tweener tween in tweens.ToArray())
            {
                if (!tween.Step(Time.deltaTime))
                    tweens.Remove(tween);
            }
        }
    }
}
