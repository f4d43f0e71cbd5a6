// Stand-in for the Unity engine (not Unity's code): mouse and touch input, set by the driver.
namespace UnityEngine
{
    public struct Touch
    {
        internal Touch(Vector2 at) { position = at; }
        public Vector2 position { get; }
    }

    public static class Input
    {
        static Vector3 s_MousePosition;
        static bool s_Down, s_Held, s_Up;

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
        public static bool GetMouseButton(int button) { return button == 0 && s_Held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }

        /// A press is one touch while it is held, where the pointer is.
        public static int touchCount { get { return s_Held ? 1 : 0; } }
        public static Touch[] touches { get { return s_Held ? new[] { new Touch(s_MousePosition) } : new Touch[0]; } }

        internal static void Press(Vector2 at) { s_MousePosition = at; s_Down = true; s_Held = true; s_Up = false; }
        internal static void Hold(Vector2 at) { s_MousePosition = at; s_Down = false; s_Held = true; s_Up = false; }
        internal static void Release(Vector2 at) { s_MousePosition = at; s_Down = false; s_Held = false; s_Up = true; }

        /// Button-down and button-up last one frame.
        internal static void EndFrame() { s_Down = false; s_Up = false; }

        internal static void Reset()
        {
            s_MousePosition = Vector3.zero;
            s_Down = s_Held = s_Up = false;
        }
    }
}
