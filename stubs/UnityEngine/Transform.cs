// Stand-in for the Unity engine: Transform, in 2D (rotation about z only).
// World values go through the parents' position, rotation and scale; a new parent keeps the world position and rotation.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private Vector3 m_vecLocalPosition;
        private float m_flLocalAngle;
        private Transform m_Parent;

        internal List<Transform> m_Children = new List<Transform>();

        public Vector3 localScale { get; set; } = new Vector3(1.0f, 1.0f, 1.0f);

        public Vector3 localPosition
        {
            get => m_vecLocalPosition;
            set => m_vecLocalPosition = value;
        }

        public Vector3 position
        {
            get => m_Parent == null ? m_vecLocalPosition : m_Parent.TransformPoint(m_vecLocalPosition);
            set => m_vecLocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Vector3 eulerAngles
        {
            get => new Vector3(0.0f, 0.0f, ((WorldAngle % 360.0f) + 360.0f) % 360.0f);
            // Only the z angle is kept and x and y are dropped, unlike Unity, which applies all
            // three angles.
            set => m_flLocalAngle = value.z - (m_Parent == null ? 0.0f : m_Parent.WorldAngle);
        }

        /// <summary>
        /// The world position and angle are kept, but the local scale is left as it is, so the
        /// world scale can change, unlike Unity, which also adjusts the local scale to keep the
        /// world scale.
        /// </summary>
        public Transform parent
        {
            get => m_Parent;
            set
            {
                Vector3 vecPosition = position;
                float flAngle = WorldAngle;
                m_Parent?.m_Children.Remove(this);
                m_Parent = value;
                m_Parent?.m_Children.Add(this);
                position = vecPosition;
                eulerAngles = new Vector3(0.0f, 0.0f, flAngle);
            }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        private float WorldAngle => m_flLocalAngle + (m_Parent == null ? 0.0f : m_Parent.WorldAngle);

        internal Vector3 lossyScale
        {
            get
            {
                Vector3 vecParentScale = m_Parent == null ? new Vector3(1.0f, 1.0f, 1.0f) : m_Parent.lossyScale;
                return new Vector3(localScale.x * vecParentScale.x, localScale.y * vecParentScale.y, localScale.z * vecParentScale.z);
            }
        }

        private Vector3 TransformPoint(Vector3 vecPoint)
        {
            Vector3 vecScaled = new Vector3(vecPoint.x * localScale.x, vecPoint.y * localScale.y, vecPoint.z * localScale.z);
            Vector3 vecInParent = m_vecLocalPosition + Rotate(vecScaled, m_flLocalAngle);
            return m_Parent == null ? vecInParent : m_Parent.TransformPoint(vecInParent);
        }

        private Vector3 InverseTransformPoint(Vector3 vecPoint)
        {
            Vector3 vecInParent = m_Parent == null ? vecPoint : m_Parent.InverseTransformPoint(vecPoint);
            Vector3 vecRotated = Rotate(vecInParent - m_vecLocalPosition, -m_flLocalAngle);
            return new Vector3(Unscale(vecRotated.x, localScale.x), Unscale(vecRotated.y, localScale.y), Unscale(vecRotated.z, localScale.z));
        }

        private static float Unscale(float flValue, float flScale)
        {
            return flScale == 0.0f ? 0.0f : flValue / flScale;
        }

        private static Vector3 Rotate(Vector3 vec, float flDegrees)
        {
            float flRadians = flDegrees * Mathf.Deg2Rad;
            float flCos = (float)System.Math.Cos(flRadians);
            float flSin = (float)System.Math.Sin(flRadians);
            return new Vector3(vec.x * flCos - vec.y * flSin, vec.x * flSin + vec.y * flCos, vec.z);
        }

        internal void CopyLocal(Transform original, Transform parent)
        {
            m_vecLocalPosition = original.m_vecLocalPosition;
            m_flLocalAngle = original.m_flLocalAngle;
            localScale = original.localScale;
            m_Parent = parent;
            m_Parent?.m_Children.Add(this);
        }

        internal void Detach()
        {
            m_Parent?.m_Children.Remove(this);
            m_Parent = null;
        }
    }
}
