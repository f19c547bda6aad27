// Stand-in for the game engine's audio, video and visual-effect components, as the project's
// scripts call them. Written from those callers; not the engine's own code. Nothing plays aloud.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool playOnAwake = true;
        public float spatialBlend;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.VFX
{
    public sealed class VisualEffectAsset : Object
    {
        /// <summary>The float properties the graph exposes, with their default values.</summary>
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
    }

    public sealed class VisualEffect : Behaviour
    {
        public VisualEffectAsset visualEffectAsset;
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool playing { get; private set; } = true;
        public bool HasFloat(string name) => visualEffectAsset != null && visualEffectAsset.floats.ContainsKey(name);
        public void SetFloat(string name, float value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out var v) ? v : visualEffectAsset != null && visualEffectAsset.floats.TryGetValue(name, out v) ? v : 0f;
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }
}
