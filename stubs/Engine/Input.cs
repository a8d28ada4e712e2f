// Stands in for the game engine's input (UnityEngine.Input, KeyCode): the host presses keys and moves the
// mouse through Host; the changes take effect at the start of the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The engine's key codes (same values).</summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly List<(KeyCode key, bool pressed)> pending = new List<(KeyCode, bool)>();
        static Vector3 pendingMouse;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        /// <summary>True only on the frame the key went down.</summary>
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>"Horizontal": arrows left/right and A/D; "Vertical": arrows up/down and W/S; -1, 0 or 1.</summary>
        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Axis(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A);
                case "Vertical": return Axis(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);
                default: return 0f;
            }
        }

        /// <summary>No smoothing here: the same as GetAxisRaw.</summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);

        static float Axis(KeyCode plus1, KeyCode plus2, KeyCode minus1, KeyCode minus2)
        {
            float v = 0f;
            if (held.Contains(plus1) || held.Contains(plus2)) v += 1f;
            if (held.Contains(minus1) || held.Contains(minus2)) v -= 1f;
            return v;
        }

        internal static void Queue(KeyCode key, bool pressed) => pending.Add((key, pressed));
        internal static void QueueMouse(Vector3 position) => pendingMouse = position;

        /// <summary>
        /// Start of a frame: applies the queued changes in order; a second change of the same key
        /// waits for the next frame, so a press and release both show.
        /// </summary>
        internal static void BeginFrame()
        {
            down.Clear();
            up.Clear();
            mousePosition = pendingMouse;
            var changed = new HashSet<KeyCode>();
            int applied = 0;
            foreach (var (key, pressed) in pending)
            {
                if (changed.Contains(key)) break;
                applied++;
                if (pressed == held.Contains(key)) continue;
                changed.Add(key);
                if (pressed)
                {
                    held.Add(key);
                    down.Add(key);
                }
                else
                {
                    held.Remove(key);
                    up.Add(key);
                }
            }
            pending.RemoveRange(0, applied);
        }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            pending.Clear();
            mousePosition = pendingMouse = Vector3.zero;
        }
    }
}
