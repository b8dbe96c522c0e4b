// Stand-in for Unity's Animator, AnimatorStateInfo, AnimatorClipInfo, AnimationClip and AnimationCurve: working replacement (parameters and the played state held; curves evaluate for real; nothing animates), written for this headless build.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate }
    public enum AvatarTarget { Root }

    public struct MatchTargetWeightMask
    {
        public Vector3 positionXYZWeight;
        public float rotationWeight;
        public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight) { this.positionXYZWeight = positionXYZWeight; this.rotationWeight = rotationWeight; }
    }

    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public struct AnimatorStateInfo
    {
        internal int nameHash;
        public int shortNameHash { get { return nameHash; } }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) { return nameHash != 0 && nameHash == Animator.StringToHash(name); }
    }

    // States have no clips: each state lasts clipLength seconds of game time (normalizedTime counts up from the Play call).
    public class Animator : Behaviour
    {
        const float clipLength = 1f;
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        int state;
        string stateName;
        float startTime;

        public float speed = 1f;
        public AnimatorCullingMode cullingMode;
        /// <summary>
        /// Always zero here; Unity's Animator gives the root motion moved during the last frame.
        /// </summary>
        public Vector3 deltaPosition { get { return Vector3.zero; } }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name ?? "") h = (h ^ c) * 16777619;
                return h;
            }
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            this.stateName = stateName;
            state = StringToHash(stateName);
            startTime = Time.time - (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * clipLength);
        }
        /// <summary>
        /// The state is switched at once and transitionDuration is ignored, whereas Unity blends
        /// the two states over that time.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }

        // Any state may be played: the controller's states are not known here.
        public bool HasState(int layerIndex, int stateID) { return true; }

        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { nameHash = state, length = clipLength, normalizedTime = (Time.time - startTime) * speed / clipLength };
        }
        // Transitions finish at once: there is never a next state.
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (stateName == null) return new AnimatorClipInfo[0];
            return new[] { new AnimatorClipInfo { clip = new AnimationClip { name = stateName, length = clipLength } } };
        }

        /// <summary>
        /// Does nothing here; Unity moves the chosen body part toward the target during the given
        /// stretch of normalized time.
        /// </summary>
        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime) { }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        // Cubic Hermite between keys, clamped outside them.
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }
}
