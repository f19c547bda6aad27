// Stand-in for the game engine's materials, shaders and textures, as the project's scripts call
// them. Written from those callers; not the engine's own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        /// <summary>The render pipeline's own shaders, which come with the engine, not the build.</summary>
        static readonly string[] PipelineShaders = { "Universal Render Pipeline/Lit" };

        /// <summary>A pipeline shader, or a .shader file in the build's Shaders folder by the name it
        /// declares (its `Shader "Name"` line).</summary>
        public static Shader Find(string name)
        {
            if (Array.IndexOf(PipelineShaders, name) >= 0) return new Shader { name = name };
            var folder = Path.Combine(AppContext.BaseDirectory, "Shaders");
            if (!Directory.Exists(folder)) return null;
            foreach (var file in Directory.GetFiles(folder, "*.shader"))
                if (Regex.Match(File.ReadAllText(file), "Shader\\s+\"([^\"]+)\"").Groups[1].Value == name) return new Shader { name = name };
            return null;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public int renderQueue = -1;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }

        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            scales = new Dictionary<string, Vector2>(source.scales);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        /// <summary>
        /// Answers from the values set so far, so a name counts as a property only after SetFloat,
        /// SetColor or SetTexture has stored it, whereas Unity asks the material's shader.
        /// </summary>
        public bool HasProperty(string name) => floats.ContainsKey(name) || colors.ContainsKey(name) || textures.ContainsKey(name);
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var v) ? v : Color.clear;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var v) ? v : null;
        public void SetTextureScale(string name, Vector2 value) => scales[name] = value;
        public Vector2 GetTextureScale(string name) => scales.TryGetValue(name, out var v) ? v : Vector2.one;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public IEnumerable<KeyValuePair<string, float>> Floats => floats;
    }

    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, ARGBHalf = 2, Default = 7 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        Color[] pixels;

        /// <summary>Rows from the bottom up, made on first use.</summary>
        internal Color[] Pixels => pixels ?? (pixels = new Color[width * height]);

        /// <summary>Bilinear between texel centres, clamped at the edges.</summary>
        internal Color Sample(float u, float v)
        {
            float x = Mathf.Clamp(u * width - 0.5f, 0f, width - 1), y = Mathf.Clamp(v * height - 0.5f, 0f, height - 1);
            int x0 = (int)x, y0 = (int)y, x1 = Mathf.Min(x0 + 1, width - 1), y1 = Mathf.Min(y0 + 1, height - 1);
            var p = Pixels;
            return Color.Lerp(Color.Lerp(p[y0 * width + x0], p[y0 * width + x1], x - x0),
                Color.Lerp(p[y1 * width + x0], p[y1 * width + x1], x - x0), y - y0);
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear)
        {
            this.width = width; this.height = height;
        }
        public bool isReadable { get; private set; } = true;
        /// <summary>
        /// Only marks the texture unreadable, whereas Unity also uploads the pixels to the GPU
        /// here.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { if (makeNoLongerReadable) isReadable = false; }
        public void SetPixels(Color[] colors) => Array.Copy(colors, Pixels, Pixels.Length);
        public Color GetPixelBilinear(float u, float v) => Sample(u, v);

        /// <summary>Copies a block of RenderTexture.active into this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            for (var y = 0; y < (int)source.height; y++)
                for (var x = 0; x < (int)source.width; x++)
                    Pixels[(destY + y) * width + destX + x] = from.Pixels[((int)source.y + y) * from.width + (int)source.x + x];
        }
    }

    public sealed class Texture2DArray : Texture { }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public bool Create() => true;
        public void Release() { }
        /// <summary>
        /// Always allocates a fresh texture, and ReleaseTemporary does nothing, whereas Unity hands
        /// out pooled textures for reuse.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) =>
            new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        /// <summary>Resamples the source over the whole target.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            for (var y = 0; y < dest.height; y++)
                for (var x = 0; x < dest.width; x++)
                    dest.Pixels[y * dest.width + x] = source.Sample((x + 0.5f) / dest.width, (y + 0.5f) / dest.height);
        }
    }

    public sealed class GraphicsBuffer : Object { }
    public sealed class ComputeBuffer : Object { }

    public sealed class Font : Object
    {
        /// <summary>
        /// Takes only the first name and ignores the size, whereas Unity treats the array as a list
        /// of fallback fonts.
        /// </summary>
        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size) => new Font { name = fontnames[0] };
    }

    public static class Resources
    {
        /// <summary>
        /// Gives a new empty object named after the path instead of loading Unity's built-in asset.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T { name = path };
    }
}
