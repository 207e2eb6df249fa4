/*
 * Hashes strings with 32-bit FNV-1a over UTF-16 code units, and declares a COM interop view of a
 * Visual Studio solution interface for writing user options and loading, reloading or unloading
 * projects by GUID.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ErrorReporting
{
    internal sealed class FnvHash
    {
        internal static uint ComputeFnvHash(string text)
        {
            // A null string yields 0, while an empty string skips the loop and yields the offset
            // basis 0x811C9DC5, so the two stay distinct.
            uint hash = 0;
            if (text != null)
            {
                hash = 0x811C9DC5;
                for (
                    int index = 0;
                    index < text.Length;
                    index++)
                {
                    // Each whole 16-bit char is XORed in before multiplying by the FNV prime, so
                    // non-ASCII text hashes differently from byte-wise FNV-1a; the multiply relies
                    // on uint overflow wrapping.
                    hash = (text[index] ^ hash) * 0x01000193;
                }
            }
            return hash;
        }
    }
}

/// <summary>
/// With ComImport and an IUnknown-based layout, the declaration order defines the vtable slots, so
/// members must not be reordered.
/// </summary>
[Guid("D2FB5B25-EAF0-4BE9-8E9B-F2C662AB9826")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[ComImport()]
public interface IVsSolution4
{
    /// <summary>
    /// PreserveSig returns the HRESULT as int instead of throwing on failure.
    /// </summary>
    [PreserveSig]
    [MethodImpl(MethodImplOptions.InternalCall)]
    int WriteUserOptsFile();

    [PreserveSig]
    [MethodImpl(MethodImplOptions.InternalCall)]
    int IsBackgroundSolutionLoadEnabled(out bool pfIsEnabled);

    /// <summary>
    /// SizeParamIndex = 0 makes the marshaler size the array from cProjects.
    /// </summary>
    [PreserveSig]
    [MethodImpl(MethodImplOptions.InternalCall)]
    int EnsureProjectsAreLoaded(
        [
            In(),
            ComAliasName("OLE.DWORD")
        ]
        uint cProjects,
        [
            In(),
            MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)
        ]
        Guid[] guidProjects,
        [
            In(),
            ComAliasName("Microsoft.VisualStudio.Shell.Interop.VSBSLFLAGS")
        ]
        uint grfFlags);

    [PreserveSig]
    [MethodImpl(MethodImplOptions.InternalCall)]
    int EnsureProjectIsLoaded(
        [
            In(),
            ComAliasName("OLE.REFGUID")
        ]
        ref Guid guidProject,
        [
            In(),
            ComAliasName("Microsoft.VisualStudio.Shell.Interop.VSBSLFLAGS")
        ]
        uint grfFlags);

    [PreserveSig]
    [MethodImpl(MethodImplOptions.InternalCall)]
    int EnsureSolutionIsLoaded(
        [
            In(),
            ComAliasName("Microsoft.VisualStudio.Shell.Interop.VSBSLFLAGS")
        ]
        uint grfFlags);

    [PreserveSig]
    [MethodImpl(MethodImplOptions.InternalCall)]
    int ReloadProject(
        [
            In(),
            ComAliasName("OLE.REFGUID")
        ]
        ref Guid guidProjectID);

    [PreserveSig]
    [MethodImpl(MethodImplOptions.InternalCall)]
    int UnloadProject(
        [
            In(),
            ComAliasName("OLE.REFGUID")
        ]
        ref Guid guidProjectID,
        [
            In(),
            ComAliasName("Microsoft.VisualStudio.Shell.Interop.VSProjectUnloadStatus")
        ]
        uint dwUnloadStatus);
}
