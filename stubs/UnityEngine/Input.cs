// Stand-in for the Unity engine's Input: keys, mouse button 0 and one touch, set by the start and the
// tests (SetPointer, PressKey) for the next frame and rolled on at the end of each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static bool pressed, pressedNow, releasedNow, moved;
        static Vector3 pointer;

        /// <summary>Stand-in only: from the next frame mouse button 0 and one touch follow this pointer.</summary>
        public static void SetPointer(Vector3 screenPosition, bool pressed)
        {
            moved |= pressed && Input.pressed && screenPosition != pointer;
            pressedNow |= pressed && !Input.pressed;
            releasedNow |= !pressed && Input.pressed;
            Input.pressed = pressed;
            pointer = screenPosition;
        }

        /// <summary>Stand-in only: the key is down for the next frame only.</summary>
        public static void PressKey(KeyCode key) { down.Add(key); }

        internal static void EndFrame()
        {
            down.Clear();
            pressedNow = releasedNow = moved = false;
        }

        internal static void Reset() { EndFrame(); pressed = false; pointer = Vector3.zero; }

        public static bool GetKey(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static bool GetMouseButton(int button) { return button == 0 && pressed; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && pressedNow; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && releasedNow; }
        public static Vector3 mousePosition { get { return pointer; } }

        public static Touch[] touches
        {
            get
            {
                if (!pressed && !releasedNow) return new Touch[0];
                TouchPhase phase = pressedNow ? TouchPhase.Began : releasedNow ? TouchPhase.Ended : moved ? TouchPhase.Moved : TouchPhase.Stationary;
                return new[] { new Touch { position = pointer, phase = phase } };
            }
        }
    }
}
