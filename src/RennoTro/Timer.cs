/*
 * Keeps a smoothed per-frame time step and pauses or resumes the game through Time.timeScale. Init
 * registers it with ListenerManager at WORLD priority so HandleEvent receives pause events. Update
 * measures real time between frames scaled by timeScale, and LateUpdate blends it with Unity's
 * smoothed delta.
 */
using UnityEngine;

namespace RennoTro
{
    public class Timer : MonoSingleton<Timer> , IListener
    {
        public float _DeltaTime;
        [SerializeField]private float _LastFrame;
        [SerializeField]private float _CurrentFrame;
        [SerializeField]private float _MyDelta;

        float curTimeScaleValue = 1.0f;

        bool IListener.HandleEvent(string eventName, object data)
        {
            if (eventName == "InGame_Pause")
            {
                if (Time.timeScale > 0.0f)
                {
                    // Saves the scale in force before pausing so unpause restores it; a pause
                    // arriving while already at 0 keeps the earlier saved value.
                    curTimeScaleValue = Time.timeScale;
                    SetTimeScale(0.0f);
                }
            }

            else if (eventName == "InGame_UnPause" ||
                     eventName == "InGamePause_SelectGiveUp"
            )
            {
                SetTimeScale(curTimeScaleValue);
            }
            return true;
        }


        public override void Init()
        {
            MonoSingleton<ListenerManager>.instance.AddListener(this, ListenerPriority.WORLD);
        }

        public void Reset()
        {
            _LastFrame = _CurrentFrame = Time.realtimeSinceStartup;
            _MyDelta = Time.smoothDeltaTime;
        }

        private void Update()
        {
            _CurrentFrame = Time.realtimeSinceStartup;
            _MyDelta = _CurrentFrame - _LastFrame;
            _MyDelta *= Time.timeScale;
            _LastFrame = _CurrentFrame;
        }

        public void LateUpdate()
        {
            // Counts Unity's smoothed delta twice and the measured delta once; 0.016, 0.016 and
            // 0.019 give about 0.017.
            _DeltaTime = (Time.smoothDeltaTime + Time.smoothDeltaTime + _MyDelta) * 0.33333f;
        }

        public static void SetTimeScale(float value)
        {
            Time.timeScale = value;
        }



		public static bool IsPause()
		{
			return Time.timeScale < 1 && MonoSingleton<TutorialMgr>.instance.GetCurTutorialInfo() == null;
		}
    }
}
