// Stand-in for Unity's physics (Rigidbody, BoxCollider, Physics.Raycast, joints): plain axis-aligned boxes, only what the game calls.
using System;
using System.Collections.Generic;
using static UnityEngine.PhysicsWorld;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public enum ConfigurableJointMotion { Locked, Limited, Free }

    /// <summary>
    /// Only straight-line motion is simulated here. There is no angular velocity, and the rotation
    /// freeze flags are never read, unlike Unity, where rigidbodies also turn.
    /// </summary>
    public class Rigidbody : Component
    {
        private Vector3 m_acceleration;
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: m_acceleration += force / mass; break;
                case ForceMode.Acceleration: m_acceleration += force; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        internal bool Frozen(int axis) => (constraints & (RigidbodyConstraints)(2 << axis)) != 0;

        internal void Integrate(float dt)
        {
            Vector3 v = velocity + m_acceleration * dt;
            if (useGravity) v += gravity * dt;
            m_acceleration = Vector3.zero;
            v *= 1f / (1f + drag * dt);
            for (int i = 0; i < 3; i++)
                if (Frozen(i)) v = With(v, i, 0f);
            velocity = v;
            if (v.x != 0f || v.y != 0f || v.z != 0f) transform.position += v * dt;
        }
    }

    public class Collider : Component
    {
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // World box: rotation ignored, scaled by lossyScale.
        internal void GetBox(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale, c = center, z = size;
            c = transform.position + new Vector3(c.x * s.x, c.y * s.y, c.z * s.z);
            Vector3 h = new Vector3(Math.Abs(z.x * s.x), Math.Abs(z.y * s.y), Math.Abs(z.z * s.z)) * 0.5f;
            min = c - h;
            max = c + h;
        }
    }

    /// <summary>
    /// Collision carries no data here, and no OnCollision message is ever sent. Unity fills it with
    /// contacts and the other collider and passes it to OnCollisionEnter.
    /// </summary>
    public class Collision { }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public struct JointDrive
    {
        public float positionSpring { get; set; }
        public float positionDamper { get; set; }
        public float maximumForce { get; set; }
    }

    // Holds its values; nothing simulates joints.
    public class ConfigurableJoint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public JointDrive xDrive { get; set; } = new JointDrive { maximumForce = float.MaxValue };
        public JointDrive yDrive { get; set; } = new JointDrive { maximumForce = float.MaxValue };
        public ConfigurableJointMotion xMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion yMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion zMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularXMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularYMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularZMotion { get; set; } = ConfigurableJointMotion.Free;
        public Vector3 targetPosition { get; set; }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
            => Raycast(origin, direction, out _, maxDistance, layerMask);

        // Nearest non-trigger box on the mask's layers; a box the ray starts inside is skipped.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude < 0.5f) return false;
            bool found = false;
            foreach (BoxCollider box in Boxes())
            {
                // Trigger boxes are always skipped here. In Unity, the default query settings let
                // a raycast hit trigger colliders.
                if (box.isTrigger || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                box.GetBox(out Vector3 min, out Vector3 max);
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                int axis = -1;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float o = Get(origin, i), di = Get(d, i);
                    float lo = Get(min, i), hi = Get(max, i);
                    if (Math.Abs(di) < 1e-8f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / di, t2 = (hi - o) / di;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > near) { near = t1; axis = i; }
                    far = Math.Min(far, t2);
                }
                if (miss || axis < 0 || near > far || near < 0f || near > maxDistance) continue;
                if (found && near >= hitInfo.distance) continue;
                Vector3 n = With(Vector3.zero, axis, Get(d, axis) > 0f ? -1f : 1f);
                hitInfo = new RaycastHit { point = origin + d * near, normal = n, distance = near, collider = box };
                found = true;
            }
            return found;
        }
    }

    internal static class PhysicsWorld
    {
        /// <summary>
        /// Gravity is fixed here, whereas Unity lets Physics.gravity be changed.
        /// </summary>
        internal static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        private static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

        internal static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
        internal static Vector3 With(Vector3 v, int i, float f)
        {
            if (i == 0) v.x = f; else if (i == 1) v.y = f; else v.z = f;
            return v;
        }

        internal static void Reset() => s_touching.Clear();

        internal static List<BoxCollider> Boxes()
        {
            var list = new List<BoxCollider>();
            foreach (BoxCollider b in Object.FindObjectsOfType<BoxCollider>())
                if (b && b.gameObject.activeInHierarchy) list.Add(b);
            return list;
        }

        internal static void Step(float dt)
        {
            var bodies = new List<Rigidbody>();
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
                if (rb && rb.gameObject.activeInHierarchy) bodies.Add(rb);
            foreach (Rigidbody rb in bodies) rb.Integrate(dt);

            List<BoxCollider> boxes = Boxes();
            var owners = new Rigidbody[boxes.Count];
            for (int i = 0; i < boxes.Count; i++) owners[i] = boxes[i].attachedRigidbody;

            // A body's solid boxes against the static world's solid boxes.
            for (int i = 0; i < boxes.Count; i++)
            {
                // Two rigidbodies never push each other apart here. In Unity, dynamic bodies
                // collide with each other as well as with static colliders.
                if (owners[i] == null || boxes[i].isTrigger) continue;
                for (int j = 0; j < boxes.Count; j++)
                    if (owners[j] == null && !boxes[j].isTrigger) PushOut(owners[i], boxes[i], boxes[j]);
            }

            // Triggers: a body's box with any other box, one of the two a trigger.
            var now = new HashSet<(Collider, Collider)>();
            var enters = new List<(Collider, Collider)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                if (owners[i] == null) continue;
                for (int j = 0; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    if (i == j || (!a.isTrigger && !b.isTrigger) || owners[i] == owners[j]
                        || a.gameObject == b.gameObject || now.Contains((b, a)) || !Overlap(a, b, null, out _, out _, out _)) continue;
                    now.Add((a, b));
                    if (!s_touching.Contains((a, b)) && !s_touching.Contains((b, a))) enters.Add((a, b));
                }
            }
            s_touching = now;
            // Only OnTriggerEnter is ever sent here. Unity also sends OnTriggerStay while the
            // colliders overlap and OnTriggerExit when they separate.
            foreach ((Collider a, Collider b) in enters)
            {
                if (a && b) a.gameObject.SendMessage("OnTriggerEnter", b);
                if (a && b) b.gameObject.SendMessage("OnTriggerEnter", a);
            }
        }

        // Overlap of two boxes; depth, axis (not frozen for rb) and side of a's least penetration.
        private static bool Overlap(BoxCollider a, BoxCollider b, Rigidbody rb, out float depth, out int axis, out float sign)
        {
            a.GetBox(out Vector3 amin, out Vector3 amax);
            b.GetBox(out Vector3 bmin, out Vector3 bmax);
            depth = float.MaxValue;
            axis = -1;
            sign = 1f;
            for (int i = 0; i < 3; i++)
            {
                float o = Math.Min(Get(amax, i), Get(bmax, i)) - Math.Max(Get(amin, i), Get(bmin, i));
                if (o <= 0f) return false;
                if (o >= depth || (rb != null && rb.Frozen(i))) continue;
                depth = o;
                axis = i;
                sign = Get(amin, i) + Get(amax, i) < Get(bmin, i) + Get(bmax, i) ? -1f : 1f;
            }
            return true;
        }

        private static void PushOut(Rigidbody rb, BoxCollider a, BoxCollider b)
        {
            if (!Overlap(a, b, rb, out float depth, out int axis, out float sign) || axis < 0) return;
            rb.transform.position += With(Vector3.zero, axis, sign * depth);
            if (Get(rb.velocity, axis) * sign < 0f) rb.velocity = With(rb.velocity, axis, 0f);
        }
    }
}
