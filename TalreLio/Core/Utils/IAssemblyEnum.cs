using System;
using System.Runtime.InteropServices;

namespace TalreLio.Core.Utils
{
    /// <summary>
    /// Walks the assemblies of the global assembly cache (fusion.dll).
    /// </summary>
    [ComImport, Guid("21b8916c-f28e-11d2-a473-00c04f8ef448"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAssemblyEnum
    {
        [PreserveSig]
        int GetNextAssembly(IntPtr pvReserved, out IAssemblyName ppName, uint dwFlags);
    }
}
