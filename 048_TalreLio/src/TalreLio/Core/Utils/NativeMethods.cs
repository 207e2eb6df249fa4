/*
 * Collects Visual Studio interop helpers: HRESULT tests, a ThrowOnFailure that logs failures,
 * lookups of the solution and build manager through the package service, hierarchy and project
 * property reads, and a kernel32 memory-status import. Each hierarchy and project helper calls a
 * COM method, passes its HRESULT to ThrowOnFailure with a label naming the helper, and then
 * converts the out value into a string or object. ThrowOnFailure does not let errors escape. It
 * turns a failing HRESULT into the matching exception, catches it, hands it to the
 * IHandledExceptionService from ServiceManager, and returns the HRESULT unchanged, so callers
 * carry on with whatever out value the COM call left.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell.Interop;
using OleConstants = Microsoft.VisualStudio.OLE.Interop.Constants;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace TalreLio.Core.Utils
{
    public sealed class NativeMethods
    {
        #region Constants, Statics

        /// <summary>
        /// GUID of the IUnknown.
        /// </summary>
        public static readonly Guid IID_IUnknown = new Guid("{00000000-0000-0000-C000-000000000046}");

        /// <summary>
        /// Item id meaning no item; ToItemId also returns it for null or unsupported id types.
        /// </summary>
        public const uint VSITEMID_NIL = 0xFFFFFFFF;
        public const int S_OK = 0;
        public const uint VSCOOKIE_NIL = 0;
        /// <summary>
        /// Casting -2 through int gives 0xFFFFFFFE, the hierarchy root item id; unchecked allows
        /// the negative-to-unsigned conversion in a constant.
        /// </summary>
        public const uint VSITEMID_ROOT = unchecked((uint)((int)-2));

        #endregion

        #region Private Constructors

        /// <summary>
        /// Private so the class, whose members are all static, cannot be instantiated.
        /// </summary>
        private NativeMethods()
        {
        }

        #endregion

        #region Public Methods

        public static bool Succeeded(int hr)
        {
            // COM marks failure with the sign bit, so zero and every positive code count as
            // success.
            return hr >= 0;
        }
        public static bool Failed(int hr)
        {
            return hr < 0;
        }

        /// <summary>
        /// A failing hr that is not listed in expectedHRFailure is turned into an exception by
        /// Marshal.ThrowExceptionForHR, then caught and logged at once. Successes and listed codes
        /// pass without logging, and hr is returned in every case.
        /// </summary>
        public static int ThrowOnFailure(int hr, params int[] expectedHRFailure)
        {
            if (NativeMethods.Failed(hr))
            {
                // An explicit null list means no failure is expected, so every failure is logged.
                if ((expectedHRFailure == null) ||
                    (Array.IndexOf(expectedHRFailure, hr) < 0))
                {
                    try
                    {
                        Marshal.ThrowExceptionForHR(hr);
                    }
                    catch (Exception e)
                    {
                        IHandledExceptionService excServ =
                        (IHandledExceptionService)
                        ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        excServ.LogExceptionHandler(e);
                    }
                }
            }

            return hr;
        }
        /// <summary>
        /// Works like the overload above, but logs methodCalled before the exception so the log
        /// names the call. It also drops NotImplementedException without logging, so an E_NOTIMPL
        /// result is silent.
        /// </summary>
        public static int ThrowOnFailure(string methodCalled, int hr, params int[] expectedHRFailure)
        {
            if (NativeMethods.Failed(hr))
            {
                if ((expectedHRFailure == null) ||
                    (Array.IndexOf(expectedHRFailure, hr) < 0))
                {
                    try
                    {
                        Marshal.ThrowExceptionForHR(hr);
                    }
                    catch (NotImplementedException)
                    {
                    }
                    catch (Exception e)
                    {
                        IHandledExceptionService excServ =
                        (IHandledExceptionService)
                        ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                        excServ.LogHandler("ThrowOnFailure: \"" + methodCalled + "\" was called.");
                        excServ.LogExceptionHandler(e);
                    }
                }
            }

            return hr;
        }

        internal static IVsSolution GetSolution()
        {
            IPackageService packServ =
                (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            return (IVsSolution)packServ.GetService(typeof(SVsSolution));
        }

        internal static IVsSolutionBuildManager GetSolutionBuildManager()
        {
            IPackageService packServ =
                (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
            return (IVsSolutionBuildManager)packServ.GetService(typeof(SVsSolutionBuildManager));
        }

        internal static IVsHierarchy GetProjectHierarchy(string strProjectFile)
        {
            IVsHierarchy hierarchy = null;
            IVsSolution solution = GetSolution();

            // Without a solution service the lookup is skipped and null is returned.
            if (solution != null)
            {
                // Failures are only logged, so the caller receives whatever the out parameter
                // holds.
                int hr = solution.GetProjectOfUniqueName(strProjectFile, out hierarchy);
                ThrowOnFailure("NativeMethods->GetProjectHierarchy", hr);
            }
            return hierarchy;
        }

        internal static string GetHierarchyProperty(IVsHierarchy hierarchy, uint itemId, __VSHPROPID propid)
        {
            object retval = null;
            int hr = hierarchy.GetProperty(itemId, (int)propid, out retval);
            ThrowOnFailure("NativeMethods->GetProperty", hr);

            // A property with no value is reported as String.Empty rather than null.
            if (retval != null)
                return retval.ToString();
            else
                return String.Empty;
        }
        internal static string GetHierarchyGuidProperty(IVsHierarchy hierarchy, uint itemId, __VSHPROPID propid)
        {
            Guid retval = Guid.Empty;
            int hr = hierarchy.GetGuidProperty(itemId, (int)propid, out retval);
            ThrowOnFailure("NativeMethods->GetGuidProperty", hr);

            // An unset Guid maps to String.Empty; any other Guid is returned in its default string
            // form.
            if (retval != Guid.Empty)
                return retval.ToString();
            else
                return String.Empty;
        }

        /// <summary>
        /// Normalises boxed item ids of several integer types into uint. Signed values are
        /// sign-extended: a short -2 becomes 0xFFFFFFFE, equal to VSITEMID_ROOT, and an int -1
        /// becomes VSITEMID_NIL. A ushort is zero-extended, a long keeps its low 32 bits, and null
        /// or any other type yields VSITEMID_NIL.
        /// </summary>
        internal static uint ToItemId(object id)
        {
            if (id == null)
                return VSITEMID_NIL;
            if (id is int)
                return (uint)((int)id);
            if (id is uint)
                return (uint)id;
            if (id is short)
                return (uint)(short)id;
            if (id is ushort)
                return (ushort)id;
            if (id is long)
                return (uint)(long)id;
            
            return VSITEMID_NIL;
        }

        public static string GetFileNameByItemId(IVsProject vsProject, uint itemid)
        {
            String fileName;
            // GetMkDocument returns the item's moniker; a failure is logged and fileName is
            // returned as the call left it.
            int hr = vsProject.GetMkDocument(itemid, out fileName);
            ThrowOnFailure("NativeMethods->GetFileNameByItemId", hr);

            return fileName;
        }

        #endregion

        /// <summary>
        /// Sequential layout keeps the native field order; the UIntPtr fields match pointer-sized
        /// native counts in both 32- and 64-bit processes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct MemoryStatus
        {
            public uint Length;
            public uint MemoryLoad;
            public UIntPtr TotalPhysical;
            public UIntPtr AvailablePhysical;
            public UIntPtr TotalPageFile;
            public UIntPtr AvailablePageFile;
            public UIntPtr TotalVirtual;
            public UIntPtr AvailableVirtual;
        }
        /// <summary>
        /// The native call fills lpBuffer in place, which is why the struct is passed by ref.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GlobalMemoryStatus")]
        internal static extern void GlobalMemoryStatus(ref MemoryStatus lpBuffer);
    }
}
