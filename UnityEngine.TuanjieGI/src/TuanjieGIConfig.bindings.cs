/*
 * Gathers everything the native global illumination pass for the HDRP pipeline needs for one call
 * into a single struct: command buffer, cameras, screen buffers, a noise texture, a mip offset
 * buffer and light counts. The caller fills the fields and passes the struct to Execute, which
 * hands it to native code by reference. The indirect diffuse and specular results are fetched per
 * camera through two separate static getters.
 */
using System.Runtime.CompilerServices;
using UnityEngine.Rendering;
using UnityEngine.Bindings;
using UnityEngine.Scripting;

namespace UnityEngine.TuanjieGI
{
    [UsedByNativeCode]
    [NativeHeader("Modules/TuanjieGI/RenderPipeline/TuanjieGIForHDRP.h")]
    public struct ExecutionContextHDRP
    {
        /*====================
         * CommandBuffer
         ====================*/
        public CommandBuffer commandBuffer;

        /*====================
         * Camera
         ====================*/
        public Camera camera;
        public Camera[] cameras;

        /*====================
         * SRVs
         ====================*/
        public RenderTexture depthPyramid;
        public RenderTexture depthBufferBind;
        public RenderTexture normalBuffer;
        public RenderTexture motionBuffer;
        public RenderTexture colorBuffer;
        public RenderTexture cloudBuffer;
        public RenderTexture GBuffer0;
        public RenderTexture GBuffer1;
        public RenderTexture GBuffer2;
        public RenderTexture GBuffer3;
        public Texture2DArray blueNoise;
        public ComputeBuffer depthMipOffset;

        /// <summary>
        /// Light counts are unsigned, so they cannot be negative.
        /// </summary>
        public uint numOfDirectionalLights;
        public uint numOfOtherTypeLights;

        /// <summary>
        /// The static accessor routes this call to a static function on the native type instead of
        /// an instance.
        /// </summary>
        [NativeHeader("Modules/TuanjieGI/RenderPipeline/TuanjieGIForHDRP.h")]
        [StaticAccessor("TuanjieGI::GIForHDRP", StaticAccessorType.DoubleColon)]
        extern static public RenderTexture GetDiffuseIndirectTexture(Camera camera);
        [NativeHeader("Modules/TuanjieGI/RenderPipeline/TuanjieGIForHDRP.h")]
        [StaticAccessor("TuanjieGI::GIForHDRP", StaticAccessorType.DoubleColon)]
        extern static public RenderTexture GetSpecularIndirectTexture(Camera camera);
        /// <summary>
        /// Native entry point that takes the context by reference, so the struct is not copied
        /// again on the way in.
        /// </summary>
        extern static void Execute_Injected(ref ExecutionContextHDRP ectx);

        [NativeHeader("Modules/TuanjieGI/RenderPipeline/TuanjieGIForHDRP.h")]
        [StaticAccessor("TuanjieGI::GIForHDRP", StaticAccessorType.DoubleColon)]
        public static void Execute(ExecutionContextHDRP ectx)
        {
            // Because Execute takes the struct by value, the reference passed here points at this
            // local copy, so native changes to fields do not reach the caller's variable.
            Execute_Injected(ref ectx);
        }
    }//struct ExecutionContextHDRP
}//namespace UnityEngine.TuanjieGI
