/*
 * Declares an on/off enum and an imported COM interface through which managed code opens a named
 * stream and removes, locks or unlocks assemblies.
 */
namespace ErrorReporting
{
    internal enum ToggleState
    {
        Off = 0,

        On = 1,
    }

    /// <summary>
    /// Calls go by native vtable slot in declaration order after the IUnknown methods, so
    /// reordering, inserting or removing members sends calls to the wrong native function.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.Guid("9E3AAEB4-D1CD-11D2-BAB9-00C04F8ECEAE")]
    [global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAssemblyCatalog
    {
        /// <summary>
        /// The name is passed as a null-terminated UTF-16 string, and the opened stream comes back
        /// through the out parameter.
        /// </summary>
        void OpenAssemblyStream([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string streamName, uint flags, uint format, uint formatFlags, out global::System.Runtime.InteropServices.ComTypes.IStream stream);

        void RemoveAssembly(global::TalreLio.Core.Utils.IAssemblyName assemblyName);

        void LockAssembly(uint flags);

        void UnlockAssembly(uint flags);
    }
}
