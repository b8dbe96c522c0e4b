// Tangent.Game.TimeManager: the in-game clock (Unity's scaled time minus the spans it was paused).
using UnityEngine;

namespace Tangent.Game
{
    public static class TimeManager
    {
        static bool s_paused;
        static float s_pauseStart;
        static float s_pausedTotal;
        /// <summary>
        /// A value of -1 means no automatic resume. The value is measured in real time, so it
        /// passes while the game is paused.
        /// </summary>
        static float s_resumeAt = -1f;

        static void CheckAutoResume()
        {
            if (s_resumeAt >= 0f && Time.realtimeSinceStartup >= s_resumeAt)
            {
                s_resumeAt = -1f;
                Resume();
            }
        }

        public static float deltaTime { get { CheckAutoResume(); return s_paused ? 0f : Time.deltaTime; } }
        /// <summary>
        /// While paused, the clock stays at the pause start, and every paused span is subtracted.
        /// For example, after a 3 s pause, a Time.time of 15 reads as 12.
        /// </summary>
        public static float time { get { CheckAutoResume(); return (s_paused ? s_pauseStart : Time.time) - s_pausedTotal; } }

        public static void Pause()
        {
            if (s_paused) return;
            s_paused = true;
            s_pauseStart = Time.time;
        }

        public static void Resume()
        {
            if (!s_paused) return;
            s_paused = false;
            s_pausedTotal += Time.time - s_pauseStart;
        }

        public static bool IsPaused() { CheckAutoResume(); return s_paused; }

        /// <summary>
        /// The resume is checked lazily, whenever deltaTime, time or IsPaused is read. If time is
        /// already paused, only the resume moment is set.
        /// </summary>
        public static void PauseAndResumeTime(float duration)
        {
            Pause();
            s_resumeAt = Time.realtimeSinceStartup + duration;
        }
    }
}
