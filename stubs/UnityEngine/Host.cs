// Stand-in for the Unity engine: the host's part that Unity's API lacks.
// It starts a scene, steps frames, takes input from outside, and keeps prefabs and resources out of the running scene.
using System.Collections.Generic;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine
{
    public static class Host
    {
        // One frame, in real seconds.
        public const float m_flFrameTime = 0.02f;

        private static List<GameObject> m_Objects = new List<GameObject>();
        private static List<(Object, float)> m_PendingDestroys = new List<(Object, float)>();

        public static bool QuitRequested => Application.m_bQuitRequested;

        // Destroys every object of the scene before, and starts time and input afresh.
        public static void NewScene()
        {
            foreach (GameObject obj in m_Objects.ToArray())
            {
                DestroyNow(obj);
            }
            m_PendingDestroys.Clear();
            Resources.m_Assets.Clear();

            foreach (InputDevice device in InputSystem.InputSystem.m_Devices.ToArray())
            {
                InputSystem.InputSystem.RemoveDevice(device);
            }
            Input.Reset();
            Time.Reset();
            Physics2D.Reset();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Application.m_bQuitRequested = false;
        }

        // One frame: time, input, Start for new behaviours, physics, Update, then the destroys that are due.
        public static void Step()
        {
            Time.Advance(m_flFrameTime);
            Input.NextFrame();
            InputSystem.InputSystem.NextFrame();

            List<MonoBehaviour> behaviours = SceneObjects<MonoBehaviour>();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.m_bStarted && behaviour)
                {
                    behaviour.m_bStarted = true;
                    behaviour.Call("Start");
                }
            }

            Physics2D.Simulate(Time.deltaTime);

            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour)
                {
                    behaviour.Call("Update");
                }
            }

            for (int i = 0; i < m_PendingDestroys.Count; ++i)
            {
                if (m_PendingDestroys[i].Item2 <= Time.time)
                {
                    Object obj = m_PendingDestroys[i].Item1;
                    m_PendingDestroys.RemoveAt(i--);
                    DestroyNow(obj);
                }
            }
        }

        // The keys and mouse buttons held from the next frame on; all others are up.
        public static void HoldKeys(IEnumerable<KeyCode> keys)
        {
            Input.m_HeldKeys = new HashSet<KeyCode>(keys);
        }

        public static void SetMousePosition(Vector3 position)
        {
            Input.mousePosition = position;
        }

        public static void SetControl(ButtonControl control, float flValue)
        {
            control.m_flValue = flValue;
        }

        public static void SetControl(StickControl control, Vector2 vecValue)
        {
            control.m_vecValue = vecValue;
        }

        // Keeps the object and its children out of the running scene, as a template for Instantiate.
        public static GameObject MakePrefab(GameObject obj)
        {
            obj.m_bIsPrefab = true;
            return obj;
        }

        public static void AddResource(string strPath, Object asset)
        {
            Resources.m_Assets[strPath] = asset;
        }

        internal static void Register(GameObject obj)
        {
            m_Objects.Add(obj);
        }

        internal static void QueueDestroy(Object obj, float flTime)
        {
            m_PendingDestroys.Add((obj, flTime));
        }

        internal static List<T> SceneObjects<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject obj in m_Objects)
            {
                if (!InScene(obj))
                {
                    continue;
                }
                if (obj is T foundObject)
                {
                    found.Add(foundObject);
                }
                foreach (Component component in obj.m_Components)
                {
                    if (component is T foundComponent)
                    {
                        found.Add(foundComponent);
                    }
                }
            }
            return found;
        }

        private static bool InScene(GameObject obj)
        {
            Transform root = obj.transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            return !root.gameObject.m_bIsPrefab;
        }

        // OnDestroy is called only for what was in the scene, as Unity does not call it on prefab assets.
        private static void DestroyNow(Object obj)
        {
            if (obj.m_bDestroyed)
            {
                return;
            }

            if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour && InScene(component.gameObject))
                {
                    behaviour.Call("OnDestroy");
                }
                component.gameObject.m_Components.Remove(component);
                component.m_bDestroyed = true;
                return;
            }

            GameObject gameObject = (GameObject)obj;
            foreach (Component attached in gameObject.m_Components.ToArray())
            {
                if (!(attached is Transform))
                {
                    DestroyNow(attached);
                }
            }
            foreach (Transform child in gameObject.transform.m_Children.ToArray())
            {
                DestroyNow(child.gameObject);
            }
            gameObject.transform.Detach();
            gameObject.transform.m_bDestroyed = true;
            gameObject.m_bDestroyed = true;
            m_Objects.Remove(gameObject);
        }
    }
}
