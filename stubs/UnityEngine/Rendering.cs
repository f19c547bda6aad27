// Stand-in for the game engine's cameras, lights, renderers, meshes, materials, shaders and
// textures, as the project's scripts call them. Written from those callers; not the engine's own
// code. Nothing is drawn: these types hold the state a renderer would read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = Color.black;
        public int cullingMask = -1;
        public float depth;
        public int targetDisplay;
        public bool allowHDR = true, allowMSAA = true;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public float aspect => pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f;

        /// <summary>A ray from the near plane through a screen pixel (origin bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var r = pixelRect;
            var nx = (position.x - r.x) / r.width * 2f - 1f;
            var ny = (position.y - r.y) / r.height * 2f - 1f;
            var tan = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3(nx * tan * aspect, ny * tan, 1f);
            var direction = transform.rotation * local;
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }
    }

    public enum LightType { Spot, Directional, Point }

    public sealed class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public float intensity = 1f;
        public Color color = Color.white;
    }

    public static class RenderSettings
    {
        public static Material skybox;
        public static Color ambientLight;
        public static Color fogColor;
        public static float fogDensity;
        internal static void Reset() { skybox = null; ambientLight = Color.black; fogColor = Color.black; fogDensity = 0f; }
    }

    public static class DynamicGI
    {
        /// <summary>Counts the requests to recompute ambient light from the skybox.</summary>
        public static int environmentUpdates;
        public static void UpdateEnvironment() => environmentUpdates++;
    }

    public static class Gizmos
    {
        public static Matrix4x4 matrix;
        public static Color color;
        /// <summary>
        /// Both draw calls have empty bodies here and show nothing, while Unity draws these cubes
        /// in the editor's scene view.
        /// </summary>
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public bool receiveShadows = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        Material[] materials = new Material[0];
        internal MaterialPropertyBlock propertyBlock;
        bool ownsMaterial;

        public Material sharedMaterial
        {
            get => materials.Length > 0 ? materials[0] : null;
            set { materials = new[] { value }; ownsMaterial = false; }
        }

        public Material[] sharedMaterials { get => materials.ToArray(); set => materials = value.ToArray(); }

        /// <summary>Reading gives this renderer its own copy of its first material.</summary>
        public Material material
        {
            get
            {
                if (!ownsMaterial && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); ownsMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownsMaterial = true; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => propertyBlock = properties;
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// These arrays are plain fields, so a read gives the stored array itself and writing into
        /// it changes the mesh, while Unity's Mesh properties return a new copy on each read.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public int subMeshCount = 1;

        public Bounds bounds
        {
            get
            {
                if (vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                Vector3 min = vertices[0], max = vertices[0];
                foreach (var v in vertices)
                {
                    min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                    max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }

    public sealed class CommandBuffer
    {
        public string name;
    }
}
