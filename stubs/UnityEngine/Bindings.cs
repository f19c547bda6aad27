// Stand-in for the engine's binding attributes, which name the native side of a module's script
// members. They carry no behaviour.
using System;

namespace UnityEngine.Bindings
{
    public enum StaticAccessorType { Dot, Arrow, DoubleColon, ArrowWithDefaultReturnIfNull }

    /// <summary>
    /// Constructor arguments are dropped here, while the engine's attributes keep them as
    /// properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class NativeHeaderAttribute : Attribute { public NativeHeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class StaticAccessorAttribute : Attribute { public StaticAccessorAttribute(string name, StaticAccessorType type) { } }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class NativeMethodAttribute : Attribute { public NativeMethodAttribute(string name) { } }

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class WritableAttribute : Attribute { }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedByNativeCodeAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class RequiredByNativeCodeAttribute : Attribute { }
}
