// Stand-in for Unity's Input, KeyCode and Cursor: device state that the host sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
        public static bool visible { get; set; } = true;
    }

    // Names are KeyCode names ("P", "Escape", "Mouse0") and button names ("Fire1", "Jump").
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>();
        static readonly HashSet<string> down = new HashSet<string>();
        static readonly HashSet<string> pressed = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static float scroll;

        // Host side.
        public static void Press(string name)
        {
            held.Add(name);
            down.Add(name);
            pressed.Add(name);
        }

        public static void Hold(string name)
        {
            if (held.Add(name)) down.Add(name);
            pressed.Remove(name);
        }

        public static void Release(string name)
        {
            held.Remove(name);
            pressed.Remove(name);
        }

        public static void SetAxis(string name, float value) => axes[name] = value;

        public static void SetScroll(float y) => scroll = y;

        internal static void Reset()
        {
            held.Clear();
            axes.Clear();
            EndFrame();
        }

        internal static void EndFrame()
        {
            down.Clear();
            foreach (var name in pressed) held.Remove(name);
            pressed.Clear();
            scroll = 0f;
        }

        // Game side.
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        /// <summary>
        /// GetAxisRaw returns the same unsmoothed host value as GetAxis. Unknown axis or button
        /// names give 0 or false, whereas Unity's GetAxis can smooth input and Unity throws
        /// ArgumentException for names that are not set up.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
        public static bool GetKeyDown(KeyCode key) => down.Contains(key.ToString());
        public static bool GetMouseButton(int button) => held.Contains("Mouse" + button);
        public static Vector2 mouseScrollDelta => new Vector2(0f, scroll);
    }
}
