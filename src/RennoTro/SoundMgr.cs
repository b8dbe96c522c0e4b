// Plays the sound bundle's clips through AudioSources; the mute switches are kept in PlayerPrefs.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RennoTro
{
    public class SoundMgr : MonoSingleton<SoundMgr>
    {
        /// <summary>
        /// One clip list per effect type. SetSounds replaces the whole list, so a second call for
        /// the same type drops the earlier clips.
        /// </summary>
        Dictionary<ESOUND_TYPE, List<AudioClip>> sounds = new Dictionary<ESOUND_TYPE, List<AudioClip>>();
        Dictionary<EBGM_THEMA, List<AudioClip>> bgms = new Dictionary<EBGM_THEMA, List<AudioClip>>();
        /// <summary>
        /// Pool of effect AudioSources on this GameObject. It grows only when every existing source
        /// is playing, and sources are never removed.
        /// </summary>
        List<AudioSource> sources = new List<AudioSource>();
        AudioSource bgmSource;
        /// <summary>
        /// Name last passed to PlayBGM, kept even when no clip of that name was found.
        /// </summary>
        string curBgm = string.Empty;

        public void SetSounds(ESOUND_TYPE type, List<AudioClip> clips)
        {
            sounds[type] = clips;
        }

        public void SetThemeBGM(EBGM_THEMA thema, List<AudioClip> clips)
        {
            bgms[thema] = clips;
        }

        public static void PlaySound2D(ESOUND_TYPE type, string name, float pitch = 1f)
        {
            SoundMgr mgr = instance;
            List<AudioClip> clips;
            // Effects are skipped, not queued, when the manager is missing, "Sound_Mute" is 1, or
            // the type has no clip list.
            if (mgr == null || IsSoundMuted() || !mgr.sounds.TryGetValue(type, out clips))
                return;
            AudioClip clip = clips.Find(c => c != null && c.name == name);
            if (clip == null)
                return;
            // Reuses the first idle source. For example, with three sources all playing, a fourth
            // is added and stays in the pool for later calls.
            AudioSource source = mgr.sources.FirstOrDefault(s => !s.isPlaying);
            if (source == null)
            {
                source = mgr.gameObject.AddComponent<AudioSource>();
                mgr.sources.Add(source);
            }
            source.clip = clip;
            source.pitch = pitch;
            source.Play();
        }

        public static void StopSoundsByName(ESOUND_TYPE type, string name)
        {
            SoundMgr mgr = instance;
            if (mgr == null)
                return;
            // Checks each pooled source, idle or playing, and matches only on the clip's name.
            foreach (AudioSource source in mgr.sources)
                if (source.clip != null && source.clip.name == name)
                    source.Stop();
        }

        public static void PlayBGM(string name)
        {
            SoundMgr mgr = instance;
            if (mgr == null)
                return;
            if (mgr.bgmSource == null)
            {
                // The BGM source is created once, kept apart from the effect pool, and set to
                // loop.
                mgr.bgmSource = mgr.gameObject.AddComponent<AudioSource>();
                mgr.bgmSource.loop = true;
            }
            mgr.curBgm = name;
            // Searches every thema's list in dictionary order and takes the first clip with that
            // name. If none matches, the source gets a null clip and stays silent.
            AudioClip clip = mgr.bgms.Values.SelectMany(l => l).FirstOrDefault(c => c != null && c.name == name);
            mgr.bgmSource.clip = clip;
            // Mute is applied to the source instead of skipping Play. The track keeps running, so
            // SetBGM_Mute(false) makes it audible at once.
            mgr.bgmSource.mute = IsBGM_Muted();
            if (clip != null)
                mgr.bgmSource.Play();
        }

        public static string GetCurPlayingBgm()
        {
            return instance == null ? string.Empty : instance.curBgm;
        }

        public static void SetBGM_Volume(float volume)
        {
            if (instance != null && instance.bgmSource != null)
                instance.bgmSource.volume = volume;
        }

        public static bool IsBGM_Muted()
        {
            return PlayerPrefs.GetInt("BGM_Mute", 0) == 1;
        }

        public static void SetBGM_Mute(bool mute)
        {
            // PreSetInt saves PlayerPrefs immediately, and IsBGM_Muted reads the same key.
            UTIL.PreSetInt("BGM_Mute", mute ? 1 : 0);
            if (instance != null && instance.bgmSource != null)
                instance.bgmSource.mute = mute;
        }

        public static bool IsSoundMuted()
        {
            return PlayerPrefs.GetInt("Sound_Mute", 0) == 1;
        }

        public static void SetSoundMute(bool mute)
        {
            UTIL.PreSetInt("Sound_Mute", mute ? 1 : 0);
            // Muting stops every pooled effect source but leaves bgmSource alone. Unmuting
            // restarts nothing.
            if (mute && instance != null)
                foreach (AudioSource source in instance.sources)
                    source.Stop();
        }
    }
}
