// Stand-in for the GI module's native side (the GI renderer, its manager, options and resource
// pools), compiled into the module's assembly. The binding step (stubs/Binder) gives each extern
// member a body that calls the method of the same name here, the object first for an instance
// member. Written from the module's script side; not the engine's own code. Nothing is traced:
// Execute only makes the per-camera result textures and pools them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.TuanjieGI
{
    public static class TuanjieGINative
    {
        static readonly TuanjieGIOption[] options =
        {
            Option(0, TuanjieGIOption.Type.BOOL, "EnableDiffuse", "Trace diffuse indirect lighting"),
            Option(1, TuanjieGIOption.Type.BOOL, "EnableSpecular", "Trace specular indirect lighting"),
            Option(2, TuanjieGIOption.Type.INT, "RaysPerPixel", "Rays traced per pixel each frame"),
            Option(3, TuanjieGIOption.Type.INT, "MaxBounces", "Bounces followed per ray"),
            Option(4, TuanjieGIOption.Type.FLOAT, "IndirectIntensity", "Scale of the indirect lighting"),
            Option(5, TuanjieGIOption.Type.FLOAT, "MaxRayDistance", "Longest ray, in metres"),
        };
        static readonly float[] defaults = { 1f, 1f, 1f, 2f, 1f, 100f };
        static readonly TuanjieGIOption[] visualizeOptions =
        {
            Option(0, TuanjieGIOption.Type.BOOL, "ShowDiffuseIndirect", "Show the diffuse indirect result"),
            Option(1, TuanjieGIOption.Type.BOOL, "ShowSpecularIndirect", "Show the specular indirect result"),
            Option(2, TuanjieGIOption.Type.BOOL, "ShowRayHits", "Show where the rays hit"),
        };

        static TuanjieGIConfigObject latest;
        static readonly Dictionary<TuanjieGIConfigObject, bool> enables = new Dictionary<TuanjieGIConfigObject, bool>();
        static readonly Dictionary<Camera, RenderTexture[]> results = new Dictionary<Camera, RenderTexture[]>();
        static readonly List<RenderTexture> textures = new List<RenderTexture>();
        static readonly List<GraphicsBuffer> buffers = new List<GraphicsBuffer>();
        static float[] values = (float[])defaults.Clone();
        static bool[] visualize = new bool[visualizeOptions.Length];
        static PipelineType pipeline;
        static int debugIndex;

        /// <summary>Clears all GI state, as a fresh start of the engine would.</summary>
        public static void Reset()
        {
            latest = null; enables.Clear(); results.Clear(); textures.Clear(); buffers.Clear();
            values = (float[])defaults.Clone(); visualize = new bool[visualizeOptions.Length];
            pipeline = PipelineType.kNone; debugIndex = 0;
        }

        static TuanjieGIOption Option(int id, TuanjieGIOption.Type type, string name, string desc) =>
            new TuanjieGIOption { id = id, type = type, name = name, desc = desc };

        // TuanjieGIConfigObject
        internal static void Create(TuanjieGIConfigObject self) { latest = self; enables[self] = false; }
        internal static bool get_enable(TuanjieGIConfigObject self) => enables[self];
        internal static void set_enable(TuanjieGIConfigObject self, bool value) => enables[self] = value;

        // Manager: the latest config object created decides whether GI is on.
        internal static bool get_enabled() => latest != null && enables[latest];
        internal static int get_debugTextureIndex() => debugIndex;
        internal static void set_debugTextureIndex(int value) => debugIndex = value;
        internal static PipelineType get_pipelineType() => pipeline;
        internal static void set_pipelineType(PipelineType value) => pipeline = value;
        internal static string[] get_pooledTextureNames() => textures.Select(t => t.name).ToArray();
        internal static string[] get_pooledBufferNames() => buffers.Select(b => b.name).ToArray();
        internal static GraphicsBuffer GetBufferByIndex(int index) => index >= 0 && index < buffers.Count ? buffers[index] : null;
        internal static RenderTexture GetTextureByIndex(int index) => index >= 0 && index < textures.Count ? textures[index] : null;
        internal static RenderTexture GetTextureByName(string name) => textures.FirstOrDefault(t => t.name == name);

        // TuanjieGIOption: values are kept by id; bools as 0 or 1.
        internal static TuanjieGIOption[] MarshalOptions() => (TuanjieGIOption[])options.Clone();
        internal static TuanjieGIOption[] MarshalVisualizeOptions() => (TuanjieGIOption[])visualizeOptions.Clone();
        internal static void SetVisualizeOption(int id, bool option) => visualize[id] = option;
        internal static bool GetVisualizeOption(int id) => visualize[id];
        internal static void SetBoolOption(int id, bool option) => values[id] = option ? 1f : 0f;
        internal static bool GetBoolOption(int id) => values[id] != 0f;
        internal static void SetIntOption(int id, int option) => values[id] = option;
        internal static int GetIntOption(int id) => (int)values[id];
        internal static void SetFloatOption(int id, float option) => values[id] = option;
        internal static float GetFloatOption(int id) => values[id];

        // ExecutionContextHDRP: each camera gets its diffuse and specular results at the colour
        // buffer's size; the pools hold one entry per name, so a camera run again replaces its own.
        internal static RenderTexture GetDiffuseIndirectTexture(Camera camera) => results.TryGetValue(camera, out var r) ? r[0] : null;
        internal static RenderTexture GetSpecularIndirectTexture(Camera camera) => results.TryGetValue(camera, out var r) ? r[1] : null;

        internal static void Execute_Injected(ref ExecutionContextHDRP ectx)
        {
            var cameras = new List<Camera>();
            if (ectx.camera != null) cameras.Add(ectx.camera);
            if (ectx.cameras != null) cameras.AddRange(ectx.cameras);
            foreach (var camera in cameras)
            {
                var result = new[] { Texture(camera.name + "_DiffuseIndirect", ectx.colorBuffer), Texture(camera.name + "_SpecularIndirect", ectx.colorBuffer) };
                results[camera] = result;
                foreach (var t in result) Pool(textures, t);
                Pool(buffers, new GraphicsBuffer { name = camera.name + "_RayHits" });
            }
        }

        static RenderTexture Texture(string name, RenderTexture size) => new RenderTexture(size.width, size.height, 0) { name = name };

        static void Pool<T>(List<T> pool, T item) where T : Object
        {
            var i = pool.FindIndex(p => p.name == item.name);
            if (i >= 0) pool[i] = item; else pool.Add(item);
        }
    }
}
