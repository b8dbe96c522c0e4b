// Stand-in for Unity's AudioSource, AudioClip and UnityEngine.Audio.AudioMixer: plain stand-in (values held, nothing played), written for this headless build.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute;
        // Nothing plays, so a clip ends as soon as it starts.
        public bool isPlaying { get { return false; } }
        public void Play() { }
        public void Stop() { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        internal AudioMixer(string name) { this.name = name; }
    }
}
