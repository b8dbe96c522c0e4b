// TomRunner.InGameManager: base of the in-game manager — its state machine (told to the in-game objects as OnStateChanged), the run's clock and the game hooks.
global using InGameManager = TomRunner.InGameManager;
using Tangent.Game;
using UnityEngine;

namespace TomRunner
{
    public abstract class InGameManager : MonoBehaviour
    {
        public enum STATE
        {
            NONE,
            INITIALIZED,
            LOBBY,
            START_INGAME,
            INGAME_PLAYING,
            GAME_END,
        }

        public static InGameManager Instance;

        STATE m_state = STATE.NONE;
        float m_playingStartTime;

        public bool isPlaying { get { return m_state == STATE.INGAME_PLAYING; } }

        public STATE GetState() { return m_state; }

        protected void SetState(STATE s)
        {
            // The clock starts on entering START_INGAME, not INGAME_PLAYING, so the elapsed time
            // includes the start phase.
            if (s == STATE.START_INGAME) m_playingStartTime = TimeManager.time;
            m_state = s;
            // The state is stored before the broadcast, so OnStateChanged handlers under this
            // object's root that call GetState already see the new state.
            transform.root.BroadcastMessage("OnStateChanged", s);
        }

        public float GetElapsedInGameTime()
        {
            // Outside START_INGAME and INGAME_PLAYING this gives 0, so after GAME_END the elapsed
            // time reads 0, not the run's length.
            return m_state == STATE.START_INGAME || m_state == STATE.INGAME_PLAYING ? TimeManager.time - m_playingStartTime : 0f;
        }

        public abstract void StartGame();
        public abstract void EndGame();
        public abstract void Pause(bool pause);
        public abstract void AddScore(float s);
    }
}
