// Stand-in for the Unity engine: Component and MonoBehaviour.
// A behaviour's Start, Update and OnDestroy are found by name, private or not, as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component Clone()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class MonoBehaviour : Component
    {
        private static Dictionary<(Type, string), MethodInfo> m_Methods = new Dictionary<(Type, string), MethodInfo>();

        internal bool m_bStarted;

        internal void Call(string strMethod)
        {
            MethodInfo method;
            if (!m_Methods.TryGetValue((GetType(), strMethod), out method))
            {
                method = GetType().GetMethod(strMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                m_Methods[(GetType(), strMethod)] = method;
            }
            // An exception is logged and the frame goes on, as in Unity.
            try
            {
                method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception error)
            {
                Debug.LogError(error);
            }
        }

        // A new instance with the public fields copied, as Unity's serialisation does; private state starts afresh.
        internal override Component Clone()
        {
            Component clone = (Component)Activator.CreateInstance(GetType());
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                field.SetValue(clone, field.GetValue(this));
            }
            return clone;
        }
    }
}
