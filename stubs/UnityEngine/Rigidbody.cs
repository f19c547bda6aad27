// Stand-in for the game engine's rigidbodies, character controllers and the fixed physics step
// (bodies and trigger messages), as the project's scripts call them. Written from those callers;
// not the engine's own code. The ground is the plane y = 0; bodies do not collide otherwise.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class CharacterController : Collider
    {
        public float height = 2f;
        public float radius = 0.5f;
        public Vector3 center;
    }

    public sealed class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyConstraints constraints;
        public Vector3 velocity;
        Vector3 pushed;
        public Vector3 position { get => transform.position; set => transform.position = value; }

        /// <summary>The project pushes with ForceMode.Force only: force over mass, used by the next step.</summary>
        public void AddForce(Vector3 force, ForceMode mode) => pushed += force / mass;
        public void WakeUp() { }

        internal void Integrate(float step)
        {
            var acceleration = pushed + (useGravity ? Physics.gravity : Vector3.zero);
            pushed = Vector3.zero;
            if (isKinematic) return;
            velocity = (velocity + acceleration * step) / (1f + drag * step);
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0f;
            position += velocity * step;
            // The lowest point of the body's box (or its origin) rests on the ground.
            var box = GetComponent<BoxCollider>();
            var lowest = box != null ? Physics.Corners(box).Min(p => p.y) : position.y;
            if (lowest >= 0f) return;
            position += Vector3.up * -lowest;
            if (velocity.y < 0f) velocity.y = 0f;
        }
    }

    public static partial class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>One fixed step: bodies move, then box triggers report the colliders and character
        /// controllers that start or stop overlapping them.</summary>
        internal static void Simulate(float step)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>()) body.Integrate(step);
            var colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var trigger in colliders.OfType<BoxCollider>().Where(c => c.isTrigger))
                foreach (var other in colliders)
                    if (!other.isTrigger && Overlaps(trigger, other)) now.Add((trigger, other));
            var before = touching;
            touching = now;
            foreach (var pair in now.Where(p => !before.Contains(p))) Report(pair, "OnTriggerEnter");
            // A collider that was disabled or deactivated leaves without a message.
            foreach (var pair in before.Where(p => !now.Contains(p) && colliders.Contains(p.Item1) && colliders.Contains(p.Item2)))
                Report(pair, "OnTriggerExit");
        }

        static void Report((Collider trigger, Collider other) pair, string message)
        {
            foreach (var b in pair.trigger.GetComponents<MonoBehaviour>()) EngineHost.Send(b, message, pair.other);
            foreach (var b in pair.other.GetComponents<MonoBehaviour>()) EngineHost.Send(b, message, pair.trigger);
        }

        /// <summary>World corners of a box collider, or of a controller's capsule bounds.</summary>
        internal static Vector3[] Corners(Collider c)
        {
            Vector3 center, size;
            if (c is BoxCollider box) { center = box.center; size = box.size; }
            else if (c is CharacterController cc) { center = cc.center; size = new Vector3(2f * cc.radius, Mathf.Max(cc.height, 2f * cc.radius), 2f * cc.radius); }
            else return new Vector3[0];
            var corners = new Vector3[8];
            for (var i = 0; i < 8; i++)
                corners[i] = c.transform.TransformPoint(center + Vector3.Scale(size, new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
            return corners;
        }

        /// <summary>The other's corners, in the trigger box's own space, against the box's extent.</summary>
        static bool Overlaps(BoxCollider trigger, Collider other)
        {
            var local = Corners(other).Select(p => trigger.transform.InverseTransformPoint(p) - trigger.center).ToList();
            if (other == trigger || local.Count == 0) return false;
            for (var axis = 0; axis < 3; axis++)
            {
                var half = Mathf.Abs(trigger.size[axis]) * 0.5f;
                if (local.Min(p => p[axis]) > half || local.Max(p => p[axis]) < -half) return false;
            }
            return true;
        }
    }
}
