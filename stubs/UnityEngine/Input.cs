// Stand-in for Unity's legacy Input class and KeyCode, over the one keyboard and mouse the host drives.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Mouse0 = 323, Mouse1,
    }

    public static class Input
    {
        // KeyCode to the Input System's key name: "a", "1", "space", "enter", "leftbutton".
        static string Name(KeyCode key) => key switch
        {
            >= KeyCode.Alpha0 and <= KeyCode.Alpha9 => ((char)key).ToString(),
            KeyCode.Return => "enter", KeyCode.Mouse0 => "leftbutton", KeyCode.Mouse1 => "rightbutton",
            _ => key.ToString().ToLowerInvariant(),
        };

        public static bool GetKey(KeyCode key) => InputState.IsHeld(Name(key));
        public static bool GetKeyDown(KeyCode key) => InputState.WasPressed(Name(key));
        public static Vector2 mouseScrollDelta => new Vector2(0f, InputState.s_scroll);

        public static float GetAxisRaw(string axisName) => axisName switch
        {
            "Mouse X" => InputState.s_delta.x,
            "Mouse Y" => InputState.s_delta.y,
            _ => throw new ArgumentException("Input Axis " + axisName + " is not setup."),
        };
    }

    // The one keyboard and mouse: the host queues events between frames; BeginFrame applies them.
    internal static class InputState
    {
        static readonly Queue<(int kind, string key, float x, float y)> s_events = new Queue<(int, string, float, float)>();
        static readonly HashSet<string> s_held = new HashSet<string>(), s_down = new HashSet<string>();
        internal static readonly List<InputActionMap> s_enabledMaps = new List<InputActionMap>();
        internal static readonly List<InputAction> s_checks = new List<InputAction>();
        internal static InputActionRebindingExtensions.RebindingOperation s_rebinding;
        internal static Vector2 s_delta;
        internal static float s_scroll;

        public static void Press(string key) => s_events.Enqueue((0, key, 0f, 0f));
        public static void Release(string key) => s_events.Enqueue((1, key, 0f, 0f));
        public static void MoveMouse(float dx, float dy) => s_events.Enqueue((2, null, dx, dy));
        public static void Scroll(float dy) => s_events.Enqueue((3, null, 0f, dy));

        internal static bool IsHeld(string key) => s_held.Contains(key.ToLowerInvariant());
        internal static bool WasPressed(string key) => s_down.Contains(key.ToLowerInvariant());

        public static void BeginFrame()
        {
            InputAction[] due = s_checks.ToArray();
            s_checks.Clear();
            foreach (InputAction a in due) if (a.enabled) a.Evaluate();
            while (s_events.Count > 0)
            {
                var e = s_events.Dequeue();
                if (e.kind == 2) { s_delta = new Vector2(s_delta.x + e.x, s_delta.y + e.y); continue; }
                if (e.kind == 3) { s_scroll += e.y; continue; }
                string key = e.key.ToLowerInvariant();
                InputControl control = InputControlPath.Resolve((key is "leftbutton" or "rightbutton" ? "Mouse/" : "Keyboard/") + e.key);
                if (e.kind == 0)
                {
                    if (!s_held.Add(key)) continue;
                    s_down.Add(key);
                    if (s_rebinding != null && s_rebinding.TryMatch(control)) continue;
                }
                else if (!s_held.Remove(key)) continue;
                foreach (InputActionMap map in s_enabledMaps.ToArray())
                    foreach (InputAction a in map.actions)
                        if (a.enabled && a.IsBoundTo(control)) a.Evaluate();
            }
        }

        public static void EndFrame()
        {
            s_down.Clear();
            s_delta = new Vector2(0f, 0f);
            s_scroll = 0f;
        }

        public static void Reset()
        {
            foreach (InputActionMap map in s_enabledMaps.ToArray()) map.Reset();
            s_enabledMaps.Clear();
            s_checks.Clear();
            s_events.Clear();
            s_held.Clear();
            s_rebinding = null;
            EndFrame();
        }
    }
}
