// Stand-in for the game engine's rigidbodies, character controllers and the fixed physics step
// (bodies and trigger messages), as the project's scripts call them. Written from those callers;
// not the engine's own code.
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
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void AddForce(Vector3 force, ForceMode mode) { }
        public void WakeUp() { }
    }

    public static partial class Physics
    {
        /// <summary>One fixed step: bodies move and triggers report.</summary>
        internal static void Simulate(float step) { }
    }
}
