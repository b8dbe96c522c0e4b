// Stand-in for Unity's Input, KeyCode, Touch and TouchPhase: working replacement fed by the start's commands (Input.SimulateKey, taps), written for this headless build.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // A simulated press is down on the next frame (GetKeyDown/GetKey), and up on the frame after (GetKeyUp).
    // A tap is a touch at the screen centre (Began on the next frame, Ended on the frame after) and, as on a device, mouse button 0 with it.
    // A held touch (the start's hold) stays Stationary after Began until it is released: Ended on the next frame.
    public static class Input
    {
        static readonly Dictionary<KeyCode, int> pressed = new Dictionary<KeyCode, int>();
        static bool held;

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return touches.Length; } }
        public static Touch[] touches
        {
            get
            {
                int f = Frame(KeyCode.Mouse0);
                if (held && Time.frameCount > f) return new[] { new Touch { position = mousePosition, phase = TouchPhase.Stationary } };
                if (Time.frameCount != f && Time.frameCount != f + 1) return new Touch[0];
                return new[] { new Touch { position = mousePosition, phase = Time.frameCount == f ? TouchPhase.Began : TouchPhase.Ended } };
            }
        }
        public static Touch GetTouch(int index)
        {
            var t = touches;
            if (index < 0 || index >= t.Length) throw new System.ArgumentException("Index out of bounds.");
            return t[index];
        }

        internal static void Reset() { pressed.Clear(); mousePosition = Vector3.zero; held = false; }
        public static void SimulateKey(KeyCode key) { pressed[key] = Time.frameCount; }
        internal static void SimulateTouch()
        {
            mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            SimulateKey(KeyCode.Mouse0);
        }
        internal static void HoldTouch() { SimulateTouch(); held = true; }
        internal static void ReleaseTouch() { held = false; pressed[KeyCode.Mouse0] = Time.frameCount - 1; }

        static int Frame(KeyCode key) { return pressed.TryGetValue(key, out int f) ? f : -10; }
        public static bool GetKey(KeyCode key) { return Frame(key) == Time.frameCount; }
        public static bool GetKeyDown(KeyCode key) { return Frame(key) == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { return Frame(key) + 1 == Time.frameCount; }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
    }
}
