using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.VFX;

namespace Example
{
    /// <summary>The example's input: one command a line, each fed to the stand-in as the engine's
    /// input and frames would be.</summary>
    public static class Commands
    {
        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var argument = words.Length > 1 ? line.Substring(words[0].Length).Trim() : "";
                try { Execute(words, argument, output); }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
                {
                    output.WriteLine("error: " + line + ": " + e.Message);
                }
            }
        }

        static void Execute(string[] words, string argument, TextWriter output)
        {
            switch (words[0])
            {
                case "mouse": EngineHost.SetMousePosition(new Vector2(Number(words[1]), Number(words[2]))); break;
                case "click": Button(true); EngineHost.Step(); Button(false); EngineHost.Step(); break;
                case "button": Button(words[1] == "down"); break;
                case "key": EngineHost.SetKey(Key(words[1]), true); EngineHost.Step(); EngineHost.SetKey(Key(words[1]), false); break;
                case "hold": EngineHost.SetKey(Key(words[1]), true); break;
                case "release": EngineHost.SetKey(Key(words[1]), false); break;
                case "wait": EngineHost.Run(Number(words[1])); break;
                case "call": Call(argument, output); break;
                case "dump": Dump(argument, output); break;
                default: output.WriteLine("error: unknown command " + words[0]); break;
            }
        }

        static void Button(bool down) => EngineHost.SetMouseButton(0, down);
        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
        static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

        /// <summary>OBJECT.Method() without arguments, or OBJECT.Property=true|false.</summary>
        static void Call(string target, TextWriter output)
        {
            var assignment = target.IndexOf('=');
            var path = assignment < 0 ? target : target.Substring(0, assignment);
            var dot = path.LastIndexOf('.');
            var go = dot > 0 ? UnityEngine.Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject).FirstOrDefault(g => g.name == path.Substring(0, dot)) : null;
            if (go == null) { output.WriteLine("error: no object " + (dot > 0 ? path.Substring(0, dot) : path)); return; }
            var member = path.Substring(dot + 1);
            foreach (var component in go.GetComponents<MonoBehaviour>())
            {
                var type = component.GetType();
                if (assignment < 0 && type.GetMethod(member, Type.EmptyTypes) is MethodInfo method) { method.Invoke(component, null); return; }
                if (assignment >= 0 && type.GetProperty(member) is PropertyInfo property && property.PropertyType == typeof(bool))
                {
                    property.SetValue(component, bool.Parse(target.Substring(assignment + 1)));
                    return;
                }
            }
            output.WriteLine("error: no member " + member + " on " + go.name);
        }

        static void Dump(string filter, TextWriter output)
        {
            output.WriteLine($"scene {SceneManager.GetActiveScene().name} time={Time.time:0.###}");
            foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null).ToList())
                DumpTree(root, root.name, filter, output);
            output.WriteLine($"  RenderSettings skybox={RenderSettings.skybox?.name} ambient={RenderSettings.ambientLight} fog={RenderSettings.fogColor} fogDensity={F(RenderSettings.fogDensity)}");
        }

        static void DumpTree(Transform node, string path, string filter, TextWriter output)
        {
            if (path.Contains(filter))
            {
                output.WriteLine($"{path} active={node.gameObject.activeInHierarchy} pos={node.position} rot={node.eulerAngles}");
                foreach (var component in node.gameObject.GetComponents<Component>())
                {
                    var state = State(component);
                    if (state != null) output.WriteLine("  " + component.GetType().Name + " " + state);
                }
            }
            foreach (Transform child in node) DumpTree(child, path + "/" + child.name, filter, output);
        }

        static string State(Component component)
        {
            switch (component)
            {
                case Light l: return $"enabled={l.enabled} intensity={F(l.intensity)} color={l.color}";
                case VisualEffect v: return $"playing={v.playing}" + Pairs(v.visualEffectAsset?.floats.Keys.Select(k => (k, v.GetFloat(k))));
                case Renderer r: return $"enabled={r.enabled}" + Pairs(r.sharedMaterial?.Floats.Select(p => (p.Key, p.Value)));
                case Text t: return $"enabled={t.enabled} text=\"{t.text}\"";
                case CanvasGroup g: return $"alpha={F(g.alpha)}";
                case RawImage i: return $"enabled={i.enabled} color={i.color}";
                case Image i: return $"enabled={i.enabled} color={i.color}";
                case Camera c: return $"enabled={c.enabled} fov={F(c.fieldOfView)}";
                case Rigidbody b: return $"kinematic={b.isKinematic} velocity={b.velocity}";
                case AudioSource a: return $"clip={a.clip?.name} playing={a.isPlaying} volume={F(a.volume)}";
                case Volume v: return $"enabled={v.enabled}" + Pairs(v.profile?.components.Where(c => c.active).SelectMany(c => c.GetType().GetFields()
                    .Where(f => f.GetValue(c) is VolumeParameter<float>).Select(f => (c.GetType().Name + "." + f.Name, ((VolumeParameter<float>)f.GetValue(c)).value))));
                default: return null;
            }
        }

        static string Pairs(IEnumerable<(string name, float value)> pairs) =>
            pairs == null ? "" : string.Concat(pairs.Select(p => $" {p.name}={F(p.value)}"));

        static string F(float value) => value.ToString("0.###", CultureInfo.InvariantCulture);
    }
}
