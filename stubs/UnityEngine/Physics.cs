// Stand-in for the game engine's colliders, rigidbodies and physics queries, as the project's
// scripts call them. Written from those callers; not the engine's own code.
namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Vector2 textureCoord;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>This collider alone; a ray that starts inside it does not hit it.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Intersect(ray, out hitInfo) || hitInfo.distance > maxDistance) return false;
            hitInfo.collider = this;
            return true;
        }

        /// <summary>
        /// A collider type without its own Intersect is never hit by a ray here, a character
        /// controller among them, while Unity's raycasts hit every collider shape.
        /// </summary>
        internal virtual bool Intersect(Ray ray, out RaycastHit hit) { hit = default; return false; }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>An oriented box: the slab test in the box's own space.</summary>
        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = default;
            var origin = transform.InverseTransformPoint(ray.origin) - center;
            var direction = transform.InverseTransformPoint(ray.origin + ray.direction) - center - origin;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (var axis = 0; axis < 3; axis++)
            {
                var half = Mathf.Abs(size[axis]) * 0.5f;
                if (Mathf.Abs(direction[axis]) < 1e-8f)
                {
                    if (Mathf.Abs(origin[axis]) > half) return false;
                    continue;
                }
                float t1 = (-half - origin[axis]) / direction[axis], t2 = (half - origin[axis]) / direction[axis];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || near < 0f) return false;
            hit.point = transform.TransformPoint(origin + direction * near + center);
            hit.distance = Vector3.Distance(ray.origin, hit.point);
            return true;
        }
    }

    public sealed class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        /// <summary>The nearest of the mesh's triangles, either face, with the uv at the hit.</summary>
        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = default;
            if (sharedMesh == null) return false;
            var found = false;
            var tris = sharedMesh.triangles;
            for (var i = 0; i + 2 < tris.Length; i += 3)
            {
                var a = transform.TransformPoint(sharedMesh.vertices[tris[i]]);
                var e1 = transform.TransformPoint(sharedMesh.vertices[tris[i + 1]]) - a;
                var e2 = transform.TransformPoint(sharedMesh.vertices[tris[i + 2]]) - a;
                var p = Vector3.Cross(ray.direction, e2);
                var det = Vector3.Dot(e1, p);
                // A determinant of either sign is kept, so triangles facing away from the ray are
                // hit too, while Unity skips back faces unless Physics.queriesHitBackfaces is set.
                if (Mathf.Abs(det) < 1e-9f) continue;
                var s = ray.origin - a;
                var u = Vector3.Dot(s, p) / det;
                var q = Vector3.Cross(s, e1);
                var v = Vector3.Dot(ray.direction, q) / det;
                var t = Vector3.Dot(e2, q) / det;
                if (u < 0f || v < 0f || u + v > 1f || t < 0f || (found && t >= hit.distance)) continue;
                found = true;
                hit.distance = t;
                hit.point = ray.GetPoint(t);
                var uv = sharedMesh.uv;
                if (uv.Length > 0)
                    hit.textureCoord = uv[tris[i]] * (1f - u - v) + uv[tris[i + 1]] * u + uv[tris[i + 2]] * v;
            }
            return found;
        }
    }

    public static partial class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        /// <summary>The nearest hit over enabled colliders of active objects in the layer mask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default;
            var found = false;
            foreach (var collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0) continue;
                if (collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                if (!collider.Raycast(ray, out var hit, maxDistance) || (found && hit.distance >= hitInfo.distance)) continue;
                hitInfo = hit;
                found = true;
            }
            return found;
        }
    }
}
