// Stand-in for the render pipeline's post-processing volumes and their overrides, as the
// project's scripts call them. Written from those callers; not the engine's own code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public class VolumeParameter<T>
    {
        public T value;
        public bool overrideState;
        public VolumeParameter(T value, bool overrideState = false) { this.value = value; this.overrideState = overrideState; }
        public void Override(T x) { overrideState = true; value = x; }
    }

    public sealed class ClampedFloatParameter : VolumeParameter<float>
    {
        /// <summary>
        /// min and max are dropped and value is never clamped in this stub, unlike the URP class,
        /// which keeps value within them.
        /// </summary>
        public ClampedFloatParameter(float value, float min, float max) : base(value) { }
    }

    public sealed class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value) : base(value) { }
    }

    public sealed class MinFloatParameter : VolumeParameter<float>
    {
        public MinFloatParameter(float value, float min) : base(value) { }
    }

    public sealed class ColorParameter : VolumeParameter<Color>
    {
        public ColorParameter(Color value) : base(value) { }
    }

    public class VolumeComponent
    {
        public bool active = true;
    }

    public sealed class VolumeProfile : Object
    {
        public readonly List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }

        /// <summary>
        /// overrides is ignored here; in Unity, Add with overrides true marks every parameter of
        /// the new component as overridden.
        /// </summary>
        public T Add<T>(bool overrides) where T : VolumeComponent, new()
        {
            var component = new T();
            components.Add(component);
            return component;
        }
    }

    public sealed class Volume : Behaviour
    {
        public bool isGlobal = true;
        public VolumeProfile sharedProfile;
        VolumeProfile instance;

        /// <summary>Reading gives this volume its own copy of the shared profile.</summary>
        public VolumeProfile profile
        {
            get
            {
                if (instance == null && sharedProfile != null)
                {
                    instance = new VolumeProfile { name = sharedProfile.name + " (Instance)" };
                    foreach (var c in sharedProfile.components) instance.components.Add(Copy(c));
                }
                return instance;
            }
            set => instance = value;
        }

        static VolumeComponent Copy(VolumeComponent source)
        {
            var copy = (VolumeComponent)Activator.CreateInstance(source.GetType());
            copy.active = source.active;
            foreach (var field in source.GetType().GetFields())
            {
                var from = field.GetValue(source);
                var to = field.GetValue(copy);
                if (from == null || to == null || field.FieldType.IsValueType) continue;
                foreach (var inner in from.GetType().GetFields()) inner.SetValue(to, inner.GetValue(from));
            }
            return copy;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class Vignette : VolumeComponent
    {
        public ColorParameter color = new ColorParameter(Color.black);
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }

    public sealed class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter(0f);
        public ClampedFloatParameter contrast = new ClampedFloatParameter(0f, -100f, 100f);
        public ClampedFloatParameter saturation = new ClampedFloatParameter(0f, -100f, 100f);
    }

    public sealed class Bloom : VolumeComponent
    {
        public MinFloatParameter intensity = new MinFloatParameter(0f, 0f);
    }
}
