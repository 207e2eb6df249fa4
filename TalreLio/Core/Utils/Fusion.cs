/*
 * Wraps the native assembly cache API in fusion.dll for the global assembly cache.
 * QueryAssemblyInfo looks up where a named assembly is stored, InstallAssembliesToGAC and
 * UninstallAssembliesFromGAC work through a list of files, and the CreateGACEnum overloads with
 * GetNextAssembly walk the cache contents. The install and uninstall methods both build an install
 * reference carrying the application name and the fixed scheme GUID. That reference is copied into
 * unmanaged memory, passed with each cache call and freed in a finally block. Failures in the
 * query, install and uninstall methods are logged through UnhandledExceptionManager instead of
 * being thrown, while the enumeration helpers have no handler of their own.
 */
using System;
using System.IO;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
using App.PropertyFiles;
using TalreLio.Core.ExceptionHandling;

namespace TalreLio.Core.Utils
{
    /// <summary>
    /// The <see cref="Fusion"/> class provides helper methods for information
    /// about a gac'd assemblies.
    /// </summary>
    public sealed class Fusion
    {
        /// <summary>
        /// Disposition values reported by UninstallAssembly; only the first counts as a successful
        /// removal in UninstallAssembliesFromGAC.
        /// </summary>
        const uint IASSEMBLYCACHE_UNINSTALL_DISPOSITION_UNINSTALLED = 1;
        const uint IASSEMBLYCACHE_UNINSTALL_DISPOSITION_STILL_IN_USE = 2;
        /// <summary>
        /// Passed to InstallAssembly so an assembly already in the cache is refreshed.
        /// </summary>
        const uint IASSEMBLYCACHE_INSTALL_FLAG_REFRESH = 1;

        /// <summary>
        /// The same scheme GUID goes into the reference for both install and uninstall, so both
        /// calls name the same reference.
        /// </summary>
        static readonly Guid ReferenceSchemeGuid = new Guid("2ec93463-b0c3-45e1-8364-327e96aea856");

        [DllImport("fusion.dll", CharSet = CharSet.Auto)]
        internal static extern int CreateAssemblyCache(out IAssemblyCache ppAsmCache, uint reserved);
        /// <summary>
        /// With PreserveSig off, a failing HRESULT from CreateAssemblyEnum is raised as an
        /// exception instead of being returned.
        /// </summary>
        [DllImport("fusion.dll", SetLastError = true, PreserveSig = false)]
        static extern void CreateAssemblyEnum(out IAssemblyEnum ppEnum, IntPtr pUnkReserved, IAssemblyName pName, AssemblyCacheType flags, IntPtr pvReserved);
        [DllImport("fusion.dll", CharSet = CharSet.Auto)]
        public static extern Int32 CreateAssemblyNameObject(out IAssemblyName ppName, string szAssemblyName, UInt32 dwFlags, Int32 pvReserved);

        /// <summary>
        /// Gets a specified assembly info.
        /// </summary>
        /// <param name="assemblyName">
        /// Name of the assembly.
        /// </param>
        /// <returns>
        /// An <see cref="string"/> representation of the assembly.
        /// </returns>
        public static string QueryAssemblyInfo(string assemblyName)
        {
            try
            {
                AssemblyInfoStruct info = new AssemblyInfoStruct();
                // The path buffer is 1024 characters pre-filled with NULs, so whatever the cache
                // does not overwrite is trimmed away on return.
                info.cchBuf = 1024;
                info.currentAssemblyPath = new string('\0', info.cchBuf);

                IAssemblyCache assemblyCache;

                int result = CreateAssemblyCache(out assemblyCache, 0);
                // Any non-negative HRESULT counts as success here, unlike the install and
                // uninstall methods, which require exactly zero.
                if (result >= 0)
                {
                    if (assemblyCache != null)
                    {
                        // The query's result code is not examined; only what ends up in the buffer
                        // is returned.
                        result = assemblyCache.QueryAssemblyInfo(0, assemblyName, ref info);
                    }
                }

                // The NUL padding is trimmed: the path is returned, or an empty string
                // when the cache cannot be created or the query fills nothing.
                return info.currentAssemblyPath.TrimEnd('\0');
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception);
                return String.Empty;
            }
        }

        /// <summary>
        /// Installs the assemblies to GAC (refeshes if assembly exists).
        /// </summary>
        /// <param name="assembliesToPutInGAC">
        /// Assemblies to put in to GAC.
        /// </param>
        /// <param name="baseDirectory">
        /// The base directory of assemblies to putin GAC.
        /// </param>
        public static void InstallAssembliesToGAC(string[] assembliesToPutInGAC, string baseDirectory)
        {
            InstallReferenceStruct installReference = new InstallReferenceStruct();
            // cbSize must match the marshaled size of the structure, which is also the size of the
            // unmanaged block allocated below.
            installReference.cbSize = (uint)Marshal.SizeOf(installReference);
            installReference.dwFlags = 0;
            installReference.guidScheme = ReferenceSchemeGuid;
            installReference.szIdentifier = Constants.ApplicationName;
            installReference.szNonCannonicalData = Constants.ApplicationName;

            IntPtr pRefData = Marshal.AllocHGlobal(Marshal.SizeOf(installReference));
            // fDeleteOld is false because the freshly allocated block holds no earlier structure
            // to release.
            Marshal.StructureToPtr(installReference, pRefData, false);

            try
            {
                IAssemblyCache assemblyCache;

                int result = CreateAssemblyCache(out assemblyCache, 0);
                if (result == 0)
                {
                    if (assemblyCache != null)
                    {
                        string targetDirectory = baseDirectory.Trim();

                        // A missing directory installs nothing and logs nothing.
                        if (Directory.Exists(targetDirectory))
                        {
                            for (int n = assembliesToPutInGAC.Length, i = 0; i < n; i++)
                            {
                                // Each entry is taken relative to the trimmed base directory, e.g.
                                // base " C:\Lib " and "A.dll" give "C:\Lib\A.dll".
                                string fileName = Path.Combine(targetDirectory, assembliesToPutInGAC[i]);

                                result = assemblyCache.InstallAssembly(IASSEMBLYCACHE_INSTALL_FLAG_REFRESH, fileName, pRefData);
                                // A failing install is logged with its code, and the loop goes on
                                // with the next file.
                                if (result != 0)
                                {
                                    UnhandledExceptionManager.LogHandler("Installing assembly to GAC: '" + fileName +
                                        "', result: error " + result.ToString());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception);
            }
            finally
            {
                // Freed on every path, including after an exception.
                Marshal.FreeHGlobal(pRefData);
            }
        }

        /// <summary>
        /// Uninstalls the assemblies from GAC.
        /// </summary>
        /// <param name="assembliesToPutInGAC">
        /// Assemblies to remove from GAC.
        /// </param>
        /// <param name="baseDirectory">
        /// The base directory of assemblies to remove from GAC.
        /// </param>
        public static void UninstallAssembliesFromGAC(string[] assembliesToPutInGAC, string baseDirectory)
        {
            InstallReferenceStruct installReference = new InstallReferenceStruct();
            installReference.cbSize = (uint)Marshal.SizeOf(installReference);
            installReference.dwFlags = 0;
            installReference.guidScheme = ReferenceSchemeGuid;
            installReference.szIdentifier = Constants.ApplicationName;
            installReference.szNonCannonicalData = Constants.ApplicationName;

            IntPtr pRefData = Marshal.AllocHGlobal(Marshal.SizeOf(installReference));
            Marshal.StructureToPtr(installReference, pRefData, false);

            string missingDependancies = string.Empty;

            try
            {
                IAssemblyCache assemblyCache;

                int result = CreateAssemblyCache(out assemblyCache, 0);
                if (result == 0)
                {
                    if (assemblyCache != null)
                    {
                        string targetDirectory = baseDirectory.Trim();

                        if (Directory.Exists(targetDirectory))
                        {
                            // Here the base directory is only checked for existence; the entries
                            // are not combined with it.
                            for (int n = assembliesToPutInGAC.Length, i = 0; i < n; i++)
                            {
                                string fileName = assembliesToPutInGAC[i];

                                // The last four characters, normally the extension, are dropped to
                                // form the assembly name: "Foo.Bar.dll" becomes "Foo.Bar". An
                                // entry shorter than four characters throws, which is caught below
                                // and stops the remaining entries.
                                string filePath = fileName.Substring(0, fileName.Length - 4);
                                uint disposition;
                                result = assemblyCache.UninstallAssembly(1, filePath, pRefData, out disposition);
                                missingDependancies = missingDependancies + disposition + ", ";
                                // Success is judged from the disposition alone, not the returned
                                // HRESULT; still in use (2) or any other value is logged.
                                if (disposition != IASSEMBLYCACHE_UNINSTALL_DISPOSITION_UNINSTALLED)
                                {
                                    UnhandledExceptionManager.LogHandler("Uninstalling assembly from GAC: '" + filePath +
                                        "', result: disposition code " + disposition);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                UnhandledExceptionManager.LogExceptionHandler(exception);
            }
            finally
            {
                Marshal.FreeHGlobal(pRefData);
            }
        }

        /// <summary>
        /// Creates the GAC enum.
        /// </summary>
        /// <returns></returns>
        public static IAssemblyEnum CreateGACEnum()
        {
            IAssemblyEnum enumerator;

            // A null name asks for every assembly in the cache.
            CreateAssemblyEnum(out enumerator, IntPtr.Zero, null, AssemblyCacheType.ASM_CACHE_GAC, IntPtr.Zero);

            return enumerator;
        }

        public static IAssemblyEnum CreateGACEnum(string assemblyPartName)
        {
            IAssemblyName requestedName;

            // Builds a name object from the partial name, which then filters the enumeration to
            // matching cache entries.
            int result = CreateAssemblyNameObject(out requestedName, assemblyPartName, 2,0);

            IAssemblyEnum enumerator;

            CreateAssemblyEnum(out enumerator, IntPtr.Zero, requestedName, AssemblyCacheType.ASM_CACHE_GAC, IntPtr.Zero); 

            return enumerator;
        }

        /// <summary>
        /// Fetches one name at a time and hands the enumerator's status code back unchanged, so the
        /// caller decides from it when the enumeration has finished.
        /// </summary>
        public static int GetNextAssembly(IAssemblyEnum enumerator, out IAssemblyName name)
        {
            return enumerator.GetNextAssembly(IntPtr.Zero, out name, 0);
        }
    }
}
