// Stand-in for the Unity engine: GameObject, a named bag of components with a Transform.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal bool m_bIsPrefab;

        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.Register(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in m_Components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }

        private void Attach(Component component)
        {
            component.gameObject = this;
            m_Components.Add(component);
        }

        // A copy of this object, its components and its children; only the root's name is marked as a clone, as in Unity.
        internal GameObject Clone(Transform parent)
        {
            GameObject clone = new GameObject(parent == null ? name + "(Clone)" : name);
            clone.transform.CopyLocal(transform, parent);

            foreach (Component component in m_Components)
            {
                if (!(component is Transform))
                {
                    clone.Attach(component.Clone());
                }
            }

            foreach (Transform child in transform.m_Children.ToArray())
            {
                child.gameObject.Clone(clone.transform);
            }
            return clone;
        }
    }
}
