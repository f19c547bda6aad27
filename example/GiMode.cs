using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.TuanjieGI;

namespace Example
{
    /// <summary>Drives the GI module through its script members, one command a line.</summary>
    public static class GiMode
    {
        public static int Run(TextReader input, TextWriter output)
        {
            EngineHost.Start();
            TuanjieGINative.Reset();
            TuanjieGIConfigObject config = null;
            var cameras = new Dictionary<string, Camera>();
            var inv = CultureInfo.InvariantCulture;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#")) continue;
                var arg = words.Length > 1 ? words[1] : "";
                int w = 0, h = 0;
                switch (words[0])
                {
                    case "config" when arg == "on" || arg == "off":
                        if (config == null) config = new TuanjieGIConfigObject();
                        config.enable = arg == "on";
                        break;
                    case "pipeline" when Enum.GetNames(typeof(PipelineType)).Contains(arg):
                        Manager.pipelineType = (PipelineType)Enum.Parse(typeof(PipelineType), arg);
                        break;
                    case "debug" when int.TryParse(arg, out var index):
                        Manager.debugTextureIndex = index;
                        break;
                    case "options":
                        foreach (var o in TuanjieGIOption.MarshalOptions()) output.WriteLine($"option {o.id} {o.type} {o.name} = {Value(o, false)} ({o.desc})");
                        foreach (var o in TuanjieGIOption.MarshalVisualizeOptions()) output.WriteLine($"visualize {o.id} {o.type} {o.name} = {Value(o, true)} ({o.desc})");
                        break;
                    case "set" when words.Length == 3:
                        var visual = TuanjieGIOption.MarshalVisualizeOptions().Any(o => o.name == arg);
                        var option = (visual ? TuanjieGIOption.MarshalVisualizeOptions() : TuanjieGIOption.MarshalOptions()).FirstOrDefault(o => o.name == arg);
                        if (option.name == null) { output.WriteLine($"error: no option {arg}"); break; }
                        if (!Set(option, visual, words[2])) { output.WriteLine($"error: {words[2]} is no {option.type} value"); break; }
                        output.WriteLine($"{option.name} = {Value(option, visual)}");
                        break;
                    case "execute" when words.Length == 4 && int.TryParse(words[2], out w) && int.TryParse(words[3], out h):
                        if (!cameras.TryGetValue(arg, out var camera)) cameras[arg] = camera = new GameObject(arg, typeof(Camera)).GetComponent<Camera>();
                        Func<string, RenderTexture> buffer = name => new RenderTexture(w, h, 0) { name = name };
                        ExecutionContextHDRP.Execute(new ExecutionContextHDRP
                        {
                            commandBuffer = new CommandBuffer { name = "TuanjieGI" }, camera = camera,
                            depthPyramid = buffer("DepthPyramid"), depthBufferBind = buffer("Depth"), normalBuffer = buffer("Normal"),
                            motionBuffer = buffer("Motion"), colorBuffer = buffer("Color"),
                            GBuffer0 = buffer("GBuffer0"), GBuffer1 = buffer("GBuffer1"), GBuffer2 = buffer("GBuffer2"), GBuffer3 = buffer("GBuffer3"),
                        });
                        break;
                    case "state":
                        output.WriteLine($"enabled {Manager.enabled}");
                        output.WriteLine($"pipelineType {Manager.pipelineType}");
                        output.WriteLine($"debugTextureIndex {Manager.debugTextureIndex}");
                        output.WriteLine($"textures {string.Join(" ", Manager.pooledTextureNames)}");
                        output.WriteLine($"buffers {string.Join(" ", Manager.pooledBufferNames)}");
                        foreach (var c in cameras.Values)
                            output.WriteLine($"camera {c.name} diffuse {Size(ExecutionContextHDRP.GetDiffuseIndirectTexture(c))} specular {Size(ExecutionContextHDRP.GetSpecularIndirectTexture(c))}");
                        break;
                    case "texture" when words.Length == 2:
                        var texture = Manager.GetTextureByName(arg);
                        output.WriteLine(texture != null ? $"texture {arg} {Size(texture)}" : $"error: no texture {arg}");
                        break;
                    default:
                        output.WriteLine($"error: unknown command or argument: {line.Trim()}");
                        break;
                }
            }
            return 0;

            string Size(RenderTexture t) => $"{t.width}x{t.height}";
            string Value(TuanjieGIOption o, bool visual) =>
                visual ? TuanjieGIOption.GetVisualizeOption(o.id).ToString()
                : o.type == TuanjieGIOption.Type.BOOL ? TuanjieGIOption.GetBoolOption(o.id).ToString()
                : o.type == TuanjieGIOption.Type.INT ? TuanjieGIOption.GetIntOption(o.id).ToString(inv)
                : TuanjieGIOption.GetFloatOption(o.id).ToString(inv);
            bool Set(TuanjieGIOption o, bool visual, string text)
            {
                if ((visual || o.type == TuanjieGIOption.Type.BOOL) && bool.TryParse(text, out var b))
                {
                    if (visual) TuanjieGIOption.SetVisualizeOption(o.id, b); else TuanjieGIOption.SetBoolOption(o.id, b);
                }
                else if (!visual && o.type == TuanjieGIOption.Type.INT && int.TryParse(text, NumberStyles.Integer, inv, out var i)) TuanjieGIOption.SetIntOption(o.id, i);
                else if (!visual && o.type == TuanjieGIOption.Type.FLOAT && float.TryParse(text, NumberStyles.Float, inv, out var f)) TuanjieGIOption.SetFloatOption(o.id, f);
                else return false;
                return true;
            }
        }
    }
}
