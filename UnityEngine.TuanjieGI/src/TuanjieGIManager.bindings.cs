/*
 * Exposes global illumination settings to managed code. The config object creates its native
 * counterpart in its constructor, and its enable property is read and written through that
 * counterpart. Manager forwards static properties and lookups to a native singleton. The two
 * pooled name lists instead come from separate texture and buffer pool singletons.
 */
using System.Runtime.CompilerServices;
using UnityEngine.Bindings;
using UnityEngine.Scripting;

namespace UnityEngine.TuanjieGI
{
    [NativeHeader("Modules/TuanjieGI/Public/TuanjieGIConfig.h")]
    [RequiredByNativeCode]
    public class TuanjieGIConfigObject : Object
    {
        /// <summary>
        /// The Writable attribute lets native code bind its new object to this managed instance.
        /// </summary>
        static extern void Create([Writable] TuanjieGIConfigObject self);
        public extern bool enable{ get; set;}
        public TuanjieGIConfigObject(){
            // Runs in the constructor so the native object exists before enable is accessed.
            Create(this);
        }
    }

    [NativeHeader("Modules/TuanjieGI/Public/TuanjieGIManager.h")]
    [StaticAccessor("TuanjieGI::TuanjieGIManager::GetInstance()", StaticAccessorType.Arrow)]
    [UsedByNativeCode]
    public class Manager
    {
        /// <summary>
        /// Read-only here, unlike the other static properties.
        /// </summary>
        public extern static bool enabled { get; }
        public extern static int debugTextureIndex { get; set; }
        public extern static PipelineType pipelineType { get; set; }
        [NativeHeader("Runtime/Oceanus/rhi/resources/PooledRenderTexture.h")]
        [StaticAccessor("oceanus::GraphicsTexturesPool::GetInstance()", StaticAccessorType.Arrow)]
        public extern static string[] pooledTextureNames
        {
            get;
        }
        [NativeHeader("Runtime/Oceanus/rhi/resources/PooledGraphicsBuffer.h")]
        [StaticAccessor("oceanus::GraphicsBufferPool::GetInstance()", StaticAccessorType.Arrow)]
        public extern static string[] pooledBufferNames
        {
            get;
        }
        [NativeMethod("GetBufferByIndex")]
        extern static public GraphicsBuffer GetBufferByIndex(int index);
        [NativeMethod("GetTextureByIndex")]
        extern static public RenderTexture GetTextureByIndex(int index);
        /// <summary>
        /// Looks up a render texture by its string name instead of by index.
        /// </summary>
        [NativeMethod("GetTextureByName")]
        extern static public RenderTexture GetTextureByName(string name);
    }
}
