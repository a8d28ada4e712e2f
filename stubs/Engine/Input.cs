// Stands in for the game engine's input (UnityEngine.Input, KeyCode): the host presses keys and moves the
// mouse through Host; the changes take effect at the start of the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The engine's key codes (same values).</summary>
    public enum KeyCode
    {
        Backspace = 8, Return = 13, Escape = 27, Space = 32,
        Alpha1 = 49, Alpha2, Alpha3, Alpha4,
        A = 97, C = 99, D = 100, F = 102, P = 112, Q = 113, S = 115, W = 119, X = 120, Z = 122,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly List<(KeyCode key, bool pressed)> pending = new List<(KeyCode, bool)>();
        static Vector3 pendingMouse;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>True only on the frame the key went down.</summary>
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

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
