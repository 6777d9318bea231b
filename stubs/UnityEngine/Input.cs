// Stand-in for the Unity engine: the old Input class, keys and mouse buttons by KeyCode.
// The host says which keys are held; down and up are the changes since the frame before.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        A,
        D,
        E,
        F,
        S,
        W,
        Space,
        LeftArrow,
        RightArrow,
        LeftControl,
        Escape,
        Mouse0,
        Mouse1
    }

    public static class Input
    {
        internal static HashSet<KeyCode> m_HeldKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> m_ThisFrame = new HashSet<KeyCode>();
        private static HashSet<KeyCode> m_LastFrame = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) => m_ThisFrame.Contains(key);
        public static bool GetKeyDown(KeyCode key) => m_ThisFrame.Contains(key) && !m_LastFrame.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !m_ThisFrame.Contains(key) && m_LastFrame.Contains(key);

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        internal static void NextFrame()
        {
            m_LastFrame = m_ThisFrame;
            m_ThisFrame = new HashSet<KeyCode>(m_HeldKeys);
        }

        internal static void Reset()
        {
            m_HeldKeys.Clear();
            m_ThisFrame.Clear();
            m_LastFrame.Clear();
            mousePosition = new Vector3(0.0f, 0.0f, 0.0f);
        }
    }
}
