// Plain stand-in for the Unity engine's physics: colliders hold bounds, nothing falls or collides by itself.
using System;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags
    {
        None = 0,
        CollidedBelow = 4
    }

    public enum ForceMode
    {
        Force = 0
    }

    /// <summary>
    /// A shape for hits and triggers. Its bounds are zero-sized at the object's position until set.
    /// </summary>
    public class Collider : Component
    {
        private Vector3 _boundsOffset;
        private Vector3 _boundsSize;

        public bool enabled = true;
        public bool isTrigger;

        /// <summary>
        /// World-space box. Stand-in: settable; the box then moves with the object's position.
        /// </summary>
        public Bounds bounds
        {
            get { return new Bounds(transform.position + _boundsOffset, _boundsSize); }
            set
            {
                _boundsOffset = value.center - transform.position;
                _boundsSize = value.size;
            }
        }

        /// <summary>
        /// The Rigidbody on this object or the nearest parent, or null.
        /// </summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    /// <summary>
    /// Moves its transform on a flat ground at y 0: downward motion is stopped there.
    /// </summary>
    public class CharacterController : Collider
    {
        /// <summary>
        /// The motion of the last Move or SimpleMove per second.
        /// </summary>
        public Vector3 velocity { get; private set; }

        /// <summary>
        /// Moves by the motion; downward motion stops on the ground (then CollidedBelow).
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            CollisionFlags flags = CollisionFlags.None;
            if (motion.y < 0f && transform.position.y + motion.y <= 0f)
            {
                motion.y = -transform.position.y;
                flags = CollisionFlags.CollidedBelow;
            }
            Apply(motion);
            return flags;
        }

        /// <summary>
        /// Moves at the speed (units a second) along the ground for one frame.
        /// </summary>
        public bool SimpleMove(Vector3 speed)
        {
            Apply(new Vector3(speed.x, 0f, speed.z) * Time.deltaTime);
            return true;
        }

        private void Apply(Vector3 motion)
        {
            transform.position = transform.position + motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
        }
    }

    /// <summary>
    /// A body whose values are held: forces move nothing.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
        }
    }

    /// <summary>
    /// What a line cast hit.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    /// <summary>
    /// Line casts against collider bounds.
    /// </summary>
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        /// <summary>
        /// The nearest enabled, non-trigger collider of an active object on a layer of the mask whose non-zero
        /// bounds the segment enters (a box holding the start is not hit, as in Unity).
        /// </summary>
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            Vector3 direction = end - start;
            foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
            {
                if (!c.enabled || c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                Bounds b = c.bounds;
                float t;
                if (b.size != Vector3.zero && Enters(start, direction, b.center - b.size * 0.5f, b.center + b.size * 0.5f, out t) && t < nearest)
                {
                    nearest = t;
                    hitInfo.collider = c;
                    hitInfo.point = start + direction * t;
                    hitInfo.distance = direction.magnitude * t;
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>
        /// The fraction of the segment at which it enters the box from outside.
        /// </summary>
        private static bool Enters(Vector3 start, Vector3 direction, Vector3 min, Vector3 max, out float enter)
        {
            float[] s = { start.x, start.y, start.z };
            float[] d = { direction.x, direction.y, direction.z };
            float[] lo = { min.x, min.y, min.z };
            float[] hi = { max.x, max.y, max.z };
            enter = float.MinValue;
            float exit = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0f)
                {
                    if (s[i] < lo[i] || s[i] > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                float a = (lo[i] - s[i]) / d[i];
                float b = (hi[i] - s[i]) / d[i];
                enter = Math.Max(enter, Math.Min(a, b));
                exit = Math.Min(exit, Math.Max(a, b));
            }
            return enter >= 0f && enter <= 1f && enter <= exit;
        }
    }
}
