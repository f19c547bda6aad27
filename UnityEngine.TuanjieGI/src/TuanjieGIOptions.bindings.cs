/*
 * Describes each tunable global illumination option by value type, name, description and numeric
 * id. Static calls fetch the option lists from native code, then read or write a value by id
 * through the getter and setter that match its type.
 */
using System.Runtime.CompilerServices;
using UnityEngine.Scripting;
using UnityEngine.Bindings;

namespace UnityEngine.TuanjieGI
{

    /*===========================
    ** GIOptions
    ============================*/
    [NativeHeader("Modules/TuanjieGI/Public/TuanjieGIOptions.h")]
    [UsedByNativeCode]
    public struct TuanjieGIOption
    {
        /// <summary>
        /// Selects which Get/Set pair applies to the option.
        /// </summary>
        public enum Type
        {
            BOOL,
            INT,
            FLOAT
        }
        public Type type;
        public string name;
        public string desc;
        /// <summary>
        /// The key passed to every Get and Set call.
        /// </summary>
        public int id;
        extern static public TuanjieGIOption[] MarshalOptions();
        /// <summary>
        /// Visualize options form their own list and are only switched on or off as booleans.
        /// </summary>
        extern static public TuanjieGIOption[] MarshalVisualizeOptions();
        extern static public void SetVisualizeOption(int id, bool option);
        extern static public bool GetVisualizeOption(int id);
        extern static public void SetBoolOption(int id, bool option);
        extern static public bool GetBoolOption(int id);
        extern static public void SetIntOption(int id, int option);
        extern static public int GetIntOption(int id);
        extern static public void SetFloatOption(int id, float option);
        extern static public float GetFloatOption(int id);
    } // struct GIOption
} // namespace UnityEngine.TuanjieGI
