// Stand-in for the Unity engine's Input, Touch, TouchPhase and KeyCode (not the engine): what the host set for this frame; the setters are stand-in only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }

        public Touch(Vector2 position, TouchPhase phase) : this()
        {
            this.position = position;
            this.phase = phase;
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        Alpha1 = 49, Alpha2, Alpha3,
        H = 104,
        N = 110,
        R = 114,
        T = 116,
        Y = 121,
        RightArrow = 275, LeftArrow,
        LeftControl = 306
    }

    public static class Input
    {
        private sealed class State
        {
            public Touch[] touches = new Touch[0];
            public readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
            public readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
            public readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        }

        // "next" is what the host sets for the coming frame; "now" is the frame being run.
        private static State next = new State();
        private static State now = new State();
        private static Vector3 lastMousePosition;

        // Setters write to the frame being run while the Engine's Step hooks run
        // (pointer dispatch), otherwise to the next frame.
        private static State Target => Engine.inputLive ? now : next;

        public static void SetTouches(params Touch[] touches)
        {
            Target.touches = touches ?? new Touch[0];
            if (Engine.inputLive && now.touches.Length > 0)
            {
                lastMousePosition = now.touches[0].position;
            }
        }

        public static void SetKeyDown(KeyCode key) => Target.keysDown.Add(key);
        public static void SetKeyUp(KeyCode key) => Target.keysUp.Add(key);

        // Engine: the frame begins (what was set becomes current) / ends (cleared).
        internal static void BeginFrame()
        {
            now = next;
            next = new State();
            if (now.touches.Length > 0)
            {
                lastMousePosition = now.touches[0].position;
            }
        }

        internal static void EndFrame()
        {
            now = new State();
        }

        internal static void Reset()
        {
            next = new State();
            now = new State();
            lastMousePosition = Vector3.zero;
        }

        public static Touch[] touches => (Touch[])now.touches.Clone();
        public static int touchCount => now.touches.Length;
        public static Touch GetTouch(int index) => now.touches[index];

        // Follows touch 0 (stays where it was last).
        public static Vector3 mousePosition => lastMousePosition;

        public static bool GetMouseButtonDown(int button) =>
            button == 0 && now.touches.Length > 0 && now.touches[0].phase == TouchPhase.Began;

        public static bool GetMouseButton(int button) =>
            button == 0 && now.touches.Length > 0
            && now.touches[0].phase != TouchPhase.Ended && now.touches[0].phase != TouchPhase.Canceled;

        public static bool GetMouseButtonUp(int button) =>
            button == 0 && now.touches.Length > 0 && now.touches[0].phase == TouchPhase.Ended;

        public static bool GetKeyDown(KeyCode key) => now.keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => now.keysUp.Contains(key);

        public static bool anyKeyDown => now.keysDown.Count > 0 || GetMouseButtonDown(0);

        public static float GetAxis(string axisName) => now.axes.TryGetValue(axisName, out float v) ? v : 0f;
    }
}
