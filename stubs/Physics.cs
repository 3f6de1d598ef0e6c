// Stand-in for the engine's (UnityEngine) physics: rigidbodies, axis-aligned collider boxes,
// the character controller and ray casts against the boxes.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        internal bool asleep;

        public void Sleep()
        {
            asleep = true;
            velocity = new Vector3(0, 0, 0);
            angularVelocity = new Vector3(0, 0, 0);
        }

        public void WakeUp()
        {
            asleep = false;
        }
    }

    // A box of the given size round the object's position, not turned with it.
    public class Collider : Component
    {
        public Vector3 size;
        public bool isTrigger;

        Vector3 min => transform.position - size * 0.5f;
        Vector3 max => transform.position + size * 0.5f;

        internal bool Overlaps(Collider other)
        {
            Vector3 lo = min, hi = max, otherLo = other.min, otherHi = other.max;
            return lo.x < otherHi.x && otherLo.x < hi.x && lo.y < otherHi.y && otherLo.y < hi.y && lo.z < otherHi.z && otherLo.z < hi.z;
        }

        internal bool Holds(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            return p.x > lo.x && p.x < hi.x && p.y > lo.y && p.y < hi.y && p.z > lo.z && p.z < hi.z;
        }

        // Distance along the unit direction at which the ray enters the box, or infinity.
        internal float Entry(Vector3 origin, Vector3 direction)
        {
            float near = 0f;
            float far = float.PositiveInfinity;
            float[] o = { origin.x, origin.y, origin.z };
            float[] d = { direction.x, direction.y, direction.z };
            Vector3 boxLo = min, boxHi = max;
            float[] lo = { boxLo.x, boxLo.y, boxLo.z };
            float[] hi = { boxHi.x, boxHi.y, boxHi.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return float.PositiveInfinity;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i];
                float t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : float.PositiveInfinity;
        }
    }

    public class CharacterController : Collider
    {
        public void Move(Vector3 motion)
        {
            transform.position = transform.position + motion;
        }
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public static class Physics
    {
        // The nearest box that the ray enters within maxDistance; a box holding the origin is passed over.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            float length = Vector3.Distance(direction, new Vector3(0, 0, 0));
            Vector3 unit = direction * (1f / length);
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (Collider box in Engine.Colliders())
            {
                if (!box.Holds(origin))
                {
                    hitInfo.distance = Math.Min(hitInfo.distance, box.Entry(origin, unit));
                }
            }
            return hitInfo.distance <= maxDistance;
        }
    }
}
