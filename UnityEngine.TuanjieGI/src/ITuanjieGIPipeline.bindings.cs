using UnityEngine.Bindings;
using System.Runtime.CompilerServices;

namespace UnityEngine.TuanjieGI
{
    /*===========================
    ** Corresponds to the C++ enum
    ============================*/
    [NativeHeader("Modules/TuanjieGI/GIPipeline/ITuanjieGIPipeline.h")]
    public enum PipelineType
    {
        kNone,
        kSWRTGI_HDRP,
        /// <summary>
        /// Must stay last so kCount equals the number of real types; numeric values must match the
        /// native enum.
        /// </summary>
        kCount // The count of members: [kNone, kCount)
    };
} // namespace UnityEngine.TuanjieGI
