// Stand-in for the Unity engine: Object, the base of all that the engine owns.
// A destroyed object compares equal to null and converts to false, as in Unity.
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_bDestroyed;

        public string name { get; set; }

        public static GameObject Instantiate(GameObject original)
        {
            return original.Clone(null);
        }

        // Destroyed at the end of the frame, or once t seconds of game time have passed.
        public static void Destroy(Object obj, float t = 0.0f)
        {
            if (obj)
            {
                Host.QueueDestroy(obj, Time.time + t);
            }
        }

        // Every live object of that type in the running scene.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Host.SceneObjects<T>().ToArray();
        }

        public static implicit operator bool(Object obj)
        {
            return !(obj is null) && !obj.m_bDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (!a || !b)
            {
                return !a && !b;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object obj && this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
