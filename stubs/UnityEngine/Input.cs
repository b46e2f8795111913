// Stand-in for the Unity engine: input. The host says what happened, and it holds for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Backspace, Escape, Q, Question, UpArrow, DownArrow, RightArrow, LeftArrow
    }

    public enum TouchPhase
    {
        Began, Ended, Canceled
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        private static bool mouseDown, mouseUp;
        private static Touch? touch;

        /// <summary>
        /// Moved only by the host's click, unlike Unity, where it follows the pointer every frame.
        /// </summary>
        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => touch == null ? 0 : 1;
        /// <summary>
        /// The index is ignored and only one touch is held, unlike Unity, which keeps several.
        /// </summary>
        public static Touch GetTouch(int index) => touch.Value;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);

        // The host's side.
        public static void KeyDown(KeyCode key) => keysDown.Add(key);
        public static void KeyUp(KeyCode key) => keysUp.Add(key);
        public static void MouseDown(Vector3 position)
        {
            mousePosition = position;
            mouseDown = true;
        }
        public static void MouseUp() => mouseUp = true;
        public static void SetTouch(Vector2 position, TouchPhase phase) => touch = new Touch { position = position, phase = phase };

        internal static void EndFrame()
        {
            keysDown.Clear();
            keysUp.Clear();
            mouseDown = mouseUp = false;
            touch = null;
        }
    }
}
