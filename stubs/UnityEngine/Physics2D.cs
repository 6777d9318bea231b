// Stand-in for the Unity engine: a small 2D physics of axis-aligned boxes.
// Rigidbody2D moves under gravity in fixed steps; its box is stopped by static, non-trigger boxes.
// Rays and overlaps pass over triggers, and rays that start inside a box do not hit it
// (Unity's queriesHitTriggers and queriesStartInColliders off).
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        private Vector2 m_vecForce;

        public Vector2 velocity;
        public float gravityScale = 1.0f;
        public float angularVelocity;
        public bool freezeRotation;

        // A force, spread over the next physics step (mass 1).
        public void AddForce(Vector2 force)
        {
            m_vecForce += force;
        }

        internal void Simulate(float flStep)
        {
            velocity += m_vecForce * flStep;
            velocity.y += Physics2D.m_flGravity * gravityScale * flStep;
            m_vecForce = new Vector2(0.0f, 0.0f);

            if (freezeRotation)
            {
                angularVelocity = 0.0f;
            }
            else
            {
                // The turn changes only the transform, and boxes keep their axis-aligned size; in
                // Unity a rotated body turns its collider.
                transform.eulerAngles = new Vector3(0.0f, 0.0f, transform.eulerAngles.z + angularVelocity * flStep);
            }

            MoveAlong(0, velocity.x * flStep);
            MoveAlong(1, velocity.y * flStep);
        }

        // Move on one axis; a box entered from that side pushes back and takes the velocity into it.
        private void MoveAlong(int iAxis, float flDelta)
        {
            Vector3 vecPosition = transform.position;
            vecPosition[iAxis] += flDelta;
            transform.position = vecPosition;

            Collider2D box = GetComponent<Collider2D>();
            if (box == null || box.isTrigger || flDelta == 0.0f)
            {
                return;
            }

            float flHalf = box.HalfSize[iAxis];
            float flPrevious = vecPosition[iAxis] - flDelta;
            foreach (Collider2D other in FindObjectsOfType<Collider2D>())
            {
                if (other == box || other.isTrigger || other.GetComponent<Rigidbody2D>() != null || !Physics2D.Overlaps(box, other))
                {
                    continue;
                }

                float flOtherCenter = ((Vector2)other.transform.position)[iAxis];
                float flOtherHalf = other.HalfSize[iAxis];
                if (flDelta < 0.0f && flPrevious - flHalf >= flOtherCenter + flOtherHalf - Physics2D.m_flContactSlop)
                {
                    vecPosition[iAxis] = flOtherCenter + flOtherHalf + flHalf;
                }
                else if (flDelta > 0.0f && flPrevious + flHalf <= flOtherCenter - flOtherHalf + Physics2D.m_flContactSlop)
                {
                    vecPosition[iAxis] = flOtherCenter - flOtherHalf - flHalf;
                }
                else
                {
                    // A box that the body already overlapped before this move is left overlapping;
                    // Unity's solver would push the two apart.
                    continue;
                }
                velocity[iAxis] = 0.0f;
                transform.position = vecPosition;
            }
        }
    }

    public struct ContactFilter2D
    {
    }

    public class Collider2D : Component
    {
        public bool isTrigger;

        internal virtual Vector2 HalfSize => new Vector2(0.0f, 0.0f);

        // How many non-trigger colliders overlap this one; as many as fit are put in results.
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            // contactFilter is never read, so no setting in it changes the results, unlike Unity,
            // which applies the filter.
            int iCount = 0;
            foreach (Collider2D other in FindObjectsOfType<Collider2D>())
            {
                if (iCount < results.Length && other != this && !other.isTrigger && Physics2D.Overlaps(this, other))
                {
                    results[iCount++] = other;
                }
            }
            return iCount;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1.0f, 1.0f);

        internal override Vector2 HalfSize
        {
            get
            {
                Vector3 vecScale = transform.lossyScale;
                return new Vector2(Mathf.Abs(size.x * vecScale.x) / 2.0f, Mathf.Abs(size.y * vecScale.y) / 2.0f);
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics2D
    {
        internal const float m_flGravity = -9.81f;
        internal const float m_flFixedDeltaTime = 0.02f;
        internal const float m_flContactSlop = 0.0001f;

        private static float m_flUnsimulatedTime;

        // The nearest non-trigger collider along the ray, within distance.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity)
        {
            Vector2 vecDir = direction.normalized;
            RaycastHit2D nearest = new RaycastHit2D();
            nearest.distance = distance;

            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (collider.isTrigger)
                {
                    continue;
                }

                Vector2 vecCenter = collider.transform.position;
                Vector2 vecHalf = collider.HalfSize;
                float flNear = 0.0f;
                float flFar = nearest.distance;
                bool bInside = true;
                bool bMissed = false;

                for (int iAxis = 0; iAxis < 2 && !bMissed; ++iAxis)
                {
                    float flMin = vecCenter[iAxis] - vecHalf[iAxis];
                    float flMax = vecCenter[iAxis] + vecHalf[iAxis];
                    bInside &= origin[iAxis] > flMin && origin[iAxis] < flMax;

                    if (Mathf.Abs(vecDir[iAxis]) < 1e-6f)
                    {
                        bMissed = origin[iAxis] < flMin || origin[iAxis] > flMax;
                        continue;
                    }

                    float flEnter = (flMin - origin[iAxis]) / vecDir[iAxis];
                    float flExit = (flMax - origin[iAxis]) / vecDir[iAxis];
                    flNear = Mathf.Max(flNear, Mathf.Min(flEnter, flExit));
                    flFar = Mathf.Min(flFar, Mathf.Max(flEnter, flExit));
                    bMissed = flNear > flFar;
                }

                if (!bInside && !bMissed)
                {
                    nearest.collider = collider;
                    nearest.distance = flNear;
                    nearest.point = origin + vecDir * flNear;
                }
            }
            return nearest;
        }

        internal static bool Overlaps(Collider2D a, Collider2D b)
        {
            Vector2 vecDistance = (Vector2)a.transform.position - (Vector2)b.transform.position;
            Vector2 vecReach = a.HalfSize + b.HalfSize;
            return Mathf.Abs(vecDistance.x) < vecReach.x - m_flContactSlop && Mathf.Abs(vecDistance.y) < vecReach.y - m_flContactSlop;
        }

        // Runs the fixed steps that the frame's game time covers, as Unity's fixed update does.
        internal static void Simulate(float flDeltaTime)
        {
            m_flUnsimulatedTime += flDeltaTime;
            while (m_flUnsimulatedTime >= m_flFixedDeltaTime - m_flContactSlop)
            {
                m_flUnsimulatedTime -= m_flFixedDeltaTime;
                foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
                {
                    body.Simulate(m_flFixedDeltaTime);
                }
            }
        }

        internal static void Reset()
        {
            m_flUnsimulatedTime = 0.0f;
        }
    }
}
