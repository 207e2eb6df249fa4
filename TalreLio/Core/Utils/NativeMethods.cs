/*
 * Static helpers for Visual Studio shell interop: HRESULT tests, a ThrowOnFailure wrapper that
 * turns a failed HRESULT into a logged exception instead of a thrown one, and lookups of the
 * solution, the build manager and hierarchy properties through the package service. Each hierarchy
 * and project helper passes its result code through the named ThrowOnFailure overload and then
 * carries on with whatever out value the call produced. Callers therefore see no exception on
 * failure and must check the returned value themselves. A GlobalMemoryStatus P/Invoke and its
 * matching struct are also declared here.
 */
namespace TalreLio.Core.Utils
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio.Shell.Interop;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
 
    /// <summary>
    /// Summary description for NativeMethods.
    /// </summary>
    public sealed class NativeMethods
    {
        /// <summary>
        /// The standard COM interface identifier of IUnknown.
        /// </summary>
        public static readonly Guid IID_IUnknown = new Guid("{00000000-0000-0000-C000-000000000046}");
 
        /// <summary>
        /// Unchecked casts give the shell's reserved item ids: -1 becomes 0xFFFFFFFF (NIL) and -2
        /// becomes 0xFFFFFFFE (ROOT).
        /// </summary>
        public const uint VSITEMID_NIL = unchecked((uint)-1);
        public const int S_OK = 0;
        public const uint VSCOOKIE_NIL = 0;
        public const uint VSITEMID_ROOT = unchecked((uint)-2);
 
        private NativeMethods()
        {
        }
 
        /// <summary>
        /// The HRESULT severity bit is the sign bit, so 0 and 1 count as success and any code with
        /// the high bit set is negative and counts as failure.
        /// </summary>
        public static bool Succeeded(int hr)
        {
            return hr >= 0;
        }
 
        public static bool Failed(int hr)
        {
            return hr < 0;
        }
 
        /// <devdoc>
        ///     Logs an exception if the HRESULT represents a failure.
        /// </devdoc>
        /// <internalonly/>
        public static int ThrowOnFailure(int hr, params int[] expectedHRFailure)
        {
            if (Failed(hr))
            {
                // Codes listed in expectedHRFailure are returned without logging. With no extra
                // arguments, params supplies an empty array, so the null check only matters for an
                // explicit null.
                if (expectedHRFailure == null || Array.IndexOf(expectedHRFailure, hr) < 0)
                {
                    // Throw an exception.
                    try
                    {
                        // The exception that matches hr is caught at once and logged, so this
                        // method never throws for a failed hr and always hands hr back unchanged.
                        Marshal.ThrowExceptionForHR(hr);
                    }
                    catch (Exception ex)
                    {
                        IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        exceptionService.LogExceptionHandler(ex);
                    }
                }
            }
            return hr;
        }
 
        /// <devdoc>
        ///     Logs an exception if the HRESULT represents a failure.
        /// </devdoc>
        /// <internalonly/>
        public static int ThrowOnFailure(string methodCalled, int hr, params int[] expectedHRFailure)
        {
            if (Failed(hr))
            {
                if (expectedHRFailure == null || Array.IndexOf(expectedHRFailure, hr) < 0)
                {
                    // Throw an exception.
                    try
                    {
                        // An E_NOTIMPL code maps to NotImplementedException, which is dropped
                        // without logging. Any other exception is logged after a line that names
                        // methodCalled, so the log shows which wrapper failed.
                        Marshal.ThrowExceptionForHR(hr);
                    }
                    catch (NotImplementedException)
                    {
                    }
                    catch (Exception ex)
                    {
                        IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        exceptionService.LogHandler("ThrowOnFailure: \"" + methodCalled + "\" was called.");
                        exceptionService.LogExceptionHandler(ex);
                    }
                }
            }
            return hr;
        }
 
        internal static IVsSolution GetSolution()
        {
            // The package service is the route to Visual Studio's own services. The cast below
            // throws if the returned object does not implement the requested interface.
            IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            return (IVsSolution)packageService.GetService(typeof(SVsSolution));
        }
 
        internal static IVsSolutionBuildManager GetSolutionBuildManager()
        {
            IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            return (IVsSolutionBuildManager)packageService.GetService(typeof(SVsSolutionBuildManager));
        }
 
        internal static IVsHierarchy GetProjectHierarchy(string projectName)
        {
            IVsHierarchy projectHierarchy = null;
            IVsSolution solution = GetSolution();
            // Without a solution, the method returns null and no lookup is attempted.
            if (solution != null)
            {
                // projectName must be the solution's unique project name. On failure the code is
                // logged and projectHierarchy is still returned as the call left it.
                int res = solution.GetProjectOfUniqueName(projectName, out projectHierarchy);
                int hr = ThrowOnFailure("NativeMethods->GetProjectHierarchy", res);
            }
            return projectHierarchy;
        }
 
        internal static string GetProperty(IVsHierarchy hierarchy, uint itemid, __VSHPROPID propertyId)
        {
            object propertyValue;
            int res = hierarchy.GetProperty(itemid, (int)propertyId, out propertyValue);
            int hr = ThrowOnFailure("NativeMethods->GetProperty", res);
            // A null property value, which can also follow a logged failure, becomes String.Empty
            // rather than null.
            if (propertyValue != null)
            {
                return propertyValue.ToString();
            }
            else
            {
                return String.Empty;
            }
        }
 
        internal static string GetGuidProperty(IVsHierarchy hierarchy, uint itemid, __VSHPROPID propertyId)
        {
            Guid propertyValue;
            int res = hierarchy.GetGuidProperty(itemid, (int)propertyId, out propertyValue);
            int hr = ThrowOnFailure("NativeMethods->GetGuidProperty", res);
            // Guid.Empty maps to String.Empty; any other GUID uses the default hyphenated format.
            if (propertyValue != Guid.Empty)
            {
                return propertyValue.ToString();
            }
            else
            {
                return String.Empty;
            }
        }
 
        /// <summary>
        /// Interop item ids arrive boxed in different integer types, and each one is reinterpreted
        /// as uint. Int -2 becomes 0xFFFFFFFE (VSITEMID_ROOT), short -1 sign-extends to 0xFFFFFFFF,
        /// ushort zero-extends, and long keeps only its low 32 bits. Null and any other type give
        /// VSITEMID_NIL.
        /// </summary>
        internal static uint ToItemId(object obj)
        {
            if (obj == null)
            {
                return NativeMethods.VSITEMID_NIL;
            }
 
            if (obj is int)
            {
                return (uint)(int)obj;
            }
            else if (obj is uint)
            {
                return (uint)obj;
            }
            else if (obj is short)
            {
                return (uint)(short)obj;
            }
            else if (obj is ushort)
            {
                return (ushort)obj;
            }
            else if (obj is long)
            {
                return (uint)(long)obj;
            }
            return NativeMethods.VSITEMID_NIL;
        }
 
        /// <summary>
        /// Gets the filename by itemid.
        /// </summary>
        /// <param name="itemid">The itemid.</param>
        public static string GetFileNameByItemId(IVsProject vsProject, uint itemid)
        {
            string projectFilename;
            // GetMkDocument returns the item's document moniker. A failure is logged, and the out
            // string is returned as the call left it.
            int res = vsProject.GetMkDocument(itemid, out projectFilename);
            int hr = ThrowOnFailure("NativeMethods->GetFileNameByItemId", res);
 
            return projectFilename;
        }
 
        /// <summary>
        /// The field order and sequential layout must match the native MEMORYSTATUS structure:
        /// two 32-bit fields, then six pointer-sized ones (32 bytes in a 32-bit process, 56 in a
        /// 64-bit one). Reordering or resizing any field corrupts the values returned by the call
        /// below.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct MemoryStatus
        {
            public uint Length;
            public uint MemoryLoad;
            /// <summary>
            /// The size fields are byte counts; UIntPtr lets their width follow the process
            /// bitness, as the native structure requires.
            /// </summary>
            public UIntPtr TotalPhysical;
            public UIntPtr AvailablePhysical;
            public UIntPtr TotalPageFile;
            public UIntPtr AvailablePageFile;
            public UIntPtr TotalVirtual;
            public UIntPtr AvailableVirtual;
        }
 
        /// <summary>
        /// The struct is passed by ref, so the native call fills the caller's own copy in place.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GlobalMemoryStatus")]
        internal static extern void GlobalMemoryStatus(ref MemoryStatus lpBuffer);
    }
}
