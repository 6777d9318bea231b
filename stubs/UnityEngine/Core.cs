// Stand-in for the Unity engine: Time, Application, Debug, Resources, Cursor and the inspector attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        private static double m_dTime;
        private static double m_dUnscaledTime;

        public static float timeScale = 1.0f;

        public static float time => (float)m_dTime;
        public static float unscaledTime => (float)m_dUnscaledTime;
        public static float deltaTime { get; private set; }

        // One frame of flUnscaledDelta real seconds, scaled into game time by timeScale.
        internal static void Advance(float flUnscaledDelta)
        {
            deltaTime = flUnscaledDelta * timeScale;
            m_dTime += deltaTime;
            m_dUnscaledTime += flUnscaledDelta;
        }

        internal static void Reset()
        {
            m_dTime = 0.0;
            m_dUnscaledTime = 0.0;
            deltaTime = 0.0f;
            timeScale = 1.0f;
        }
    }

    public static class Application
    {
        internal static bool m_bQuitRequested;

        public static void Quit()
        {
            // This only sets a flag for the host to read, and the process goes on until the host
            // stops; Unity's player would close.
            m_bQuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("error: " + message);

        // Lines are drawn in the editor's scene view, which there is none of here.
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return m_Assets.TryGetValue(path, out Object asset) ? asset : null;
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        /// <summary>
        /// Setting these only stores the value here; no system cursor is hidden or locked, unlike
        /// in Unity's player.
        /// </summary>
        public static bool visible = true;
        public static CursorLockMode lockState = CursorLockMode.None;
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class HideInInspectorAttribute : Attribute
    {
    }
}
